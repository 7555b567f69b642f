using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Sony.MemoryCardManagementUtility.Common;
using Sony.MemoryCardManagementUtility.SatelliteResource;

namespace Sony.MemoryCardManagementUtility.Dialog
{
    /// <summary>
    /// Tool > Maintenance > Setting: which media tabs show, and whether a resident program starts
    /// at logon. OK stores the choices and returns true; MainWindow.ChangeMainWindowSetting then
    /// applies them.
    /// </summary>
    public class SettingDialog : Window
    {
        private MediaMainManager manager;
        private List<CheckBox> mediaCheckBoxes = new List<CheckBox>();
        private CheckBox startupCheckBox = new CheckBox();

        public SettingDialog(MediaMainManager manager)
        {
            this.manager = manager;
            SatelliteLibrary messageUtil = new SatelliteLibrary(SxSMmSatelliteResource.ResourceManager, null);

            this.Title = messageUtil.GetMessage("NormalMsg_00_0000_000E");
            this.Owner = Application.Current.MainWindow;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.ResizeMode = ResizeMode.NoResize;
            this.ShowInTaskbar = false;

            StackPanel panel = new StackPanel() { Margin = new Thickness(12) };
            panel.Children.Add(new Label() { Content = messageUtil.GetMessage("NormalMsg_00_0000_000F") });
            foreach (MediaMainWrapper media in manager.MediaMainInfoList)
            {
                CheckBox mediaCheckBox = new CheckBox() { Content = media.FuctionTitle, IsChecked = media.IsVisible, Margin = new Thickness(12, 4, 0, 4) };
                mediaCheckBoxes.Add(mediaCheckBox);
                panel.Children.Add(mediaCheckBox);
            }
            startupCheckBox.Content = messageUtil.GetMessage("NormalMsg_00_0000_0010");
            startupCheckBox.IsChecked = SettingManager.GetStartupStatus();
            startupCheckBox.Margin = new Thickness(0, 8, 0, 8);
            panel.Children.Add(startupCheckBox);

            Button okButton = new Button() { Content = messageUtil.GetMessage("NormalMsg_00_0000_0009"), IsDefault = true, MinWidth = 80 };
            okButton.Click += OKButton_Click;
            Button cancelButton = new Button() { Content = messageUtil.GetMessage("NormalMsg_00_0000_000A"), IsCancel = true, MinWidth = 80, Margin = new Thickness(8, 0, 0, 0) };
            StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(okButton);
            buttons.Children.Add(cancelButton);
            panel.Children.Add(buttons);
            this.Content = panel;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // The drive checks need one visible media, so hiding every tab is not taken.
            if (!mediaCheckBoxes.Any(checkBox => checkBox.IsChecked == true))
            {
                return;
            }
            for (int i = 0; i < mediaCheckBoxes.Count; i++)
            {
                manager.MediaMainInfoList[i].IsVisible = mediaCheckBoxes[i].IsChecked == true;
            }
            SettingManager.SetStartupStatus(startupCheckBox.IsChecked == true);
            this.DialogResult = true;
        }
    }
}
