/*
 * Decides, for each drive the system reports, whether it holds a supported card to register as new
 * media or to update, and keeps the main window's drive list in step with insertions and removals.
 * Check handles one drive event, CheckPhysic handles the current set of physical drive paths, and
 * ReCheck rewrites stored information for drives already listed. Each opens the drive through a
 * disposable PSZDataManagement, reads its file index, and branches on the serial count and the
 * series reported by MediaIdentify. New media go through RegistNewMedia, which queues a dialog
 * whose recheck callback is NewRegistCheck; known media go through UpdateMedia, which may queue a
 * lifetime warning through CheckSmart. Initialize must have set the shared main window before
 * Check or CheckPhysic runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Timers;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Xml.Serialization;

namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
    partial class DriveChecker
    {
        #region メンバー変数

        /// <summary>排他用オブジェクト</summary>
        private static object syncRoot = new Object();
        /// <summary>メインウィンドウのインスタンス</summary>
        private static Main MediaMainInstanse = null;
        /// <summary>前回登録したディスク1のシリアル番号</summary>
        public static string LastSerNoEx_1 = string.Empty;
        /// <summary>前回登録したディスク2のシリアル番号</summary>
        public static string LastSerNoEx_2 = string.Empty;
        /// <summary>前回登録したディスクの日時</summary>
        public static DateTime LastSerNoEx_Time = DateTime.MinValue;

        #endregion

        /// <summary>
        /// ドライブ判別、登録を行う静的クラスをシングルトンにして生成。
        /// </summary>
        public static DriveChecker Instance
        {
            // Double-checked locking: the unlocked test skips the lock once the instance exists,
            // and the second test inside the lock stops two threads that both saw null from each
            // building a DriveChecker; the backing field is volatile, so other threads see the
            // published reference.
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new DriveChecker();
                    }
                }
                return instance;
            }
            // The setter discards its value, so the getter is the only place the singleton is
            // created.
            private set
            {
                //アクセス出来てしまうので何もしない
            }
        }

        /// <summary>
        /// 対象メディアかチェックする
        /// 空ドライブが設定された時に判定します。
        /// </summary>
        /// <param name="drive">ドライブ</param>
        /// <param name="e">メディアチェック用引数</param>
        public override void Check(string drive, DriveCheckArgs e)
        {
            SxSDebugLog.WriteLine(string.Format(": Check]ＰＳＺの対象メディアかチェックする　ドライブ({0})", drive), null);

            // Each of these three tests passes an already listed drive straight to the next
            // checker without opening it: a handled event or a removal first takes the drive out
            // of the list, while a repeated insertion leaves it listed.
            if (e.IsHandled && MediaMainInstanse.driveList.Contains(drive))
            {
                //取り外し消し忘れ
                MediaMainInstanse.RemoveDriveFromList(drive);
                CheckNext(drive, e);
                return;
            }

            if (!e.IsInserted && MediaMainInstanse.driveList.Contains(drive))
            {
                //取り外しチェック通知（対象ならリストから外す）
                MediaMainInstanse.RemoveDriveFromList(drive);
                CheckNext(drive, e);
                return;
            }

            if (e.IsInserted && MediaMainInstanse.driveList.Contains(drive))
            {
                CheckNext(drive, e);
                return;
            }
             
            //strDrive何かの挿入
            //PSZ? SxS? TBox?
            using (PSZDataManagement accessManager = new PSZDataManagement())
            {
                // When the drive cannot be opened, IsHandled is left as it was and the drive goes
                // on to CheckNext below.
                if (accessManager.OpenSxSDrive(drive))			//ＰＳＺ or TBOX
                {
                    UInt16 indexMinimum = 0;

                    // GetFileIndex fills indexMinimum, and IsNewRegist(indexMinimum) then chooses
                    // between RegistNewMedia (true) and UpdateMedia (false).
                    if (accessManager.GetFileIndex(ref indexMinimum))
                    {
                        // cnt is the number of serial numbers read from the card; nothing below is
                        // registered or updated unless it is at least one.
                        int NoSerial_cnt = accessManager.SystemInformation.cnt;

                        //判定
                        var ss = MediaIdentify.IsSupport(accessManager.SystemInformation.vid_1, accessManager.SystemInformation.pid_1);

                        if (NoSerial_cnt > 0)
                        {
                            // For the TBox series, one serial only updates a card that is already
                            // registered and leaves a new one alone, while two serials register or
                            // update; any other count does neither.
                            if (ss == StorageIdentify.StorageSeries.TBox)//TBoxなら
                            {
                                if (NoSerial_cnt == 1)
                                {
                                    if (PSZDataManagement.IsNewRegist(indexMinimum) == false)
                                    {
                                        UpdateMedia(accessManager, MediaMainInstanse, indexMinimum, drive);
                                    }
                                }
                                else if (NoSerial_cnt == 2)//シリアルが2つ読める
                                {
                                    if (PSZDataManagement.IsNewRegist(indexMinimum) == true)
                                    {
                                        RegistNewMedia(accessManager, MediaMainInstanse, drive);
                                    }
                                    else
                                    {
                                        UpdateMedia(accessManager, MediaMainInstanse, indexMinimum, drive);
                                    }
                                }
                            }
                            else if (ss == StorageIdentify.StorageSeries.PSZ || ss == StorageIdentify.StorageSeries.Unknown)//PSZなら
                            {
                                // For PSZ or Unknown, a single serial registers or updates; more
                                // than one serial is logged and the method returns at once, so
                                // IsHandled is not set and CheckNext is not called.
                                if (NoSerial_cnt == 0 || NoSerial_cnt == 1)//空文字か１つ
                                {
                                    if (PSZDataManagement.IsNewRegist(indexMinimum) == true)
                                    {
                                        RegistNewMedia(accessManager, MediaMainInstanse, drive);
                                    }
                                    else
                                    {
                                        UpdateMedia(accessManager, MediaMainInstanse, indexMinimum, drive);
                                    }
                                }
                                else if (NoSerial_cnt > 1)
                                {
                                    SxSDebugLog.WriteLine(string.Format("PSZ で複数シリアル番号はエラー ドライブ({0})", drive), null);
                                    return;
                                }
                            }
                        }
                    }
                    // Every drive that opened is marked handled, even when the file index could
                    // not be read or no branch above matched.
                    e.IsHandled = true;
                }
            }

            // Passes the drive and the same arguments to the next checker; every path except the
            // multiple-serial PSZ case reaches a CheckNext call.
            CheckNext(drive, e);
        }

        /// <summary>
        /// 対象メディアかチェックする
        /// システムにて認識しているドライブ数と比較して呼んでください
        /// </summary>
        /// <param name="Drives">ドライブ</param>
        /// <param name="e">メディアチェック用引数</param>
        public override void CheckPhysic(List<string> Drives, DriveCheckArgs e)
        {
            // Builds one log entry listing each physical drive path passed in, one per line.
            string s = ": Check]" +
             "ＰＳＺの対象メディアかチェックする " +
             "ドライブ:" + Environment.NewLine;
            foreach (string drv in Drives)
            {
                s += ("- " + drv + Environment.NewLine);
            }

            SxSDebugLog.WriteLine(s, null);

            // Compares the incoming paths with the drive list both ways: paths not yet listed go
            // to EnableDrives to be examined, and listed paths starting with \\.\PHYSICALDRIVE but
            // absent from Drives go to DisableDrives to be removed. For example, Drives holding
            // only \\.\PHYSICALDRIVE1 against a list holding \\.\PHYSICALDRIVE1 and
            // \\.\PHYSICALDRIVE2 leaves EnableDrives empty and removes \\.\PHYSICALDRIVE2. Listed
            // entries of any other form are never removed here.
            List<string> DriveList = MediaMainInstanse.driveList.GetDriveNameList();
            List<string> EnableDrives = new List<string>();

            List<string> DisableDrives = new List<string>();
            foreach (string NewDrive in Drives)
            {
                if (!MediaMainInstanse.driveList.Contains(NewDrive))
                {
                    EnableDrives.Add(NewDrive);
                }
            }

            foreach (string DriveInfomation in DriveList)
            {
                if (DriveInfomation.StartsWith(@"\\.\PHYSICALDRIVE"))
                {
                    if (!Drives.Contains(DriveInfomation))
                    {
                        DisableDrives.Add(DriveInfomation);
                    }
                }
            }

            //リストで余ってるものを外す
            foreach (string RemoveDrv in DisableDrives)
            {
                if (MediaMainInstanse.driveList.Contains(RemoveDrv))
                {
                    MediaMainInstanse.RemoveDriveFromList(RemoveDrv);
                }
            }

            //リストに無いので認識出来るのは差分のドライブ
            foreach (string drv in EnableDrives)
            {
                //strDrive何かの挿入
                //PSZ? SxS? TBox?
                using (PSZDataManagement accessManager = new PSZDataManagement())
                {
                    // Only TBox series drives are acted on in this loop; any other drive that
                    // opens is left as it is and does not set IsHandled.
                    if (accessManager.OpenSxSDrive(drv))			//ＰＳＺ or TBOX
                    {
                        int NoSerial_cnt = accessManager.SystemInformation.cnt;
                        if (MediaIdentify.IsSupport(accessManager.SystemInformation.vid_1, accessManager.SystemInformation.pid_1) == StorageIdentify.StorageSeries.TBox)
                        {
                            UInt16 indexMinimum = 0;
                            if (accessManager.GetFileIndex(ref indexMinimum))
                            {
                                //判定
                                if (PSZDataManagement.IsNewRegist(indexMinimum) == true)
                                {
                                    if (NoSerial_cnt == 2)
                                    {
                                        RegistNewMedia(accessManager, MediaMainInstanse, drv);
                                        e.IsHandled = true;
                                    }
                                }
                                else
                                {
                                    UpdateMedia(accessManager, MediaMainInstanse, indexMinimum, drv);
                                    e.IsHandled = true;
                                }
                            }
                        }
                    }
                }
            }

            // The full Drives list, not just the new entries, goes to the next checker.
            CheckPhysicNext(Drives, e);
        }

        /// <summary>
        /// 接続済みのドライブを精査する
        /// </summary>
        public override void ReCheck()
        {
            // Returns quietly while Initialize has not supplied a main window or that window has
            // no drive list.
            if (MediaMainInstanse == null || MediaMainInstanse.driveList == null)
                return;

            // When MmcChecker.Check3 returns true, no listed drive is rechecked.
            if (MmcChecker.Check3())
                return;

            List<string> DriveList = MediaMainInstanse.driveList.GetDriveNameList();
            foreach (string Drive in DriveList)
            {
                // Each listed drive is reopened; one that no longer opens, or whose file index
                // cannot be read, is logged, removed from the list, and skipped.
                using (PSZDataManagement accessManager = new PSZDataManagement())
                {
                    if (!accessManager.OpenSxSDrive(Drive))
                    {
                        SxSDebugLog.WriteLine("ReCheck OpenSxSDrive error", "ReCheck error.(Open)");
                        MediaMainInstanse.RemoveDriveFromList(Drive);
                        continue;
                    }

                    UInt16 fileIndex = 0;
                    if(!accessManager.GetFileIndex(ref fileIndex))
                    {
                        SxSDebugLog.WriteLine("ReCheck GetFileIndex error", "ReCheck error.(Serch)");
                        MediaMainInstanse.RemoveDriveFromList(Drive);
                        continue;
                    }

                    DataManagement.DiskInformation diskInfo = accessManager.CreateUpdateMediaInfo(fileIndex);

                    // When the first serial maps to at least one drive path in the list, the
                    // unsafe-shutdown and G-sense values, current and old, for both serials are
                    // set to null in the record before it is written.
                    List<string> DrivePath = MediaMainInstanse.driveList.GetList(diskInfo.Info.SerialNumberEx_1);
                    if (DrivePath != null && DrivePath.Count > 0)
                    {
                        diskInfo.Info.UnsafeShutdownCount_1 = null;
                        diskInfo.Info.UnsafeShutdownCount_2 = null;

                        diskInfo.Info.GsenseErrorRate_1 = null;
                        diskInfo.Info.GsenseErrorRate_2 = null;
                        diskInfo.Info.UnsafeShutdownCount_1_old = null;
                        diskInfo.Info.UnsafeShutdownCount_2_old = null;
                        diskInfo.Info.GsenseErrorRate_1_old = null;
                        diskInfo.Info.GsenseErrorRate_2_old = null;
                    }

                    // A failed write is fatal: it is logged, two error boxes are shown in turn,
                    // the application is told to shut down, and the remaining drives are not
                    // visited.
                    if (!accessManager.Update(fileIndex, diskInfo))
                    {
                        SxSDebugLog.WriteLine(this.ToString() + ": DriveCheck]" + "  Fail to Update Media Information", null);
                        SxSErrorMessageBox.Show(APPLICATION_TITLE, ERR_MSG_FAIL_TO_EDIT, "0005");
                        SxSErrorMessageBox.Show(APPLICATION_TITLE, string.Empty, "9999");
                        (App.Current as App).Shutdown();
                        return;
                    }
                }
            }
        }

        #region private method

        /// <summary>
        /// 対象メディアを更新する
        /// </summary>
        private void UpdateMedia(PSZDataManagement dataManager, Main Main, UInt16 index, string drive)
        {
            // Builds the record for the card's stored index, then takes one of two paths depending
            // on whether its first serial already has entries in the drive list.
            DataManagement.DiskInformation DiskInfomation = dataManager.CreateUpdateMediaInfo(index);

            List<string> p = MediaMainInstanse.driveList.GetList(DiskInfomation.Info.SerialNumberEx_1);
            // Already listed: the same fields are nulled as in ReCheck and no lifetime check runs.
            // Not listed: CheckSmart may queue a lifetime dialog before the record is written.
            if (p != null && 0 < p.Count)
            {
                DiskInfomation.Info.UnsafeShutdownCount_1 = null;
                DiskInfomation.Info.UnsafeShutdownCount_2 = null;

                DiskInfomation.Info.GsenseErrorRate_1 = null;
                DiskInfomation.Info.GsenseErrorRate_2 = null;
                DiskInfomation.Info.UnsafeShutdownCount_1_old = null;
                DiskInfomation.Info.UnsafeShutdownCount_2_old = null;
                DiskInfomation.Info.GsenseErrorRate_1_old = null;
                DiskInfomation.Info.GsenseErrorRate_2_old = null;
            }
            else
            {
                CheckSmart(dataManager, Main, drive, DiskInfomation);
            }

            // Only a successful write adds the drive to the main window's list, with the record's
            // name, both serials, and Left_Right and Series from the data manager; a failure ends
            // the application as in ReCheck.
            if (dataManager.Update(index, DiskInfomation))
            {
                Main.AddDriveToList(drive, new DeviceInfoSerial(DiskInfomation.Data.Name, DiskInfomation.Info.SerialNumberEx_1, DiskInfomation.Info.SerialNumberEx_2, dataManager.Left_Right, dataManager.Series));
            }
            else
            {
                SxSDebugLog.WriteLine(this.ToString() + ": DriveCheck]" + "  Fail to Update Media Information", null);
                SxSErrorMessageBox.Show(APPLICATION_TITLE, ERR_MSG_FAIL_TO_EDIT, "0005");
                SxSErrorMessageBox.Show(APPLICATION_TITLE, string.Empty, "9999");
                (App.Current as App).Shutdown();
                return;
            }
        }
        /// <summary>
        /// 新しく認識したメディアの登録を行う
        /// </summary>
        /// <param name="Main"></param>
        private void RegistNewMedia(PSZDataManagement dataManager, Main Main, string drive)
        {
            // The serials are stored in the static fields before the checks below, so they change
            // even when registration stops early; NewRegistCheck later tests whether these fields
            // are empty.
            LastSerNoEx_1 = dataManager.SystemInformation.SerialNumberEx_1;
            LastSerNoEx_2 = dataManager.SystemInformation.SerialNumberEx_2;

            // A TBox needs both serials and any other series needs the first; a missing one ends
            // registration with nothing queued.
            if (MediaIdentify.IsTBox(dataManager.SystemInformation.vid_1, dataManager.SystemInformation.pid_1))
            {
                if (LastSerNoEx_1 == null || LastSerNoEx_1 == "")
                {
                    return;
                }

                if (LastSerNoEx_2 == null || LastSerNoEx_2 == "")
                {
                    return;
                }
            }
            else
            {
                if (LastSerNoEx_1 == null || LastSerNoEx_1 == "")
                {
                    return;
                }
            }

            PSZMediaEventArgs eventArgs = new PSZMediaEventArgs();
            eventArgs.message = new KeyValuePair<EventMessgaQueue.EVENT_MSG, string>(EventMessgaQueue.EVENT_MSG.START_CHECK_REGIST_MEDIA, drive);

            // A null record also ends registration without a dialog.
            DataManagement.DiskInformation diskInfo = dataManager.CreateNewRegistDiskInformation();

            if (diskInfo == null)
            {
                return;
            }

            eventArgs.mediaInfomation = diskInfo;

            // The record travels in eventArgs into the registration dialog, which is wrapped in a
            // NotifyDialog with the confirmation message; NewRegistCheck is attached as the
            // recheck handler and receives the drive name.
            RegisterMediaDialog regMediaDialog = new RegisterMediaDialog(ref eventArgs);

            NotifyDialog dialogMediaObservMessage = new NotifyDialog(DIALOG_CONFIRM_MSG_NEW_REGIST_PSZ, regMediaDialog);

            eventArgs.ReCheckEventHandler += this.NewRegistCheck;

            eventArgs.ShowDialog = dialogMediaObservMessage;

            // The event is stored in the shared queue and msgQueueEvent is started asynchronously
            // with BeginInvoke, using Main.AddMessageQueueCallBack as its completion callback, so
            // the dialog is handled outside this check.
            EventMessgaQueue.StoreMessage(eventArgs);

            msgQueueEvent.BeginInvoke(Main.AddMessageQueueCallBack, msgQueueEvent);

            string s = string.Format(": RegistNewMedia]エンキューしてBGで開始({0},{1})", eventArgs.message.Key, eventArgs.message.Value);
            SxSDebugLog.WriteLine(this.ToString() + s + drive, null);
        }

        /// <summary>
        /// 新規登録対象か精査する
        /// </summary>
        /// <returns></returns>
        private bool NewRegistCheck(string drive)
        {
            Main.singleLock.WaitOne();

            string s;
            using (PSZDataManagement dataManager = new PSZDataManagement())
            {
                s = string.Format(": NewRegistCheck]ドライブ({0})", drive);
                SxSDebugLog.WriteLine(this.ToString() + s, null);

                // Returns false when the drive cannot be opened or its file index cannot be read.
                if (!dataManager.OpenSxSDrive(drive))
                {
                    return false;
                }

                // ドライブ情報を取得するためのファイルインデックスの最小値
                UInt16 indexMinimum = 0;
                if (!dataManager.GetFileIndex(ref indexMinimum))
                {
                    return false;
                }

                string p1 = dataManager.SystemInformation.SerialNumberEx_1;
                string p2 = dataManager.SystemInformation.SerialNumberEx_2;

                // If either serial already has entries in the drive list, the drive is added to
                // the list under an empty name and the method returns false.
                if (0 < MediaMainInstanse.driveList.GetList(p1).Count)
                {
                    s = string.Format(": NewRegistCheck]ドライブ({0})は登録済みシリアル", drive);
                    SxSDebugLog.WriteLine(this.ToString() + s, null);
                    MediaMainInstanse.AddDriveToList(drive, new DeviceInfoSerial("", dataManager.SystemInformation.SerialNumberEx_1, dataManager.SystemInformation.SerialNumberEx_2, dataManager.Left_Right, dataManager.Series));
                    return false;
                }

                if (0 < MediaMainInstanse.driveList.GetList(p2).Count)
                {
                    s = string.Format(": NewRegistCheck]ドライブ({0})は登録済みシリアル", drive);
                    SxSDebugLog.WriteLine(this.ToString() + s, null);
                    MediaMainInstanse.AddDriveToList(drive, new DeviceInfoSerial("", dataManager.SystemInformation.SerialNumberEx_1, dataManager.SystemInformation.SerialNumberEx_2, dataManager.Left_Right, dataManager.Series));
                    return false;
                }

                // sub is the number of milliseconds since LastSerNoEx_Time. A non-empty
                // LastSerNoEx_1 or LastSerNoEx_2 together with sub below 10000 (10 seconds)
                // returns false; with the time at DateTime.MinValue, sub is far above the limit
                // and the tests pass.
                double sub = (DateTime.Now - LastSerNoEx_Time).TotalMilliseconds;

                if (LastSerNoEx_1 != string.Empty)
                {
                    if (sub < 10000.0)
                    {
                        s = string.Format(": NewRegistCheck]ドライブ({0})は登録キャンセルしたディスク。ダイアログ抑止", drive);
                        SxSDebugLog.WriteLine(this.ToString() + s, null);
                        return false;
                    }
                }

                if (LastSerNoEx_2 != string.Empty)
                {
                    if (sub < 10000.0)
                    {
                        s = string.Format(": NewRegistCheck]ドライブ({0})は登録キャンセルしたディスク。ダイアログ抑止", drive);
                        SxSDebugLog.WriteLine(this.ToString() + s, null);
                        return false;
                    }
                }

                // Resets the timestamp so the next call measures from DateTime.MinValue until
                // something sets it again.
                LastSerNoEx_Time = DateTime.MinValue;

                // The result is IsNewRegist for the card's current minimum index, the same test
                // Check uses to choose registration.
                bool r = PSZDataManagement.IsNewRegist(indexMinimum);
                s = string.Format(": NewRegistCheck]ドライブ({0})PSZDataManagement.IsNewRegistの戻り値は({1})", drive, r);
                SxSDebugLog.WriteLine(this.ToString() + s, null);
                return r;
            }
        }

        /// <summary>
        /// スマートステータスが登録時と違うかを判定する
        /// </summary>
        /// <param name="diskInfo"></param>
        private void CheckSmart(PSZDataManagement dataManager, Main Main, string drive, DataManagement.DiskInformation diskInfo)
        {
            NotifyDialog dialogLifeStatus = null;
            PSZMediaEventArgs eventArgs = new PSZMediaEventArgs();
            // Maps the stored lifetime status to a PSZMediaStatus. Status 0 and Warning each build
            // a dialog, but only while EnableSmartMessage is true; any other status queues
            // nothing.
            PSZMediaStatusLib.PSZMediaStatus status = PSZMediaStatusLib.GetMediaStatus(diskInfo.Data.LifetimeStatus);
            if (status == 0 && dataManager.EnableSmartMessage)
            {
                eventArgs.message = new KeyValuePair<EventMessgaQueue.EVENT_MSG, string>(EventMessgaQueue.EVENT_MSG.START_CHECK_REGIST_MEDIA_LIFE_0, drive);

                // The status 0 message takes only the card name, the Warning message also takes
                // the raw lifetime value, and the two dialogs get opposite pairs of boolean flags.
                dialogLifeStatus = new NotifyDialog(string.Format(MSG_LIFETIME_IS_LIMIT_2, diskInfo.Data.Name), false, true);
            }
            else if (status == PSZMediaStatusLib.PSZMediaStatus.Warning && dataManager.EnableSmartMessage)
            {
                eventArgs.message = new KeyValuePair<EventMessgaQueue.EVENT_MSG, string>(EventMessgaQueue.EVENT_MSG.START_CHECK_REGIST_MEDIA_LIFE_LOW, drive);

                dialogLifeStatus = new NotifyDialog(string.Format(DIALOG_MSG_LOWER_LIFETIME_WARNING_NUM_2, diskInfo.Data.Name, diskInfo.Data.LifetimeStatus), true, false);
            }

            if (dialogLifeStatus != null)
            {
                eventArgs.ShowDialog = dialogLifeStatus;

                EventMessgaQueue.StoreMessage(eventArgs);

                // Unlike RegistNewMedia, this BeginInvoke call passes no completion callback.
                msgQueueEvent.BeginInvoke(null, msgQueueEvent);
            }
        }
        #endregion
    }
}
