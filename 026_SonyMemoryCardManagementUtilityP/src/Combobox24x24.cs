/*
 * ComboBox subclass whose static constructor redirects DefaultStyleKey, so WPF applies the style
 * keyed by this type.
 */
using System.Windows;
using System.Windows.Controls;


namespace Sony.MemoryCardManagementUtility.ProUI
{
    public class Combobox24x24 : ComboBox
    {
        static Combobox24x24()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Combobox24x24), new FrameworkPropertyMetadata(typeof(Combobox24x24)));
        }
    }
}
