/*
 * Shows a modal error dialog with a title, an error ID, a message and one OK button whose caption
 * all instances share through a static property. Each constructor loads the XAML and stores the
 * three texts. The first makes the application's main window the owner, switching to that window's
 * dispatcher when called from another thread. The second uses the given owner, or no owner and a
 * screen-centered position when it is null. The texts reach the controls only when the window
 * loads, and OK closes the dialog with a true result.
 */
using System;

using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Sony.MemoryCardManagementUtility
{
    /// <summary>
    /// CustomErrorMessageBox.xaml の相互作用ロジック
    /// </summary>
    public partial class CustomErrorMessageBox : Window
    {

        /// <summary>
        /// Shared by every instance and String.Empty until OKButtonContent is assigned; SetContent
        /// reads it at load time, so a change also affects dialogs built but not yet loaded.
        /// </summary>
        private static string _OKButtonContent = String.Empty;

        public static string OKButtonContent
        {
            get { return CustomErrorMessageBox._OKButtonContent; }
            set { CustomErrorMessageBox._OKButtonContent = value; }
        }



        /// <summary>
        /// Held until Window_Loaded, because SetContent copies them into the controls only then.
        /// </summary>
        private string _title;
        private string _message;
        private string _errId;

        private void CommonInitialize(string Title, string Message,string ErrId)
        {
            InitializeComponent();

            _title = Title;
            _message = Message;
            _errId = ErrId;
        }

        public CustomErrorMessageBox(string Title, string Message,string ErrId)
        {
            CommonInitialize(Title, Message,ErrId);

            // The main window is checked through its own dispatcher; from another thread the owner
            // assignment runs synchronously on that dispatcher through Invoke.
            if (Application.Current.MainWindow.Dispatcher.CheckAccess())
            {
                SetWindowOwner();
            }
            else
            {
                Application.Current.MainWindow.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            SetWindowOwner();
                        }
                    )
                );
            }
        }

        /// <summary>
        /// WindowのOwnerを設定する
        /// </summary>
        private void SetWindowOwner()
        {
            // A failure to set the owner is only logged, and the dialog still opens without one.
            try
            {
                Owner = Application.Current.MainWindow;
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(this.ToString() + "] Fail to set owner.");
                SxSDebugLog.WriteLine(e.ToString());
            }
        }
        /// <summary>
        /// WindowのOwnerを設定する
        /// </summary>
        /// <param name="owner">WindowのOwnerとなるWindow</param>
        private void SetWindowOwner(Window owner)
        {
            try
            {
                Owner = owner;
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(this.ToString() + "] Fail to set owner.");
                SxSDebugLog.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// 所有ウィンドウを設定するCustomErrorMessageBoxインスタンス生成
        /// </summary>
        /// <param name="owner">所有ウィンドウ</param>
        /// <param name="Title">ウィンドウタイトル</param>
        /// <param name="Message"></param>
        /// <param name="ErrId"></param>
        public CustomErrorMessageBox(Window owner, string Title, string Message,string ErrId)
        {
            CommonInitialize(Title, Message,ErrId);

            // Unlike the other constructor, this one never assigns the main window, so a null
            // owner leaves the dialog unowned and centered on screen.
            if (owner == null)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
                return;
            }

            SetWindowOwner(owner);
        }

        #region コントロールイベント

        /// <summary>
        /// OKボタンの押下イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonLeft_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window and makes ShowDialog return true.
            DialogResult = true;
        }
        #endregion コントロールイベント

        #region ウィンドウイベント
         private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaches itself so SetContent runs once even if Loaded is raised again.
            Loaded -= Window_Loaded;

            SetContent();
        }

        /// <summary>
        /// メッセージ、ボタンを設定する
        /// </summary>
        private void SetContent()
        {
            #region メッセージ



            Title = _title;

            textErrID.Text = _errId;

            textDescription.Text = _message;

            #endregion メッセージ

            #region ボタン


            // The static caption is read here at load, not in the constructor.
            buttonLeft.Content = CustomErrorMessageBox._OKButtonContent;


            #endregion ボタン

        }

        #endregion


    }
}
