/*
 * Button subclass with an IsActive dependency property and a default style found through its own
 * DefaultStyleKey override, not through Button's style.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace Sony.MemoryCardManagementUtility.ProUI
{
    public class EjectButton : Button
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
        /// Default true means a fresh button reports active; the registered name "IsActive" must
        /// equal the wrapper property's name, because XAML and bindings resolve the property by
        /// that string.
        /// </summary>
        public static readonly DependencyProperty ActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(EjectButton), new PropertyMetadata(true));

        static EjectButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EjectButton), new FrameworkPropertyMetadata(typeof(EjectButton)));
        }

        public static void ButtonDeAcctivedEventHandler(object sender, EventArgs e)
        {
        }
    }
}
