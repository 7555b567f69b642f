/*
 * Slider subclass whose static constructor redirects DefaultStyleKey, so WPF applies the style
 * keyed by this type, not Slider's.
 */
using System.Windows;
using System.Windows.Controls;


namespace Sony.MemoryCardManagementUtility.ProUI
{
    public class SliderHorizontalTypeB : Slider
    {
        static SliderHorizontalTypeB()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SliderHorizontalTypeB), new FrameworkPropertyMetadata(typeof(SliderHorizontalTypeB)));
        }
    }
}
