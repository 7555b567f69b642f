/*
 * Button subclass with its own default style, found through the DefaultStyleKey override, and an
 * IsActive dependency property that styles, triggers or bindings can read and set.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace Sony.MemoryCardManagementUtility.ProUI
{
    public class CloseButton : Button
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
        /// Registered under the name "IsActive" with a default of true, so a new button counts as
        /// active until set; the name must match the wrapper, because XAML and bindings find the
        /// property by it.
        /// </summary>
        public static readonly DependencyProperty ActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(CloseButton), new PropertyMetadata(true));

        static CloseButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CloseButton), new FrameworkPropertyMetadata(typeof(CloseButton)));
        }

        public static void ButtonAcctivedEventHandler(object sender, EventArgs e)
        {
        }

        public static void ButtonDeAcctivedEventHandler(object sender, EventArgs e)
        {
        }
    }
}
