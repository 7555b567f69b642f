/*
 * ScrollBar subclass that overrides DefaultStyleKey statically, so WPF applies the style keyed by
 * this type, not ScrollBar's.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Sony.MemoryCardManagementUtility.ProUI
{
    public class ScrollBarHorizontal : ScrollBar
    {
        static ScrollBarHorizontal()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ScrollBarHorizontal), new FrameworkPropertyMetadata(typeof(ScrollBarHorizontal)));
        }
    }
}
