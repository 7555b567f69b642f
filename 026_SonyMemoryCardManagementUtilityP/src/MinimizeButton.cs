/*
 * Button subclass that uses its own default style and carries an IsActive dependency property that
 * styles or bindings can use.
 */
using System.Windows;
using System.Windows.Controls;


namespace Sony.MemoryCardManagementUtility.ProUI
{
    public class MinimizeButton : Button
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
        /// Default true makes a new button active; the name "IsActive" must match the wrapper
        /// above, because XAML resolves the property through it.
        /// </summary>
        public static readonly DependencyProperty ActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(MinimizeButton), new PropertyMetadata(true));

        static MinimizeButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MinimizeButton), new FrameworkPropertyMetadata(typeof(MinimizeButton)));
        }
    }
}
