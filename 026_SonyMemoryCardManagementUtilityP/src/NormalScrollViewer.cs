/*
 * ScrollViewer subclass that redirects DefaultStyleKey, so its look comes from the style keyed by
 * this type.
 */
using System.Windows;

namespace Sony.MemoryCardManagementUtility.ProUI
{
    public class NormalScrollViewer : System.Windows.Controls.ScrollViewer
    {
        static NormalScrollViewer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NormalScrollViewer), new FrameworkPropertyMetadata(typeof(NormalScrollViewer)));
        }
    }
}
