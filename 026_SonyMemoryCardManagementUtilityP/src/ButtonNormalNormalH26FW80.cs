/*
 * Button subclass that overrides DefaultStyleKey statically, making WPF apply the style keyed by
 * this type rather than the plain Button style.
 */
using System.Windows;
using System.Windows.Controls;


namespace Sony.MemoryCardManagementUtility.ProUI
{
    public class ButtonNormalNormalH26FW80 : Button
    {
        static ButtonNormalNormalH26FW80()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonNormalNormalH26FW80), new FrameworkPropertyMetadata(typeof(ButtonNormalNormalH26FW80)));
        }
    }
}
