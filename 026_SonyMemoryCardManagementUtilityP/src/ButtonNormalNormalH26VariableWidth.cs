/*
 * Button subclass whose static constructor sets DefaultStyleKey to this type, so its appearance
 * comes from the style keyed by it, not Button's.
 */
using System.Windows;
using System.Windows.Controls;


namespace Sony.MemoryCardManagementUtility.ProUI
{
    public class ButtonNormalNormalH26VariableWidth : Button
    {
        static ButtonNormalNormalH26VariableWidth()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonNormalNormalH26VariableWidth), new FrameworkPropertyMetadata(typeof(ButtonNormalNormalH26VariableWidth)));
        }
    }
}
