/*
 * Button subclass that uses its own default style and carries an IsActive dependency property for
 * styles or bindings to read.
 */
using System.Windows;
using System.Windows.Controls;


namespace Sony.MemoryCardManagementUtility.ProUI
{
    public class MaximizeButton : Button
    {
        public bool IsActive
        {
            get
            {
                return (bool)GetValue(ActiveProperty);
            }
            set
            {
                SetValue(ActiveProperty, value);
            }
        }

        /// <summary>
        /// Registered as "IsActive" with default true; the wrapper property must keep that exact
        /// name, because bindings and XAML look it up by the string.
        /// </summary>
        public static readonly DependencyProperty ActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(MaximizeButton), new PropertyMetadata(true));

        static MaximizeButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MaximizeButton), new FrameworkPropertyMetadata(typeof(MaximizeButton)));
        }
    }
}
