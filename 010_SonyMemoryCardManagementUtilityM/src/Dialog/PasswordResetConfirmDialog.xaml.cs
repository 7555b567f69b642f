/*
 * Shows a modal confirmation window for a password reset. The constructor attaches it to the given
 * owner and sets a localized title. Loading fills the button and text contents through
 * ControlContentHelper. OK and Cancel close the window by setting DialogResult to true or false,
 * which ShowDialog returns to the caller.
 */
using System.Windows;
using System.Windows.Controls;
using Sony.MemoryCardManagementUtility.ProUI;
using Sony.MemoryCardManagementUtility.Common;

namespace Sony.MemoryCardManagementUtility.MSZ.Main.Dialog
{
    /// <summary>
    /// PasswordResetConfirmDialog.xamlの相互作用ロジック
    /// </summary>
	public partial class PasswordResetConfirmDialog : Window
    {
        public PasswordResetConfirmDialog(Window Owner)
        {
            InitializeComponent();

            this.Owner = Owner;
            this.Title = MSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_02_0000_0015");
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ControlContentHelper.Set(this.ButtonGrid.Children);

            ControlContentHelper.Set(this.textBlockConfirmExecute);
            ControlContentHelper.Set(this.textBlockFormatCaution);

            // Initial keyboard focus goes to Cancel rather than OK, so a key press on the focused
            // button declines the reset.
            this.buttonCancel.Focus();
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
