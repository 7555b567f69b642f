/*
 * ScrollBar subclass whose static constructor overrides DefaultStyleKey, so the style keyed by
 * this type is used instead of ScrollBar's.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Sony.MemoryCardManagementUtility.ProUI
{
    public class ScrollBarVertical : ScrollBar
    {
        static ScrollBarVertical()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ScrollBarVertical), new FrameworkPropertyMetadata(typeof(ScrollBarVertical)));
        }
    }
}
