/*
 * ScrollBar subclass whose static constructor overrides DefaultStyleKey, so WPF applies the style
 * keyed by this type.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Sony.MemoryCardManagementUtility.ProUI
{
    public class NormalScrollBar : ScrollBar
    {
        static NormalScrollBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NormalScrollBar), new FrameworkPropertyMetadata(typeof(NormalScrollBar)));
        }
    }
}
