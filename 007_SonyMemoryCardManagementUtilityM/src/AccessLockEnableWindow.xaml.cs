/*
 * Modal dialog that collects a new lock password, asking for it twice. Handlers on both boxes
 * block any character that is not an ASCII letter or digit, whether typed or pasted. OK then
 * checks match, length and characters, in that order. Password stays null unless every check
 * passes, and AccessLockHelper reads null as a cancel.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Sony.MemoryCardManagementUtility.Common;

namespace Sony.MemoryCardManagementUtility.MSZ.AccessLock
{
    /// <summary>
    /// AccessLockEnableWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AccessLockEnableWindow : Window
    {
        /// <summary>
        /// Set only by buttonOK_Click after all checks pass; Cancel, or declining to retry after an
        /// error, closes with it still null.
        /// </summary>
        public string Password { get; set; }

        public AccessLockEnableWindow()
        {
            InitializeComponent();
            setTextFromMessageTable();
            addPasswordBoxEventHandler();
        }

        private void addPasswordBoxEventHandler()
        {
            DataObject.AddPastingHandler(passwordbox, passwordBoxPasteingEventHandler);
            DataObject.AddPastingHandler(passwordboxAgain, passwordBoxPasteingEventHandler);
            passwordbox.PreviewKeyDown += passwordBoxPreviewKeyDownEventHandler;
            passwordboxAgain.PreviewKeyDown += passwordBoxPreviewKeyDownEventHandler;
            passwordbox.PreviewTextInput += passwordBoxPreviewTextInputHandler;
            passwordboxAgain.PreviewTextInput += passwordBoxPreviewTextInputHandler;
        }

        /// <summary>
        /// Space is filtered on key-down as well; isInvalidPasswordChar(' ') is always true, so
        /// space is always blocked.
        /// </summary>
        private static void passwordBoxPreviewKeyDownEventHandler(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space &&
                isInvalidPasswordChar(' '))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// A composition containing any disallowed character is rejected whole; null or empty text
        /// passes through.
        /// </summary>
        private static void passwordBoxPreviewTextInputHandler(object sender, TextCompositionEventArgs e)
        {
            if (e.Text != null && e.Text != "")
            {
                if (e.Text.Any(c => isInvalidPasswordChar(c)))
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Allowed only when the data is a string made entirely of letters and digits. For example,
        /// "abc12" pastes, while "abc-12" or non-text data is cancelled entirely.
        /// </summary>
        private static void passwordBoxPasteingEventHandler(object sender, DataObjectPastingEventArgs e)
        {
            bool isCheckSucceeded = false;
            string pastedString = e.DataObject.GetData(typeof(string)) as string;
            if(pastedString != null)
            {
                if (!pastedString.Any(c => isInvalidPasswordChar(c)))
                {
                    isCheckSucceeded = true;
                }
            }
            if (!isCheckSucceeded)
            {
                e.CancelCommand();
                e.Handled = true;
            }
        }
        
        private void setTextFromMessageTable()
        {
            Title = MessageTable.Title;

            labelPasswordTitle.Content = MessageTable.PasswordText;
            labelPasswordAgainTitle.Content = MessageTable.PasswordAgainText;
            textWarning.Text = MessageTable.WarningText;
            buttonOK.Content = MessageTable.OK;
            buttonCancel.Content = MessageTable.Cancel;
        }
        
        private bool isDifferentPasswords()
        {
            return passwordbox.Password != passwordboxAgain.Password;
        }

        /// <summary>
        /// Allowed length is 1 to 16, so 17 characters fails. An empty password fails too, and both
        /// are reported with the too-long message.
        /// </summary>
        private bool isInvalidPasswordLength()
        {
            return passwordbox.Password.Length == 0 || passwordbox.Password.Length > 16;
        }

        private bool isInvalidPasswordChar()
        {
            return this.passwordbox.Password.Any(c => isInvalidPasswordChar(c));
        }

        /// <summary>
        /// Only the ASCII ranges count, so accented letters and full-width digits are invalid.
        /// </summary>
        private static bool isInvalidPasswordChar(char c)
        {
            return !('a' <= c && c <= 'z' || 'A' <= c && c <= 'Z' || '0' <= c && c <= '9');
        }
        
        private class ErrorSpec
        {
            public string Message { get; set; }
            public string Code { get; set; }
            
            public ErrorSpec(string m, string c)
            {
                this.Message = m;
                this.Code = c;
            }
        }

        /// <summary>
        /// Reports only the first failing check, so a mismatch hides a length or character problem;
        /// returns null when all pass.
        /// </summary>
        private ErrorSpec checkError()
        {
            ErrorSpec error = null;
            
            if (isDifferentPasswords())
            {
                error = new ErrorSpec(MessageTable.DifferentPasswordsMessage,
                    ErrorCode.DifferentPassword);
            }
            else if (isInvalidPasswordLength())
            {
                error = new ErrorSpec(MessageTable.TooLongPasswordMessage,
                    ErrorCode.TooLongPassword);
            }
            else if (isInvalidPasswordChar())
            {
                error = new ErrorSpec(MessageTable.InvalidCharPasswordMessage,
                    ErrorCode.InvalidCharPassword);
            }

            return error;
        }

        /// <summary>
        /// After an error, choosing Retry keeps this window open for editing, and any other answer
        /// closes it with Password still null.
        /// </summary>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            ErrorSpec spec = checkError();
            if (spec != null)
            {
                if (RetryWindow.Show(spec.Code, spec.Message).GetValueOrDefault())
                    return;
            }
            else
            {
                Password = passwordbox.Password;
            }
            Close();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void titleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Watches only the first box, so OK is enabled even while the second box is empty;
        /// checkError then reports a mismatch.
        /// </summary>
        private void passwordbox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            buttonOK.IsEnabled = passwordbox.Password.Length > 0;
        }
    }
}
