/*
 * ProgressBar subclass that overrides DefaultStyleKey statically, so its look comes from the style
 * keyed by this type.
 */
using System.Windows;
using System.Windows.Controls;


namespace Sony.MemoryCardManagementUtility.ProUI
{
    public class NormalProgressbar : ProgressBar
    {
        static NormalProgressbar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NormalProgressbar), new FrameworkPropertyMetadata(typeof(NormalProgressbar)));
        }
    }
}
