/*
 * Runs one backup of a source folder to the enabled destinations in a list of destination
 * statuses, from asking the user to confirm through copying to recording the result. The caller
 * passes the source and destinations to the constructor and sets Owner, Driveinfo and
 * IsVerifyRequired before calling StartBackUp. StartBackUp filters the enabled destinations, shows
 * the confirmation, saves the choices to settings, and then configures a ParallelTreeCopy through
 * setDestinations inside catchAndShowDialog. It then runs the copy under a modal
 * ProgressiveWindow. Destinations that succeed are passed to updateLastBackuped, which stores the
 * backup time through DataManagementLib and the destination paths in Driveinfo. A backup number is
 * kept in settings and carries on across runs on the same calendar day.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Sony.MemoryCardManagementUtility.Common;
using Sony.MemoryCardManagementUtility.Lib.Backup;
using Sony.MemoryCardManagementUtility.Lib.Progress;
using Sony.MemoryCardManagementUtility.SxS.DataManagement;
using System.Windows;
using System.Linq;
using System;
using System.Globalization;

namespace Sony.MemoryCardManagementUtility.SxS.BackUp
{
    /// <summary>
    ///     \~english
    ///     A structure for storing the pre-backup environment before backup processing
    /// 
    ///     \~japanese
    ///     バックアップ処理の前に、バックアップ前の環境を記憶しておく構造体。
    /// </summary>
    internal class BackupContext
    {

        /// <summary>
        /// These attributes attach to the next declaration after the region directives, which is
        /// the sourcePath field.
        /// </summary>
        [SuppressMessage("Microsoft.Usage",
                         "CA1051:DoNotDeclareVisibleInstanceFields")]
        [SuppressMessage("Microsoft.Reliability",
                         "CA2235:MarkAllNonSerializableFields")]
        #region Variable

        #region Private

        /// <summary>
        ///     \~english
        ///     Backup source
        /// 
        ///     \~japanese
        ///     バックアップ元
        /// </summary>
        private string sourcePath;

        /// <summary>
        ///     \~english
        ///     Backup destination
        /// 
        ///     \~japanese
        ///     バックアップ先
        /// </summary>
        private List<BackupDestinationStatus> dests = new List<BackupDestinationStatus>();

        #endregion

        #region Public
        /// <summary>
        ///     \~english
        ///     Owner window instance
        /// 
        ///     \~japanese
        ///     オーナーウインドウインスタンス
        /// </summary>
        public Window Owner { get; set; }

        /// <summary>
        ///     \~english
        ///	    Registered drive information
        /// 
        ///     \~japanese
        ///	    登録済みドライブ情報
        /// </summary>
        public RegisteredDriveInfo Driveinfo { get; set; }

        /// <summary>
        ///     \~english
        ///	    Verification Required
        /// 
        ///     \~japanese
        ///	    ベリファイ要否
        /// </summary>
        public bool IsVerifyRequired { get; set; }

        #endregion

        #endregion


        #region Method

        #region Other

        /// <summary>
        ///     \~english
        ///     <para>Constructor</para>
        /// 
        ///     \~japanese
        ///     <para>コンストラクタ</para>
        /// </summary>
        /// <param name="source">
        ///     \~english
        ///     Backup source
        /// 
        ///     \~japanese
        ///     バックアップ元
        /// </param>
        /// <param name="dests">
        ///     \~english
        ///     BackUp destination
        /// 
        ///     \~japanese
        ///     バックアップ先
        /// </param>
        public BackupContext(string source,
                             List<BackupDestinationStatus> dests)
        {
            this.sourcePath = source;
            // The caller's list is kept by reference, so later edits the caller makes to it are
            // seen by every method here.
            this.dests = dests;
            // Verification is off unless the caller sets IsVerifyRequired before StartBackUp.
            this.IsVerifyRequired = false;
        }

        /// <summary>
        ///     \~english
        ///     Get the backup destination state
        /// 
        ///     \~japanese
        ///     バックアップ先の状態を取得する。
        /// </summary>
        private List<BackupDestinationStatus> getBackupDestinationStatuses()
        {
            return this.dests;
        }

        /// <summary>
        ///     \~english
        ///     <para>Get the backup confirmation message</para>
        /// 
        ///     \~japanese
        ///     <para>バックアップ確認用メッセージを取得</para>
        /// </summary>
        private string getBackUpConfirmMessage()
        {
            // Builds one line per enabled destination, using the display path produced by
            // getMessagePath.
            string dests = string.Join("\n", this.getBackUpEnableRawPaths().Select(dest => dest.MessagePath));

            return string.Format(MessageTable.BackUpConfirmMessage, dests);
        }

        #endregion

        #region BackUp

        /// <summary>
        ///     \~english
        ///     Get the BackUp Destination which is Enable
        /// 
        ///     \~japanese
        ///     有効なバックアップ先を取得する。
        /// </summary>
        private List<BackupDestination> getBackUpEnableRawPaths()
        {
            List<BackupDestination> backupDests = new List<BackupDestination>();
            // Each status is paired with its position in the full list, disabled ones included. If
            // only the third entry is enabled, its Number is 2, which later indexes ArchivePath in
            // updateLastBackupedInner.
            foreach (var (x, number) in this.dests
                                      .Select((x, number) => (x, number)))
            {
                // Unchecked entries and entries with an empty path are skipped, as IsEnable
                // requires both.
                if (!x.IsEnable) continue;
                BackupDestination dest
                    = new BackupDestination(x.Path,
                                            getMessagePath(number),
                                            number,
                                            x.Path);
                backupDests.Add(dest);
            }
            return backupDests;
        }

        private string getMessagePath(int numberFromZero)
        {
            // Passes the zero-based list position through unchanged to the static helper on
            // BackUp.
            return BackUp.getMessagePath(numberFromZero);
        }

        /// <summary>
        ///     \~english
        ///     <para>Execute the specified process</para>
        /// 
        ///     \~japanese
        ///     <para>指定した処理を実行する</para>
        /// </summary>
        /// <returns>
        ///     \~english
        ///     <para>The process is successful or the exception is displayed and is successful false</para>
        /// 
        ///     \~japanese
        ///     <para>処理が成功 または、例外を表示して 成功 false</para>
        /// </returns>
        /// <param name="del">
        ///     \~english
        ///     Procedure
        /// 
        ///     \~japanese
        ///     処理
        /// </param>
        private static bool catchAndShowDialog(Action del)
        {
            // CatchKnownExceptions runs the action and returns null when it completes. Otherwise
            // it returns an error spec for the caught exception.
            ErrorSpec xerror = BackUpHelper.CatchKnownExceptions(del);
            if (xerror == null) return true;
            else if (xerror.Message == string.Empty) return false;

            SxSErrorMessageBox.Show(MessageTable.BackUpTitle,
                                    xerror.Message,
                                    xerror.Code);
            return false;
        }
        #endregion

        #region Dest

        /// <summary>
        ///     \~english
        ///     <para>Get the paths of all backup destinations</para>
        /// 
        ///     \~japanese
        ///     <para>全てのバックアップ先のパスを取得</para>
        /// </summary>
        /// <returns>
        ///     \~english
        ///     <para>All backup destination paths</para>
        /// 
        ///     \~japanese
        ///     <para>全てのバックアップ先のパス</para>
        /// </returns>
        private List<string> getBackUpAllRawPaths()
        {
            List<string> paths = new List<string>();

            List<BackupDestinationStatus> backupDestinations
                = this.getBackupDestinationStatuses();
            // Paths come in list order and include disabled and empty entries, unlike
            // getBackUpEnableRawPaths.
            paths.AddRange(backupDestinations.Select(x => x.Path));

            return paths;
        }

        /// <summary>
        ///     \~english
        ///     Set the destination
        /// 
        ///     \~japanese
        ///     送信先を設定する
        /// </summary>
        private int setDestinations(ParallelTreeCopy cp,
                                    DateTime now,
                                    int startBackUpNumber)
        {
            // Only enabled destinations are handed to the copier, together with the run time and
            // the starting backup number.
            List<BackupDestination> dests = getBackUpEnableRawPaths();
            // The count returned here becomes this method's result. StartBackUp stores that value
            // plus one as the next backup number.
            var backupcount = Utility.SetDestinations(cp, dests, now, startBackUpNumber);

            var allPath = getBackUpAllRawPaths();
            for (int i = 0; i < allPath.Count; i++)
            {
                if (allPath[i].Length > 255)
                {
                    allPath[i] = "";
                }
            }

            return backupcount;
        }

        #endregion

        #region Update/LasBackUp

        private bool updateLastBackupedInner(string serialNumber,
            DateTime now,
            List<BackupDestination> succeed)
        {
            MediaInfo media = new MediaInfo();
            // ToBinary keeps the DateTime Kind along with the ticks. Only this field of the new
            // MediaInfo is set before Update.
            media.Data.LastBackupedDetail = now.ToBinary();

            ushort searchIndex = 0;

            // The record is looked up by serial number. A failed search, or an index of
            // ushort.MaxValue, counts as not found and stops before anything is written.
            if (!DataManagementLib.SearchEx(serialNumber, ref searchIndex) ||
                (searchIndex == ushort.MaxValue))
            {
                return false;
            }

            if (!DataManagementLib.Update(searchIndex, media))
            {
                return false;
            }

            try
            {
                // Any exception in this block, such as a Number beyond the end of ArchivePath or a
                // null Driveinfo, is logged and reported as failure.
                var dirs = this.Driveinfo.ArchivePath;
                foreach (BackupDestination dest in succeed)
                {
                    dirs[dest.Number] = dest.InputPath;
                }
                // The entries are assigned back so that the property setter runs with the updated
                // values, whether or not the getter returned a copy.
                this.Driveinfo.ArchivePath = dirs;
            }
            catch (Exception x)
            {
                SxSDebugLog.WriteLine(x.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        ///     \~english
        ///     Update the last backup information of the registration information and you're finished if you fail
        /// 
        ///     \~japanese
        ///     最終バックアップ情報を登録情報に更新し、失敗した場合は終了する。
        /// </summary>
        private void updateLastBackuped(string serialNumber,
                                        DateTime now,
                                        List<BackupDestination> succeed)
        {
            // Any failure in the inner update is treated as fatal. An error box with
            // ApplicationFatalError is shown and the application is asked to shut down.
            if (!this.updateLastBackupedInner(serialNumber, now, succeed))
            {
                SxSDebugLog.WriteLine("update LastBackuped failed", "");
                SxSErrorMessageBox.Show(MessageTable.ApplicationTitle, "",
                                        ErrorCode.ApplicationFatalError);
                Application.Current.Shutdown();
            }
        }
        #endregion

        #region StartBackUp

        /// <summary>
        ///     \~english
        ///     <para>Start the backup process</para>
        /// 
        ///     \~japanese
        ///     <para>バックアップ処理を開始する </para>
        /// </summary>
        public void StartBackUp()
        {
            List<BackupDestinationStatus> backupDestinations
                = this.getBackupDestinationStatuses();
            // The copier is built from the source path now, but it is only configured with
            // destinations inside catchAndShowDialog below.
            ParallelTreeCopy cp = new ParallelTreeCopy(this.sourcePath);
            cp.IsVerifyRequired = this.IsVerifyRequired;
            // This single timestamp drives both the same-day check and the destination setup, so
            // the numbering and the stored date agree.
            DateTime now = DateTime.Now;
            int startBackUpNumber = 0;
            string lastBackupDateString = SettingManager.GetValueDefault(
                                              Registry.LastBackUpDate,
                                              "1970/01/01");
            // The invariant culture keeps the string in the same yyyy/MM/dd form as the stored
            // value. With the default 1970/01/01, numbering starts at 0.
            string nowDateString = now.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
            // The stored next number is reused only on the same calendar day. On any other day,
            // numbering restarts at 0.
            if (lastBackupDateString == nowDateString) 
            {
                startBackUpNumber = SettingManager.GetValueDefault(
                                        Registry.NextBackUpNumber, 0);
            }

            // With no enabled destination, a warning is shown and nothing is saved or copied.
            if (getBackUpEnableRawPaths().Count == 0)
            {
                SxSMessageBox.Show(MessageTable.BackUpTitle,
                                   MessageTable.NothingToDo,
                                   SxSMessageBox.SxSMessageBoxButton.OK,
                                   SxSMessageBox.SxSMessageIcon.Warning);
                return;
            }

            // Any result other than true aborts before any setting is written.
            if (SxSMessageBox.Show(MessageTable.BackUpTitle,
                                   getBackUpConfirmMessage(),
                                   SxSMessageBox.SxSMessageBoxButton.Common,
                                   SxSMessageBox.SxSMessageIcon.None) != true)
                return;

            SettingManager.SetValue(Registry.IsVerifyRequired, this.IsVerifyRequired);
            // Destinations 0, 1 and 2 are indexed directly, so the list must hold at least three
            // entries. With fewer, an ArgumentOutOfRangeException is thrown here.
            SettingManager.SetValue(Registry.IsBackUpDestinationEnabled0,
                                    backupDestinations[0].IsEnable);
            SettingManager.SetValue(Registry.IsBackUpDestinationEnabled1,
                                    backupDestinations[1].IsEnable);
            SettingManager.SetValue(Registry.IsBackUpDestinationEnabled2,
                                    backupDestinations[2].IsEnable);

            int backUpNumber = 0;
            // If setDestinations or PreCopyCheck raises a known exception, the error dialog is
            // shown and the counters and date stay unchanged.
            if (catchAndShowDialog(() =>
            {
                backUpNumber = this.setDestinations(cp, now, startBackUpNumber);
                cp.PreCopyCheck();
            }))
            {
                // If setDestinations returned 3, the next run on the same day starts from 4.
                SettingManager.SetValue(Registry.NextBackUpNumber, backUpNumber + 1);
                SettingManager.SetValue(Registry.LastBackUpDate, nowDateString);
                // The serial number is read before the copy runs. Driveinfo must be set by now,
                // because this line is outside the exception handling.
                string serialNumber = this.Driveinfo.SerialNumber;

                ProgressiveWindow pwindow
                    = new ProgressiveWindow(cp)
                      {
                          Owner = this.Owner,
                          Title = MessageTable.BackUpTitle,
                          CancelMessage
                              = MessageTable.BackUpCancelMessage,
                          CancelErrorCode = ErrorCode.Cancel
                      };

                // The same display paths as in the confirmation are rebuilt for the failure
                // message shown by the progress window.
                string destsMessagePaths
                    = string.Join("\n",
                                  this.getBackUpEnableRawPaths()
                                  .Select(dest => dest.MessagePath));

                pwindow.UnknownErrorMessage
                    = string.Format(
                          MessageTable.BackUpFailedMessage,
                          destsMessagePaths);
                pwindow.UnknownErrorCode = ErrorCode.Failed;
                pwindow.CancelButtonMessage = MessageTable.Cancel;
                // A verification line is added to the finished message only when verification was
                // requested.
                cp.FinishedMessage
                    = IsVerifyRequired
                      ? MessageTable.BackUpFinishedMessage + "\n" +
                        MessageTable.VerifyFinishedMessage
                      : MessageTable.BackUpFinishedMessage;
                cp.FailedMessage = MessageTable.BackUpFailedMessage;
                cp.FailedCode = ErrorCode.Failed;

                // The copy is started before the modal dialog opens. ShowDialog then blocks until
                // the window closes.
                pwindow.Start();
                pwindow.ShowDialog();
                // This is read after the window closes. A partial success with at least one
                // destination still updates the record.
                List<BackupDestination> succeedDestinations =
                    cp.GetSucceedDestinations();
                if (succeedDestinations.Count > 0)
                {
                    // A fresh DateTime.Now is used here, so the recorded time is taken after
                    // copying ends rather than when the run began.
                    this.updateLastBackuped(serialNumber,
                                            System.DateTime.Now,
                                            succeedDestinations);
                }
            }
        }

        #endregion

        #endregion

    }
}
