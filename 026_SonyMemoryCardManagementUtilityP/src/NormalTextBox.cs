/*
 * TextBox subclass with its own default style and an IsShadowEnabled flag that styles or bindings
 * can read.
 */
using System.Windows;
using System.Windows.Controls;


namespace Sony.MemoryCardManagementUtility.ProUI
{
    public class NormalTextBox : TextBox
    {
        /// <summary>
        /// Registered as "IsShadowEnabled" with default true, so the shadow is on unless turned
        /// off.
        /// </summary>
        public static readonly DependencyProperty ShadowProperty =
        DependencyProperty.Register("IsShadowEnabled", typeof(bool), typeof(NormalTextBox), new PropertyMetadata(true));

        public bool IsShadowEnabled
        {
            get
            {
                return (bool)GetValue(ShadowProperty);
            }
            set
            {
                SetValue(ShadowProperty, value);
            }
        }

        static NormalTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NormalTextBox), new FrameworkPropertyMetadata(typeof(NormalTextBox)));
        }
    }
}
