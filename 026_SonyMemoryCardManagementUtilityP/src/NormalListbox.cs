/*
 * ListBox subclass with its own default style and two scroll-bar visibility dependency properties
 * of its own, which a template can bind to for each direction.
 */
using System.Windows;
using System.Windows.Controls;

namespace Sony.MemoryCardManagementUtility.ProUI
{
    public class NormalListbox : ListBox
    {
        /// <summary>
        /// Plain dependency properties registered on this class, distinct from the ScrollViewer
        /// attached properties of the same name, each defaulting to Auto so a bar appears only when
        /// content overflows.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty =
            DependencyProperty.Register("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(NormalListbox), new FrameworkPropertyMetadata(ScrollBarVisibility.Auto));

        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty =
            DependencyProperty.Register("HorizontalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(NormalListbox), new FrameworkPropertyMetadata(ScrollBarVisibility.Auto));

        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty);
            set => SetValue(VerticalScrollBarVisibilityProperty, value);
        }

        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty);
            set => SetValue(HorizontalScrollBarVisibilityProperty, value);
        }

        static NormalListbox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NormalListbox), new FrameworkPropertyMetadata(typeof(NormalListbox)));
        }
    }
}
