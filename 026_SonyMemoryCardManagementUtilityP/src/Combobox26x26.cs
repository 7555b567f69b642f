/*
 * ComboBox subclass that overrides DefaultStyleKey statically, so its look comes from the style
 * keyed by this type.
 */
using System.Windows;
using System.Windows.Controls;


namespace Sony.MemoryCardManagementUtility.ProUI
{
    public class Combobox26x26 : ComboBox
    {
        static Combobox26x26()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Combobox26x26), new FrameworkPropertyMetadata(typeof(Combobox26x26)));
        }
    }
}
