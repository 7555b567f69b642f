/*
 * TabItem subclass whose static constructor overrides DefaultStyleKey, so WPF applies the style
 * keyed by this type instead of TabItem's.
 */
using System.Windows;
using System.Windows.Controls;


namespace Sony.MemoryCardManagementUtility.ProUI
{
    public class TabItemHeight30NoBackgroundVariableWith : TabItem
    {
        static TabItemHeight30NoBackgroundVariableWith()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TabItemHeight30NoBackgroundVariableWith), new FrameworkPropertyMetadata(typeof(TabItemHeight30NoBackgroundVariableWith)));
        }
    }
}
