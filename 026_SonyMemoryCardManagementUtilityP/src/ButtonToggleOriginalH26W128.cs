/*
 * ToggleButton subclass whose static constructor points DefaultStyleKey at this type, so WPF
 * applies the style keyed by it instead of ToggleButton's.
 */
using System.Windows;
using System.Windows.Controls.Primitives;


namespace Sony.MemoryCardManagementUtility.ProUI
{
    public class ButtonToggleOriginalH26W128 : ToggleButton
    {
        static ButtonToggleOriginalH26W128()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonToggleOriginalH26W128), new FrameworkPropertyMetadata(typeof(ButtonToggleOriginalH26W128)));
        }
    }
}
