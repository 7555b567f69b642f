/*
 * Modal error dialog with Retry and Cancel that shows a code formatted through
 * MessageTable.ErrorCodeFormat above a message; Show returns true only when Retry is pressed.
 */
using System;
using System.Windows;

namespace Sony.MemoryCardManagementUtility.MSZ.AccessLock
{
    /// <summary>
    /// RetryWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class RetryWindow : Window
    {
        public RetryWindow()
        {
            InitializeComponent();
        }

        public RetryWindow(string errorCode, string message)
            : this()
        {
            // Owned by the application's main window, not by the password dialog that opens it.
            Owner = Application.Current.MainWindow;

            Title = MessageTable.Title;
            buttonLeft.Content = MessageTable.RetryText;
            buttonRight.Content = MessageTable.Cancel;

            textErrorCode.Text = toErrorCodeMessage(errorCode);
            textDescription.Text = message;
        }

        private static string toErrorCodeMessage(string code)
        {
            return String.Format(MessageTable.ErrorCodeFormat, code);
        }
 
        /// <summary>
        /// Setting DialogResult in either button handler ends ShowDialog; AccessLockEnableWindow
        /// treats anything but true as not retrying.
        /// </summary>
        public static bool? Show(string errorCode, string message)
        {
            RetryWindow window = new RetryWindow(errorCode, message);
            return window.ShowDialog();
        }

        private void buttonLeft_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void buttonRight_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
