/*
 * CheckBox subclass that overrides DefaultStyleKey statically, so WPF looks up the style keyed by
 * this type rather than CheckBox's.
 */
using System.Windows;
using System.Windows.Controls;

namespace Sony.MemoryCardManagementUtility.ProUI
{
    public class Checkbox18x18Normal : CheckBox
    {
        static Checkbox18x18Normal()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Checkbox18x18Normal), new FrameworkPropertyMetadata(typeof(Checkbox18x18Normal)));
        }
    }
}
