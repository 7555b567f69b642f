/*
 * Unlocks a password-protected card bound as a DriveListItem, or resets its password by
 * reformatting it. The OK handler passes the typed password to PassWordUnlock. On success it
 * stores the returned MediaInformation, keeps the password in MediaChangeListBox.LastInputPassword
 * and closes with true; a mismatch switches the form to its re-entry layout; an expired password
 * shows error 5100 and closes with false. The reset path asks for confirmation, then runs
 * passwordReset through a ProgressiveWork worker that calls SuperFormat, rechecks all media and
 * sets DialogResult from the outcome. The bound DataContext is the only shared state, and
 * passwordReset reads it through the dispatcher in getDriveListItem.
 */
namespace Sony.MemoryCardManagementUtility.MSZ.Main.Dialog
{
    using System;
    using System.Windows;
    using Sony.MemoryCardManagementUtility.Lib;
    using static Sony.MemoryCardManagementUtility.Lib.Progress.ProgressiveWork;
    using static Sony.MemoryCardManagementUtility.MSZ.Main.Main;
    using ProgressiveWorker = Sony.MemoryCardManagementUtility.Lib.Progress.ProgressiveWork;
    using Sony.MemoryCardManagementUtility.MSZ.MSZAccess;
    using ProgressCallback = Sony.MemoryCardManagementUtility.Lib.Progress.ProgressiveWork.ProgressCallback;

    /// <summary>
    /// PasswordDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class PasswordDialog : Window
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PasswordDialog(DriveListItem CurrentListItem)
        {
            this.InitializeComponent();
            // The DriveListItem is the binding source for the XAML. Later handlers read it back
            // from DataContext instead of keeping a field.
            this.DataContext = CurrentListItem;

            // Owner must be assigned on the main window's thread. When this code is already on
            // that thread it is set directly; otherwise Dispatcher.Invoke marshals the assignment
            // and waits for it.
            if (System.Windows.Application.Current.MainWindow.Dispatcher.CheckAccess())
            {
                this.Owner = System.Windows.Application.Current.MainWindow;
            }
            else
            {
                System.Windows.Application.Current.MainWindow.Dispatcher.Invoke(new Action(() =>
                {
                    this.Owner = System.Windows.Application.Current.MainWindow;
                }));
            }

            this.Title = SatelliteMessage.GetMessage("NormalMsg_02_0000_0011");
        }

        /// <summary>
        /// 確認入力フォームに画面遷移する
        /// </summary>
        private void ChangeReInputForm()
        {
            // コントロールを変化させる
            this.imagePasswordInput.Opacity = 0d;
            // Opacity 0 hides the first-entry prompt but keeps its layout space, unlike collapsing
            // it.
            this.textBlockPasswordInput.Opacity = 0d;
            this.textBlockRePasswordInput.Opacity = 1d;
            // Nothing in this dialog hides ConfirmGrid again, so once a mismatch has occurred the
            // re-entry layout stays until the dialog closes.
            this.ConfirmGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// DriveListItemの取得
        /// </summary>
        /// <returns>DriveListItem</returns>
        private DriveListItem getDriveListItem()
        {
            DriveListItem niCurrentListItem = null;
            // The local is assigned inside the delegate. The value returned below depends on that
            // delegate having run by then, and it is null when DataContext is not a DriveListItem.
            Invoker.Invoke(this.Dispatcher, new Action(delegate
            {
                niCurrentListItem = this.DataContext as DriveListItem;
            }));

            return niCurrentListItem;
        }

        /// <summary>
        /// パスワードリセット
        /// </summary>
        /// <param name="Callback">ProgressCallback</param>
        /// <returns>パスワードリセットの結果</returns>
        private ExecuteResult passwordReset(ProgressCallback Callback)
        {
            // Starts false, so any exception thrown before SuperFormat returns ends up as a Fail
            // result.
            bool rbSuccess = false;
            try
            {
                // Format
                MediaInformation niMediaInformation = new MediaInformation();
                DriveListItem diCurrentListItem = this.getDriveListItem();
                // Each percent from the format is forwarded as progress out of 100. For example,
                // 42 becomes Callback(100, 42, null). The delegate always returns true.
                rbSuccess = diCurrentListItem.SuperFormat(
                    delegate(uint puiPercent)
                    {
                        Callback(100, (int)puiPercent, null);
                        return true;
                    },
                    niMediaInformation);

                if (rbSuccess)
                {
                    // The fresh MediaInformation replaces the item's copy only when the format
                    // succeeded.
                    diCurrentListItem.MediaInformationInstance = niMediaInformation;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed. This includes a null item from
                // getDriveListItem, so the caller always gets an ExecuteResult.
                SxSDebugLog.WriteLine(ex.ToString(), ex.GetType().ToString());
            }

            // 結果作成
            ExecuteResult reResult = new ExecuteResult();
            if (rbSuccess)
            {
                reResult.Type = ExecuteResultType.Success;
                reResult.Message = SatelliteMessage.GetMessage("NormalMsg_02_0000_001B");
            }
            else
            {
                reResult.Type = ExecuteResultType.Fail;
                reResult.Message = SatelliteMessage.GetMessage("ErrorMsg_02_0000_0007");
                // A failed reset carries code 5101, separate from the 5100 used for an expired
                // password.
                reResult.Code = "5101";
            }

            return reResult;
        }

        #region コントロールイベント
        /// <summary>
        /// パスワードリセットボタンのClickイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void buttonPasswordReset_Click(object sender, RoutedEventArgs e)
        {
            // If the confirmation returns false or null, nothing runs and this dialog stays open.
            PasswordResetConfirmDialog cwdConfimDialog = new PasswordResetConfirmDialog(this);
            if (cwdConfimDialog.ShowDialog() == true)
            {
                ProgressiveWorker formatWkr = new ProgressiveWorker()
                {
                    ProgressText = SatelliteMessage.GetMessage("NormalMsg_02_0000_001C"),
                    TitleText = SatelliteMessage.GetMessage("NormalMsg_02_0000_0015"),
                };

                // Only the Type of the ExecuteResult is used here. The result's message and code
                // are not shown by this handler.
                ExecuteResultType rtResult = formatWkr.Run(new ProgressiveWorker.ProgressiveProcess(this.passwordReset)).Type;
                // Media are rechecked whether the format succeeded or failed.
                AbstractDriveCheck.ReCheckAllMedia();

                // ダイアログの戻り値を設定する
                if (rtResult == ExecuteResultType.Success)
                {
                    // Assigning DialogResult closes the dialog and becomes the return value of its
                    // ShowDialog.
                    this.DialogResult = true;
                }
                else
                {
                    this.DialogResult = false;
                }
            }
        }

        /// <summary>
        /// OKボタンClickイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // If DataContext is not a DriveListItem, OK does nothing and the dialog stays open.
            DriveListItem driveList = this.DataContext as DriveListItem;
            if (driveList != null)
            {
                MediaInformation mediaInformaiton = new MediaInformation();

                try
                {

                    // A false return is turned into PasswordExpireException, so it takes the same
                    // logged error path as a real expiry. Exception types other than the two
                    // caught below propagate out of the handler.
                    if (!driveList.PassWordUnlock(this.pwboxInput.Password, mediaInformaiton))
                    {
                        // 有り得ない処理なのでエラーメッセージを出力して終了する
                        throw new PasswordExpireException();
                    }
                    else
                    {
                        driveList.MediaInformationInstance = mediaInformaiton;
                        // The unlocking password is kept on MediaChangeListBox, accessed through
                        // the type name, so it outlives this dialog.
                        MediaChangeListBox.LastInputPassword = this.pwboxInput.Password;
                        SxSMessageBox.Show(this.Title, SatelliteMessage.GetMessage("NormalMsg_02_0000_0016"), SxSMessageBox.SxSMessageBoxButton.OK, SxSMessageBox.SxSMessageIcon.NONE);
                        this.DialogResult = true;
                    }
                }
                catch (PasswordUnmatchException)
                {
                    // A wrong password leaves the dialog open in re-entry layout; the password box
                    // is not cleared here.
                    this.ChangeReInputForm();
                }
                catch (PasswordExpireException pe)
                {
                    SxSDebugLog.WriteLine(pe.ToString(), pe.GetType().ToString());
                    SxSErrorMessageBox.Show(this.Title, 
                        SatelliteMessage.GetMessage("ErrorMsg_02_0000_0004"), 
                        "5100");
                    this.DialogResult = false;
                }
            }
        }

        /// <summary>
        /// Cancelボタンclickイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Windowが生成されたときのイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on Loaded, after InitializeComponent has built these grids. The children of all
            // five grids are passed to the helper.
            ControlContentHelper.Set(this.PasswordGrid.Children);
            ControlContentHelper.Set(this.PasswordResetGrid.Children);
            ControlContentHelper.Set(this.ButtonGrid.Children);
            ControlContentHelper.Set(this.WarningMessageGrid.Children);
            ControlContentHelper.Set(this.WarningPassResetMessageGrid.Children);
        }

        #endregion
    }
}
