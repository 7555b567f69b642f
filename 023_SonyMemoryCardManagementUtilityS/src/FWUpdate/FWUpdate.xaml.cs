/*
 * Shows a dialog where the user picks drive groups of one card-reader type and starts a firmware
 * update on them. The constructor fills the shared MessageTable from satellite resources, then
 * copies the texts and error codes for the chosen device into fields. On the first Activated event
 * a background task probes every logical drive with a fresh engine and lets the engine group the
 * results. It then adds one DriveListData per group to the list on the UI thread. The OK handler
 * keeps the checked groups, asks for confirmation and insists the cards are ejected before it runs
 * a ProgressiveWindow modally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Sony.MemoryCardManagementUtility.Lib;
using Sony.MemoryCardManagementUtility.Lib.Progress;
using System.Threading.Tasks;

namespace Sony.MemoryCardManagementUtility.SxS.Main.FWUpdate
{
    public partial class FWUpdate : Window
    {
        #region フィールド

        /// <summary>
        /// Guards the drive-list build so that only the first Activated event starts it; Activated
        /// fires again each time the window regains focus, for example after a message box closes,
        /// and without this flag every activation would append a duplicate set of list items.
        /// </summary>
        bool isDriveListed = false;
        /// <summary>
        /// Set once in the constructor and never changed; it selects the per-device texts and error
        /// codes and decides which engine FWUpdaterEngine.GetFWUpdaterEngine creates for each drive
        /// probe, grouping and media check.
        /// </summary>
        FWUpdaterEngine.UpdateDevice targetDevice;

        /// <summary>
        /// Filled by setTextFromMessage from the MessageTable entries of the target device, then
        /// reused for message boxes and handed to the FWUpdaterWrapper and ProgressiveWindow in
        /// buttonOK_Click.
        /// </summary>
        string FWUpdateTitle;
        string FinishedMessage;
        string CanceledMessage;
        string SomeFailedMessage;
        string MediaEjectRequestMessage;

        /// <summary>
        /// Taken from ErrorCode for the target device; the cancel code goes only to the progress
        /// window, while the failed code goes to both the wrapper and the progress window.
        /// </summary>
        string ErrorCodeCancel;
        string ErrorCodeFailed;
        #endregion

        #region メソッド

        /// <summary>
        /// Order matters: InitializeComponent must run before setTextFromMessage because that
        /// method writes labelNormalUsage and the buttons, and setMessageTable must run before it
        /// because it reads the MessageTable entries that setMessageTable fills.
        /// </summary>
        public FWUpdate(FWUpdaterEngine.UpdateDevice type)
        {
            InitializeComponent();
            targetDevice = type;
            setMessageTable();
            setTextFromMessage();

            //オーナーを設定する
            if (System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                //メインスレッド
                this.Owner = System.Windows.Application.Current.MainWindow;
            }
            else
            {
                //サブスレッドからの呼び出し
                IntPtr ownerHandle = IntPtr.Zero;
                // Dispatcher.Invoke blocks this thread until the delegate has run on the
                // application's dispatcher thread, so ownerHandle is assigned before the next
                // statement reads it.
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    // The main window's handle is read on the thread that owns it. The owner is
                    // then set by handle on this window's own thread.
                    ownerHandle = new System.Windows.Interop.WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;
                }));
                // This branch sets only the native owner by handle; the WPF Owner property tested
                // below is not assigned here, so the centering step applies only when the
                // main-thread branch assigned Owner.
                new System.Windows.Interop.WindowInteropHelper(this).Owner = ownerHandle;
            }

            // With an owner the dialog opens centered on the main window; without one it keeps the
            // startup location from the XAML.
            if (this.Owner != null)
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
        }

        /// <summary>
        /// メッセージテーブルにデバイスの種類に合わせてメッセージをセットする
        /// </summary>
        private void setMessageTable()
        {
            //----US10用表示メッセージ----
            MessageTable.FWUpdateTitleForSBAC_US10 = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0019"); //SxS-1 Tough ファームウェアアップデート
            // All four device blocks are loaded on every construction, whatever targetDevice is;
            // the entries without a device suffix (confirm, running, up-to-date, start,
            // no-selection, cancel button) are set only here in the US10 block and are shared by
            // every device type.
            MessageTable.FWUpdateUsageForSBAC_US10 = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_001A"); //SxS-1 Tough をスロットに挿入してください。アップデートしたいスロットを選択し、 「アップデート」 ボタンを押してください。:
            MessageTable.FinishedMessageForSBAC_US10 = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_000B"); //ファームウェアのアップデートが完了しました。
            // ConfirmMessage is a format string; buttonOK_Click fills its {0} with the full letter
            // list of the checked groups.
            MessageTable.ConfirmMessage = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_001B"); // {0} の SxS-1 Tough をアップデートしますか？
            MessageTable.RunningMessage = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_001C"); //アップデートオプションを実行中です。完了するまでしばらくお待ちください。
            MessageTable.CanceledMessageForSBAC_US10 = Main.SatelliteMessage.GetMessage("ErrorMsg_01_0000_0006"); //ファームウェアのアップデートをキャンセルしました。
            MessageTable.SomeFailedMessageForSBAC_US10 = Main.SatelliteMessage.GetMessage("ErrorMsg_01_0000_0007");   //ファームウェアのアップデートに失敗しました。
            MessageTable.UpToDate = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0023");  //最新版
            MessageTable.StartButton = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0028"); //アップデート
            MessageTable.NoDriveSelectedMessage = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0025"); //アップデートするスロットを選択して、「アップデート」ボタンを押してください。
            // The eject-request texts are format strings; mediaExistCheckLoop fills {0} with the
            // single drive letter that still holds a card.
            MessageTable.MediaEjectRequestMessageForSBAC_US10 = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0029"); //SxS-1 Tough {0}に挿入されているメモリーカードを取り出してください。アップデートを続行しますか？
            MessageTable.CancelButton = Main.SatelliteMessage.GetMessage("NormalMsg_00_0000_000A"); //キャンセル

            //----US20用表示メッセージ----
            MessageTable.FWUpdateTitleForSBAC_US20 = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0034");
            // The US20, US30 and UT100 blocks set only their own suffixed entries and rely on the
            // shared entries from the US10 block above.
            MessageTable.FWUpdateUsageForSBAC_US20 = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0035");
            MessageTable.MediaEjectRequestMessageForSBAC_US20 = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0036");
            MessageTable.FinishedMessageForSBAC_US20 = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0037");
            MessageTable.CanceledMessageForSBAC_US20 = Main.SatelliteMessage.GetMessage("ErrorMsg_01_0000_000E");   //ファームウェアのアップデートをキャンセルしました。
            MessageTable.SomeFailedMessageForSBAC_US20 = Main.SatelliteMessage.GetMessage("ErrorMsg_01_0000_000F");    //ファームウェアのアップデートに失敗しました。

            //----US30用表示メッセージ----
            MessageTable.FWUpdateTitleForSBAC_US30 = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_003A");    //SxS-1 Tough 2 ファームウェアアップデート
            MessageTable.FWUpdateUsageForSBAC_US30 = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_003B");    //SxS-1 Tough 2 をスロットに挿入してください。アップデートしたいスロットを選択し、「アップデート」ボタンを押してください。:
            MessageTable.MediaEjectRequestMessageForSBAC_US30 = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_003C");    //SxS-1 Tough 2 {0}に挿入されているメモリーカードを取り出してください。アップデートを続行しますか？
            MessageTable.FinishedMessageForSBAC_US30 = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_003D");  //ファームウェアのアップデートが完了しました。
            MessageTable.CanceledMessageForSBAC_US30 = Main.SatelliteMessage.GetMessage("ErrorMsg_01_0000_0010");   //ファームウェアのアップデートをキャンセルしました。
            MessageTable.SomeFailedMessageForSBAC_US30 = Main.SatelliteMessage.GetMessage("ErrorMsg_01_0000_0011");    //ファームウェアのアップデートに失敗しました。

            //----UT100用表示メッセージ----
            MessageTable.FWUpdateTitleForSBAC_UT100 = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_003F");    //SxS-1 Tough XQD ファームウェアアップデート 
            MessageTable.FWUpdateUsageForSBAC_UT100 = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0040");    //SxS-1 Tough XQD をスロットに挿入してください。アップデートしたいスロットを選択し、「アップデート」ボタンを押してください。: 
            MessageTable.MediaEjectRequestMessageForSBAC_UT100 = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0041");    //SxS-1 Tough XQD {0}に挿入されているメモリーカードを取り出してください。アップデートを続行しますか？
            MessageTable.FinishedMessageForSBAC_UT100 = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0042");  //ファームウェアのアップデートが完了しました。
            MessageTable.CanceledMessageForSBAC_UT100 = Main.SatelliteMessage.GetMessage("ErrorMsg_01_0000_0012");   //ファームウェアのアップデートをキャンセルしました。
            MessageTable.SomeFailedMessageForSBAC_UT100 = Main.SatelliteMessage.GetMessage("ErrorMsg_01_0000_0013");    //ファームウェアのアップデートに失敗しました。
        }

        /// <summary>
        /// メッセージテーブルのメッセージを反映する
        /// </summary>
        private void setTextFromMessage()
        {
            // Any value other than SBAC_US10, SBAC_US20 and SBAC_US30 falls through to the UT100
            // branch, so an unlisted device type still gets UT100 texts and error codes.
            if (targetDevice == FWUpdaterEngine.UpdateDevice.SBAC_US10)
            {
                //----US10用表示メッセージ----
                this.Title = MessageTable.FWUpdateTitleForSBAC_US10;
                this.labelNormalUsage.Content = MessageTable.FWUpdateUsageForSBAC_US10;
                FWUpdateTitle = MessageTable.FWUpdateTitleForSBAC_US10;
                FinishedMessage = MessageTable.FinishedMessageForSBAC_US10;
                CanceledMessage = MessageTable.CanceledMessageForSBAC_US10;
                SomeFailedMessage = MessageTable.SomeFailedMessageForSBAC_US10;
                MediaEjectRequestMessage = MessageTable.MediaEjectRequestMessageForSBAC_US10;

                ErrorCodeCancel = ErrorCode.CancelForSBAC_US10;
                ErrorCodeFailed = ErrorCode.FailedForSBAC_US10;
            }
            else if (targetDevice == FWUpdaterEngine.UpdateDevice.SBAC_US20)
            {
                //----US20用表示メッセージ----
                this.Title = MessageTable.FWUpdateTitleForSBAC_US20;
                this.labelNormalUsage.Content = MessageTable.FWUpdateUsageForSBAC_US20;
                FWUpdateTitle = MessageTable.FWUpdateTitleForSBAC_US20;
                FinishedMessage = MessageTable.FinishedMessageForSBAC_US20;
                CanceledMessage = MessageTable.CanceledMessageForSBAC_US20;
                SomeFailedMessage = MessageTable.SomeFailedMessageForSBAC_US20;
                MediaEjectRequestMessage = MessageTable.MediaEjectRequestMessageForSBAC_US20;

                ErrorCodeCancel = ErrorCode.CancelForSBAC_US20;
                ErrorCodeFailed = ErrorCode.FailedForSBAC_US20;
            }
            else if (targetDevice == FWUpdaterEngine.UpdateDevice.SBAC_US30)
            {
                //----US30用表示メッセージ----
                this.Title = MessageTable.FWUpdateTitleForSBAC_US30;
                this.labelNormalUsage.Content = MessageTable.FWUpdateUsageForSBAC_US30;
                FWUpdateTitle = MessageTable.FWUpdateTitleForSBAC_US30;
                FinishedMessage = MessageTable.FinishedMessageForSBAC_US30;
                CanceledMessage = MessageTable.CanceledMessageForSBAC_US30;
                SomeFailedMessage = MessageTable.SomeFailedMessageForSBAC_US30;
                MediaEjectRequestMessage = MessageTable.MediaEjectRequestMessageForSBAC_US30;

                ErrorCodeCancel = ErrorCode.CancelForSBAC_US30;
                ErrorCodeFailed = ErrorCode.FailedForSBAC_US30;
            }
            else
            {
                //----UT100用表示メッセージ(上記以外はすべてXQD)----
                this.Title = MessageTable.FWUpdateTitleForSBAC_UT100;
                this.labelNormalUsage.Content = MessageTable.FWUpdateUsageForSBAC_UT100;
                FWUpdateTitle = MessageTable.FWUpdateTitleForSBAC_UT100;
                FinishedMessage = MessageTable.FinishedMessageForSBAC_UT100;
                CanceledMessage = MessageTable.CanceledMessageForSBAC_UT100;
                SomeFailedMessage = MessageTable.SomeFailedMessageForSBAC_UT100;
                MediaEjectRequestMessage = MessageTable.MediaEjectRequestMessageForSBAC_UT100;

                ErrorCodeCancel = ErrorCode.CancelForSBAC_UT100;
                ErrorCodeFailed = ErrorCode.FailedForSBAC_UT100;
            }

            // Button captions are the same for every device and are applied after the branch.
            this.buttonOK.Content = MessageTable.StartButton;
            this.buttonCancel.Content = MessageTable.CancelButton;
        }

        /// <summary>
        /// アップデート可能なドライブを検索する
        /// </summary>
        /// <returns></returns>
        private List<KeyValuePair<char, bool>> searchUpdatableDriveList()
        {
            // Each logical drive except A and B gets a new engine, one Setup call and one End
            // call, and only drives whose status reports IsValidDrive are kept, paired with
            // IsUpToDate. The result follows the order of Directory.GetLogicalDrives; for example
            // "e:\" becomes the key 'E'. If Setup throws, the exception leaves this method and is
            // caught in beginAddDriveList, which then adds no groups.
            List<KeyValuePair<char, bool>> drives
                = new List<KeyValuePair<char, bool>>();

            //論理ドライブ存在チェック
            foreach (string drivename in Directory.GetLogicalDrives())
            {
                //ドライブレターを取得
                char driveletter = Char.ToUpper(drivename[0]);

                //FDD対応(FDDを消すためA,Bとで始まるドライブレターを除外)
                if (driveletter == 'A' || driveletter == 'B')
                    continue;

                //ファームウェアアップデートエンジンの取得
                IFWUpdaterEngine fwupdater = FWUpdaterEngine.GetFWUpdaterEngine(targetDevice);

                // Setup is followed by End for each probe; the same Setup(letter, true, true) and
                // End pairing is used in mediaExistCheckLoop.
                FWUpdaterDriveStatus status = fwupdater.Setup(driveletter.ToString(), true, true);
                if (status.IsValidDrive)
                    drives.Add(new KeyValuePair<char, bool>(driveletter, status.IsUpToDate));

                fwupdater.End();
            }

            return drives;
        }

        /// <summary>
        /// ドライブリストをグループ化する
        /// </summary>
        /// <param name="drives"></param>
        /// <returns></returns>
        private List<List<KeyValuePair<char, bool>>> groupingUpdatableDriveList(List<KeyValuePair<char, bool>> drives)
        {
            // Delegates grouping to the engine for the target device; each returned inner list
            // later becomes one list item and is stored unchanged as that item's Targets.
            List<List<KeyValuePair<char, bool>>> gdrives = null;

            IFWUpdaterEngine fwupdater = FWUpdaterEngine.GetFWUpdaterEngine(targetDevice);
            gdrives = fwupdater.Grouping(drives);
            fwupdater.End();

            return gdrives;
        }

        /// <summary>
        /// リストボックスで表示するテキストを作成する
        /// </summary>
        /// <param name="driveletter">ドライブレター</param>
        /// <param name="isUpToDate">アップデートされているか</param>
        /// <returns></returns>
        private string getListBoxText(char driveletter, bool isUpToDate)
        {
            // Builds a single-drive label such as "E Drive", adding the up-to-date text in
            // parentheses when isUpToDate is true.
            if (isUpToDate)
                return string.Format("{0} Drive ({1})", driveletter.ToString(), MessageTable.UpToDate);
            else
                return string.Format("{0} Drive", driveletter.ToString());
        }

        /// <summary>
        /// リストボックスで表示するテキストを作成する
        /// </summary>
        /// <param name="driveletter">ドライブレター</param>
        /// <returns></returns>
        private string getListBoxText(char driveletter)
        {
            // Gives the bare per-drive part of a group label; beginAddDriveList joins these with
            // commas.
            return string.Format("{0} Drive", driveletter.ToString());
        }

        /// <summary>
        /// Gives the suffix that beginAddDriveList appends once for the whole group, or nothing
        /// when at least one drive still needs the update.
        /// </summary>
        private string getListBoxText(bool isUpToDate)
        {
            if (isUpToDate)
                return string.Format(" ({0})", MessageTable.UpToDate);
            else
                return string.Empty;
        }

        /// <summary>
        /// ドライブリストエリアのカーソルを取得します
        /// </summary>
        /// <returns></returns>
        private Cursor GetDriveListAreaCursor()
        {
            // Called from the background task, so the read is marshalled to the window's
            // dispatcher through Invoker.Invoke. Any exception is swallowed and the arrow cursor
            // is returned instead, so a failed read never stops the drive listing.
            Cursor OrgCursor = Cursors.Arrow;

            try
            {
                Invoker.Invoke(this.Dispatcher, false, () =>
                {
                    OrgCursor = this.DriveListArea.Cursor;
                });
            }
            catch (Exception)
            {

            }

            return OrgCursor;
        }

        /// <summary>
        /// ドライブリストエリアのカーソルを設定します
        /// </summary>
        /// <param name="type"></param>
        private void SetDriveListAreaCursor(Cursor type)
        {
            try
            {
                // Like the getter, this writes the cursor through the dispatcher and ignores any
                // failure, so the drive listing continues even if the cursor cannot be changed.
                Invoker.Invoke(this.Dispatcher, false, () =>
                {
                    this.DriveListArea.Cursor = type;
                });
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 表示するドライブリストの作成を開始する
        /// </summary>
        private void beginAddDriveList()
        {
            //アップデート & OKは非活性化する
            this.buttonOK.IsEnabled = false;

            // The probing runs on a task so the window stays responsive while every drive is
            // opened. OK was disabled on the UI thread before the task starts and is enabled again
            // only when a group is added, so it stays disabled if no drive qualifies or an
            // exception ends the listing. The original cursor is restored after the try and catch,
            // whether or not listing succeeded.
            Task.Factory.StartNew(() =>
            {
                //抽出作業中はカーソルを砂時計に変更、完了したら元に戻す
                Cursor OrgCursor = GetDriveListAreaCursor();
                SetDriveListAreaCursor(Cursors.Wait);

                try
                {
                    //アップデート可能なドライブを検索
                    var drives = searchUpdatableDriveList();

                    //ドライブをグループ化して追加する
                    foreach (var gdrive in groupingUpdatableDriveList(drives))
                    {
                        // Example: a group [('E', true), ('F', false)] gives isUpToDate false and
                        // the text "E Drive,F Drive"; if every drive were true the text would be
                        // "E Drive,F Drive" followed by the up-to-date suffix.
                        string listboxtext = string.Empty;
                        bool isUpToDate = true;
                        foreach (var driveinfo in gdrive)
                        {
                            // A group counts as up to date only when every drive in it does; one
                            // drive that still needs the update makes the whole group false.
                            isUpToDate &= driveinfo.Value;
                            listboxtext += listboxtext != string.Empty ? "," : "";
                            listboxtext += getListBoxText(driveinfo.Key);
                        }
                        listboxtext += getListBoxText(isUpToDate);

                        // listboxtext, isUpToDate and gdrive are new variables on each iteration,
                        // so each queued delegate adds its own group's values.
                        Invoker.Invoke(this.Dispatcher, false, () =>
                        {
                            // IsEnabled is the inverse of isUpToDate, so a group whose drives are
                            // all current is shown but cannot be checked; OK is enabled as soon as
                            // any group is listed, even a disabled one.
                            this.itemsControlDrives.Items.Add(new DriveListData(!isUpToDate, listboxtext, gdrive));
                            this.buttonOK.IsEnabled = true;
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Groups already added before the exception stay in the list; the rest are
                    // dropped and the exception is only logged.
                    SxSDebugLog.WriteLine("[FWUpdate] catch exception while creating drive list", ex.GetType().ToString());
                    SxSDebugLog.WriteLine(ex.ToString());

                }

                // Restores the cursor that was captured before probing started.
                SetDriveListAreaCursor(OrgCursor);
            });
        }

        /// <summary>
        /// 選択されたドライブのリストを取得する
        /// </summary>
        /// <returns></returns>
        private List<List<char>> getSelectedDriveList()
        {
            // Collects the letters to be updated. Only items that are both enabled and checked
            // count, and within each group the drives already up to date are left out; a group
            // left with no drives is omitted. Example: Targets [('E', true), ('F', false)] gives
            // ['F'].
            List<List<char>> selected = new List<List<char>>();

            foreach (DriveListData data in this.itemsControlDrives.Items)
            {
                //チェックされていない?
                if (!(data.IsEnabled && data.IsChecked))
                    continue;

                //ドライブリストの取得
                List<char> drivelist = new List<char>();
                foreach (var drive in data.Targets)
                {
                    if (drive.Value) continue;  //最新版は省く

                    drivelist.Add(drive.Key);
                }

                if (drivelist.Count != 0)
                    selected.Add(drivelist);
            }

            return selected;
        }

        /// <summary>
        /// 表示用選択されたドライブのリストを取得する
        /// </summary>
        /// <returns></returns>
        private List<List<char>> getSelectedDriveListForShown()
        {
            // Builds the list shown in the confirmation text. Unlike getSelectedDriveList, it
            // keeps every letter of a checked group, including up-to-date ones, as long as at
            // least one drive still needs the update; the same example gives ['E', 'F'].
            List<List<char>> selected = new List<List<char>>();

            foreach (DriveListData data in this.itemsControlDrives.Items)
            {
                //チェックされていない?
                if (!(data.IsEnabled && data.IsChecked))
                    continue;

                //アップデート要否
                int upped = 0;

                //ドライブリストの取得
                List<char> drivelist = new List<char>();
                foreach (var drive in data.Targets)
                {
                    if (!drive.Value) upped++;   //未アップデート

                    drivelist.Add(drive.Key);
                }

                if (upped != 0)
                    selected.Add(drivelist);
            }

            return selected;
        }

        /// <summary>
        /// 選択されているドライブリストからメディアの挿入状態をチェックする
        /// </summary>
        /// <param name="selected"></param>
        /// <returns></returns>
        private bool mediaExistCheckLoop(List<char> selected)
        {
            // Returns true once no selected drive reports both a valid drive and inserted media.
            // At the first drive that still holds a card, or that has no engine, the user is asked
            // to eject it. Yes re-checks every drive from the start and No returns false. Example:
            // if 'F' still has a card, the prompt names F; after removal and Yes, the next pass
            // succeeds.
            bool mediaExistCheckPass = false;
            char driveLetter = ' ';
            do
            {
                //メディアの挿入状態チェック
                mediaExistCheckPass = true;
                driveLetter = ' ';
                foreach (var drive in selected)
                {
                    IFWUpdaterEngine fwupdater = FWUpdaterEngine.GetFWUpdaterEngine(targetDevice);
                    // A null engine counts as a failed check for that drive, so the user is
                    // prompted with its letter instead of the check passing.
                    if (fwupdater == null)
                    {
                        mediaExistCheckPass = false;
                        driveLetter = drive;
                        break;
                    }

                    var status = fwupdater.Setup(drive.ToString(), true, true);
                    fwupdater.End();

                    if (status.IsValidDrive && status.IsMediaExist)
                    {
                        mediaExistCheckPass = false;
                        driveLetter = drive;
                        break;
                    }
                }
                if (mediaExistCheckPass)
                    break;

                //エラーパス
                bool? resutl = SxSMessageBox.Show(
                        FWUpdateTitle,
                        String.Format(MediaEjectRequestMessage, driveLetter),
                        SxSMessageBox.SxSMessageBoxButton.YesNo,
                        SxSMessageBox.SxSMessageIcon.Question
                        );

                //Yes Noを表示し、Noを選択された場合はエラー
                if (!resutl.GetValueOrDefault())
                    return false;    //Noが押された

            } while (true);

            //続行可能
            return true;
        }

        #region UI events

        /// <summary>
        /// 「アップデート」ボタンが押されたことを処理するメソッドです。
        /// </summary>
        /// <param name="sender">イベントの送信元。</param>
        /// <param name="e">イベントのデータ。</param>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            //アップデートコマンド用のインスタンスを生成
            FWUpdaterWrapper fwupwrapper = new FWUpdaterWrapper(targetDevice);

            //アップデートをするドライブレター取得
            List<List<char>> selected = getSelectedDriveList();
            // selected holds only the drives that will actually be updated and drives the count
            // check, media check and wrapper; shownselected holds the whole checked groups and is
            // used only for the confirmation text.
            List<List<char>> shownselected = getSelectedDriveListForShown();

            //ドライブ選択なしチェック
            if (FWUpdateHelper.GetCount(selected) == 0)
            {
                // Reached when nothing usable is checked, for example when no item is checked at
                // all; the window stays open so the user can select again.
                SxSMessageBox.Show(
                            FWUpdateTitle,
                            MessageTable.NoDriveSelectedMessage,
                            SxSMessageBox.SxSMessageBoxButton.OK,
                            SxSMessageBox.SxSMessageIcon.Warning);
                return;
            }

            //確認メッセージ
            if (!SxSMessageBox.Show(
                            FWUpdateTitle,
                            string.Format(MessageTable.ConfirmMessage, FWUpdateHelper.DriveLettersToString(shownselected)),
                            SxSMessageBox.SxSMessageBoxButton.YesNo,
                            SxSMessageBox.SxSMessageIcon.Question
                        ).GetValueOrDefault()) return;  //No

            //メモリーカードの挿入状態チェック
            if (!mediaExistCheckLoop(FWUpdateHelper.GetList(selected))) return;

            //デバイスを指定
            foreach (List<char> drives in selected)
            {
                // Each group is passed as a copy made with ToList, one destination entry per
                // group, in the order the groups appear in the list.
                fwupwrapper.Destinations.Add(drives.ToList());
            }

            //メッセージ登録
            fwupwrapper.FinishedMessage = this.FinishedMessage;
            // The wrapper receives the completion, failure and running texts and the failed error
            // code so it can report results itself.
            fwupwrapper.SomeErrorMessage = this.SomeFailedMessage;
            fwupwrapper.RunningMessage = MessageTable.RunningMessage;
            fwupwrapper.ErrorCodeFailed = this.ErrorCodeFailed;

            // The finally block closes this window whether the progress dialog ends normally or
            // construction or Start throws; that triggers the Closed handler, which unlocks drive
            // checking and rebuilds the main drive list.
            try
            {
                //プログレスウインドウの作成
                var prowindow = new ProgressiveWindow(fwupwrapper);
                // The progress window gets the device title, this window as owner, and the cancel
                // and unknown-error texts and codes chosen for the target device.
                prowindow.Title = this.FWUpdateTitle;
                prowindow.Owner = this;
                prowindow.CancelMessage = this.CanceledMessage;
                prowindow.UnknownErrorMessage = this.SomeFailedMessage;
                prowindow.CancelErrorCode = this.ErrorCodeCancel;
                prowindow.UnknownErrorCode = this.ErrorCodeFailed;
                // Start is called before ShowDialog, which then blocks this handler until the
                // progress window closes.
                prowindow.CancelButtonMessage = MessageTable.CancelButton;

                //処理開始
                prowindow.Start();

                //処理中のプログレスバーを起動
                prowindow.ShowDialog();
            }
            catch (Exception ex)
            {
                //デバッグログ
                SxSDebugLog.WriteLine(ex.ToString(), ex.GetType().ToString());
            }
            finally
            {
                //おしまい
                this.Close();
            }
        }

        /// <summary>
        /// 「キャンセル」ボタンが押されたことを処理するメソッドです。
        /// </summary>
        /// <param name="sender">イベントの送信元。</param>
        /// <param name="e">イベントのデータ。</param>
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing runs the Closed handler, which unlocks drive checking and refreshes the main
            // window's drive list.
            this.Close();
        }

        /// <summary>
        /// Runs on every activation. The list is built only once, guarded by isDriveListed, but
        /// DriveChecker.Locked is set to true each time the window is activated.
        /// </summary>
        private void MainHanumanFWUpdaterWindow_Activated(object sender, EventArgs e)
        {
            if (!this.isDriveListed)
            {
                this.isDriveListed = true;
                this.beginAddDriveList();
            }

            //ドライブチェックの非活性化
	        DriveChecker.Locked = true;
        }

        private void titleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user move the window by dragging the custom title bar; DragMove works only
            // while the left button is held, which this handler guarantees.
            DragMove();
        }

        /// <summary>
        /// Runs however the window closes, through Cancel, after an update, or otherwise: drive
        /// checking is unlocked again and the main window re-checks all drives so it reflects any
        /// firmware change.
        /// </summary>
        private void MainHanumanFWUpdaterWindow_Closed(object sender, EventArgs e)
        {

            //ドライブチェックを有効にする
            DriveChecker.Locked = false;

            //ドライブリスト再生成
            Main.ReCheckAllDriveList();
        }

        #endregion

        #endregion
    }
}
