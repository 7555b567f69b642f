/*
 * RadioButton subclass whose static constructor redirects DefaultStyleKey, so WPF uses the style
 * keyed by this type.
 */
using System.Windows;
using System.Windows.Controls;


namespace Sony.MemoryCardManagementUtility.ProUI
{
    public class RadioButton18x18Normal : RadioButton
    {
        static RadioButton18x18Normal()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadioButton18x18Normal), new FrameworkPropertyMetadata(typeof(RadioButton18x18Normal)));
        }
    }
}
