/*
 * ComboBox subclass whose static constructor points DefaultStyleKey at this type, so WPF applies
 * the style keyed by it instead of ComboBox's.
 */
using System.Windows;
using System.Windows.Controls;

namespace Sony.MemoryCardManagementUtility.ProUI
{
    public class ButtonDropdownFixedwidthWidth128 : ComboBox
    {
        static ButtonDropdownFixedwidthWidth128()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonDropdownFixedwidthWidth128), new FrameworkPropertyMetadata(typeof(ButtonDropdownFixedwidthWidth128)));
        }
    }
}
