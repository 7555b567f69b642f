/*
 * MenuItem subclass whose static constructor redirects DefaultStyleKey, so WPF uses the style
 * keyed by this type.
 */
using System.Windows;
using System.Windows.Controls;


namespace Sony.MemoryCardManagementUtility.ProUI
{
    public class NormalMenuItem : MenuItem
    {
        static NormalMenuItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NormalMenuItem), new FrameworkPropertyMetadata(typeof(NormalMenuItem)));
        }
    }
}
