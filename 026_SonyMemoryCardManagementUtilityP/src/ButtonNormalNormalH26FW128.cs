/*
 * Button subclass whose static constructor redirects DefaultStyleKey to this type, so WPF picks
 * the style keyed by it instead of Button's.
 */
using System.Windows;
using System.Windows.Controls;

namespace Sony.MemoryCardManagementUtility.ProUI
{
    public class ButtonNormalNormalH26FW128 : Button
    {
        static ButtonNormalNormalH26FW128()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonNormalNormalH26FW128), new FrameworkPropertyMetadata(typeof(ButtonNormalNormalH26FW128)));
        }
    }
}
