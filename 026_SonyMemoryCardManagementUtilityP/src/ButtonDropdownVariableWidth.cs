/*
 * ComboBox subclass that overrides DefaultStyleKey in its static constructor, so its default look
 * comes from a style keyed by this type.
 */
using System.Windows;
using System.Windows.Controls;


namespace Sony.MemoryCardManagementUtility.ProUI
{
    public class ButtonDropdownVariableWidth : ComboBox
    {
        static ButtonDropdownVariableWidth()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonDropdownVariableWidth), new FrameworkPropertyMetadata(typeof(ButtonDropdownVariableWidth)));
        }
    }
}
