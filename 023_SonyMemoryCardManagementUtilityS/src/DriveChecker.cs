/*
 * Decides, for each SxS drive insertion or removal it is handed, what the application must do with
 * the card, and queues the matching dialog. Check is one link of a chain. It keeps Main's
 * driveList in step with removals and opens newly seen drives through a disposable
 * SxSDataManagement. It then queues a firmware or driver update prompt, a registration prompt or a
 * lifetime warning, and passes the drive on with CheckNext. Each prompt is an SxSMediaEventArgs
 * stored with EventMessgaQueue.StoreMessage and then announced by asynchronously invoking
 * msgQueueEvent, with Main.AddMessageQueueCallBack as the completion callback. ReCheck rewrites
 * the media information of every listed drive, and Initialize must supply the Main instance before
 * any drive event arrives.
 */
using System;
using System.Windows;
using System.Management;
using System.Threading;
using System.Timers;
using System.Collections.Generic;
using static Sony.MemoryCardManagementUtility.SxS.SxSAccess.SxSAccessLib;
using Sony.MemoryCardManagementUtility.SxS.Main.FWUpdate;
using Sony.MemoryCardManagementUtility.SxS.Main;
using Sony.MemoryCardManagementUtility.SxS.DataManagement;
using Sony.MemoryCardManagementUtility.PSZ.Main;

namespace Sony.MemoryCardManagementUtility.SxS.Main
{
    /// <summary>
    /// ドライブ状態をチェックし、必要と判断された場合、ダイヤログを表示するクラス
    /// </summary>
    public sealed class DriveChecker : AbstractDriveCheck
    {
        #region Thread Safe Singleton
        //インスタンスの生成
        private static volatile DriveChecker instance;

        //Lockの為のオブジェクト
        private static object syncRoot = new Object();

        //メインスレッドのインスタンス
        private static Main MediaMainInstanse = null;

        #region SatelliteMesage

        /// <summary>
        /// ダイアログメッセージ
        /// </summary>
        private string DIALOG_MSG_LOWER_LIFETIME_WARNING_NUM;

        /// <summary>
        /// 再確認ダイアログメッセージ 
        /// </summary>
        private string DIALOG_CONFIRM_MSG_NER_REGIST_SXS;

        /// <summary>
        /// SxSドライバ更新ダイアログメッセージ
        /// </summary>
        private string DIALOG_MSG_UPDATE_SXS_DRIVER;

        /// <summary>
        /// 確認メッセージ番号06-51-0009
        /// </summary>
        private string MSG_NEED_TO_UPDATE_SXS_DRIVER;

        /// <summary>
        /// 確認メッセージ番号06-51-0010
        /// </summary>
        private string MSG_NEED_TO_UPDATE_HANUMANN;

        /// <summary>
        /// アップデート確認メッセージ番号06-51-0034
        /// </summary>
        private string CONFIRM_MSG_UPDATE_FIRMWARE_US10;
        /// <summary>
        /// Firmware update confirmation texts for the later updater targets; CheckOldDevice picks
        /// one by DeviceType, for example SxS3 gets the US20 text together with an SBAC_US20
        /// updater.
        /// </summary>
        private string CONFIRM_MSG_UPDATE_FIRMWARE_US20;
        private string CONFIRM_MSG_UPDATE_FIRMWARE_US30;
        private string CONFIRM_MSG_UPDATE_FIRMWARE_UT100;


        /// <summary>
        /// エラーメッセージ番号06-51-0007
        /// </summary>
        private string MSG_LIFETIME_IS_LIMIT;

        private string MSG_NO_SUPPORT_REWRITING_LIFE;

        /// <summary>
        /// エラー02番号06-51-0005
        /// </summary>
        private string ERR_MSG_FAIL_TO_EDIT;

        /// <summary>
        /// ダイアログメッセージ:寿命間近な警告(パーセント表示)
        /// </summary>
        private string DIALOG_MSG_LOWER_LIFETIME_WARNING_NUM_2;

        /// <summary>
        /// エラーメッセージ 
        /// </summary>
        private string MSG_LIFETIME_IS_LIMIT_2;

        /// アップデートダイアログ抑止フラグ
        public static bool Locked
        {
            get
            {
                // Shares syncRoot with singleton creation; the flag itself lives in the static
                // MainWindow.DriveCheckState, so every reader and writer works on the same value.
                lock (syncRoot)
                {
                    return MainWindow.DriveCheckState.Locked;
                }
            }
            set
            {
                lock (syncRoot)
                {
                    MainWindow.DriveCheckState.Locked = value;
                }
            }
        }

        /// <summary>
        /// アプリケーションタイトル
        /// </summary>
        private string APPLICATION_TITLE;

        #endregion

        /// <summary>
        /// シングルトンaccessor
        /// </summary>
        public static DriveChecker Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each building one;
                // instance is volatile so a thread outside the lock sees the fully built object.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new DriveChecker();
                        }
                    }
                }
                return instance;
            }
            private set { }
        }

        /// <summary>
        /// イベントメッセージキューを扱うメソッド
        /// </summary>
        private event AddMessageQueueEventHandler msgQueueEvent;

        #endregion

        /// <summary>
        /// メイン画面の参照 
        /// </summary>
        /// <param name="Main">メインスレッドのインスタンス</param>
        public static void Initialize(Main Main)
        {
            // Stored statically for every check; Check dereferences it without a null test, so
            // this must run before the first drive event, while ReCheck simply returns when it is
            // still null.
            MediaMainInstanse = Main;
        }

        /// <summary>
        /// インスタンスの生成
        /// </summary>
        private DriveChecker()
        {
            // The only subscriber msgQueueEvent gets, since the event is private to this sealed
            // class; BeginInvoke, used below to raise it, needs a delegate with a single target.
            msgQueueEvent += EventMessgaQueue.HandleMediaEventMessage;
            this.State = Priority.SXS_MEDIA;
            // Texts are read once from the static Main.SatelliteMessage when the singleton is
            // built, so that source must be ready before Instance is first read.
            GetSatteliteMessage();
        }

        /// <summary>
        /// サテライトメッセージの取得
        /// </summary>
        private void GetSatteliteMessage()
        {
            MSG_NO_SUPPORT_REWRITING_LIFE = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0006");
            CONFIRM_MSG_UPDATE_FIRMWARE_US10 = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0007");
            MSG_NEED_TO_UPDATE_HANUMANN = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0008");
            MSG_NEED_TO_UPDATE_SXS_DRIVER = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0009");
            DIALOG_CONFIRM_MSG_NER_REGIST_SXS = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_001D");
            DIALOG_MSG_LOWER_LIFETIME_WARNING_NUM = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_001F");
            MSG_LIFETIME_IS_LIMIT = Main.SatelliteMessage.GetMessage("ErrorMsg_01_0000_0008");
            DIALOG_MSG_UPDATE_SXS_DRIVER = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0020");
            ERR_MSG_FAIL_TO_EDIT = Main.SatelliteMessage.GetMessage("ErrorMsg_01_0000_0005");
            APPLICATION_TITLE = Main.SatelliteMessage.GetMessage("NormalMsg_00_0000_0000");
            CONFIRM_MSG_UPDATE_FIRMWARE_US20 = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0033");
            CONFIRM_MSG_UPDATE_FIRMWARE_US30 = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0039");
            CONFIRM_MSG_UPDATE_FIRMWARE_UT100 = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_003E");
            DIALOG_MSG_LOWER_LIFETIME_WARNING_NUM_2 = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0048");
            MSG_LIFETIME_IS_LIMIT_2 = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0047");
        }

        /// <summary>
        ///  SxSメディア状態をチェックするメソッド
        /// </summary>
        /// <param name="drive"></param>
        /// <param name="e"></param>
        public override void Check(string drive, DriveCheckArgs e)
        {
            //イベントがハンドルされているならば追い出し処理
            if (e.IsHandled && MediaMainInstanse.driveList.Contains(drive))
            {
                // A drive already handled by an earlier link is dropped from the list even on
                // insertion, so this checker forgets it and does not open it.
                MediaMainInstanse.RemoveDriveFromList(drive);
                this.CheckNext(drive, e);
                return;
            }
            //追い出しならば
            if (!e.IsInserted && MediaMainInstanse.driveList.Contains(drive))
            {
                // Removal of a known drive: forgetting it means that if E: is pulled and
                // reinserted, the reinsertion is opened and checked again as a new drive.
                MediaMainInstanse.RemoveDriveFromList(drive);
                this.CheckNext(drive, e);
                return;
            }
            //挿入だがリストにあるときはなにもせず抜ける
            if (e.IsInserted && MediaMainInstanse.driveList.Contains(drive))
            {
                // Insertion of a drive that is already listed needs no new prompt; it is only
                // passed along the chain.
                this.CheckNext(drive, e);
                return;
            }

            // Only drives missing from driveList reach this block, and the data manager is
            // disposed before CheckNext runs.
            using (SxSDataManagement dataManager = new SxSDataManagement())
            //挿入してリストになければ各種処理
            {
                // A drive that does not open as SxS media is left unhandled for the remaining
                // checkers.
                if (dataManager.OpenSxSDrive(drive))
                {
                    // The update prompt is queued first and registration below still runs;
                    // CheckLifeTime2 later skips the lifetime warning while an update is pending.
                    if (dataManager.NeedUpdate)
                    {
                        CheckOldDevice(dataManager, MediaMainInstanse, drive);
                    }

                    if (dataManager.CanRegister)
                    {
                        //エラー処理をする前提のindexクリア
                        ushort index = 0;
                        // SetFileIndex fills index through the ref argument, and a false result
                        // skips both registration and update for this card.
                        if (dataManager.SetFileIndex(ref index))
                        {
                            // The index alone decides whether the card is unknown, which queues a
                            // registration prompt, or known, which rewrites its record, lists the
                            // drive and checks its lifetime.
                            if (SxSDataManagement.IsNewRegist(index))
                            {
                                RegistNewMedia(dataManager, MediaMainInstanse, drive);
                            }
                            else
                            {
                                UpdateMedia(dataManager, MediaMainInstanse, index, drive);
                            }
                        }
                    }

                    // Set whenever the drive opened as SxS media, even if no update or
                    // registration was needed, so later links can tell the card was taken.
                    e.IsHandled = true;
                }
            }

            // Reached on every path that does not return early, so the next checker in the chain
            // always gets the drive.
            this.CheckNext(drive, e);

        }

        #region 再アクセスチェック

        /// <summary>
        /// 再アクセス
        /// ロック中はここが呼ばれ、ロックが解除されたら一度だけこれが実行される
        /// </summary>
        public override void ReCheck()
        {

            // ドライブリストなしにまずは返す
            if (MediaMainInstanse == null || MediaMainInstanse.driveList == null)
                return;

            // ドライブ分のアクセスを実行
            List<string> driveNameList = MediaMainInstanse.driveList.GetDriveNameList();

            // Each drive gets its own data manager, disposed before the next drive is opened.
            foreach (string driveName in driveNameList)
            {
                // SxSメディア封じ込めのため。
                using (SxSDataManagement dataManager = new SxSDataManagement())
                {
                    // SxSメディアオープン
                    if (!dataManager.OpenSxSDrive(driveName))
                    {
                        // ドライブ閉じ込めには何もしない。
                        // 次回Wakeup時にUnmountされているか確認される
                        MediaMainInstanse.RemoveDriveFromList(driveName);
                        // Returning here ends the whole pass, so drives after this one in the list
                        // are not rechecked this time.
                        return;
                    }
                    //   Updateコマンドでリトライ実行
                    ushort index = 0;
                    if (!dataManager.SetFileIndex(ref index))
                    {
                        MediaMainInstanse.RemoveDriveFromList(driveName);
                        return;
                    }
                    // Same rewrite as UpdateMedia, but the drive is not added again and no
                    // lifetime check follows, because it is already listed.
                    MediaInfo info = dataManager.CreateUpdateMediaInfo(index);
                    
                    if (!dataManager.Update(index, info))
                    {
                        // A failed rewrite is fatal here: after the two message boxes the WPF
                        // application is shut down.
                        SxSDebugLog.WriteLine(this.ToString() + ": DriveCheck]  Fail to Update Media Information", null);
                        SxSErrorMessageBox.Show(APPLICATION_TITLE, ERR_MSG_FAIL_TO_EDIT, "0005");                        // ドライブアウトの時は再チェック処理と干渉しないメッセージ「警告02 06-51-005」を表示。
                        SxSErrorMessageBox.Show(APPLICATION_TITLE, string.Empty, "9999");                           // ビープ音停止のためのメッセージ送信
                        (Application.Current as App).Shutdown();
                        return;
                    }                                        
                }
            }

        }

        #endregion

        private void CheckLifeTime(SxSDataManagement dataManager, Main Main, string drive, MediaInfo mediaInfo)
        {
            if ( dataManager.Type == DeviceType.SxS1 || dataManager.Type == DeviceType.SxS2)
            {
                if (dataManager.NeedUpdate)
                    return;
            }

            NotifyDialog Dialog = null;
            SxSMediaEventArgs mediaEvent = new SxSMediaEventArgs();

            if (dataManager.IsOverLifeTimeLimit)
            {
                mediaEvent.message = new KeyValuePair<EventMessgaQueue.EVENT_MSG, string>(EventMessgaQueue.EVENT_MSG.LIFETIME_LIMIT, drive);
                Dialog = new NotifyDialog(string.Format(MSG_LIFETIME_IS_LIMIT, mediaInfo.Data.Name), false, true);
            }
            else if (dataManager.IsOverLifeTimeWarning)
            {

                mediaEvent.message = new KeyValuePair<EventMessgaQueue.EVENT_MSG, string>(EventMessgaQueue.EVENT_MSG.LIFETIME_WARNING, drive);

                Dialog = new NotifyDialog(string.Format(DIALOG_MSG_LOWER_LIFETIME_WARNING_NUM, mediaInfo.Data.Name, mediaInfo.Data.LifetimeStatus), true, false);
            }


            if (Dialog != null)
            {
                mediaEvent.ShowDialog = Dialog;
                EventMessgaQueue.StoreMessage(mediaEvent);
                msgQueueEvent.BeginInvoke(Main.AddMessageQueueCallBack, msgQueueEvent);
            }

        }

        /// <summary> 寿命確認 ちょっと違うロジック</summary>
        /// <param name="dataManager">SxSデータマネージャ</param>
        /// <param name="Main">メイン画面のインスタンス</param>
        /// <param name="drive">指定のドライブ</param>
        /// <param name="mediaInfo">メディアのデータ</param>
        private void CheckLifeTime2(SxSDataManagement dataManager, Main Main, string drive, MediaInfo mediaInfo)
        {
            // A card that still needs an update already has that prompt queued by CheckOldDevice,
            // and Type0 cards get no lifetime check at all.
            if (dataManager.NeedUpdate)
                return;

            if (dataManager.Type == DeviceType.Type0)
                return;

            NotifyDialog Dialog = null;
            SxSMediaEventArgs mediaEvent = new SxSMediaEventArgs();
            // GetMediaStatusValue combines the card's lifetime status, alternative rate and the
            // expire bit of its status register into one stage; only FinalStage and Warning lead
            // to a dialog, and any other stage queues nothing.
            SxSMediaStatusLib.SxSMediaStatus checkStatusResult;
            
            // メディア寿命の基準値取得
            checkStatusResult = SxSMediaStatusLib.GetMediaStatusValue(dataManager.SystemInformaion.LifetimeStatus, dataManager.SystemInformaion.AlternativeRate, dataManager.SxSRegister.StatusReg.ExpireBit);

            // SxSメディア寿命比較
            if (checkStatusResult == SxSMediaStatusLib.SxSMediaStatus.FinalStage)
            {

                // The final stage formats only the card name into the limit text and files the
                // event as LIFETIME_LIMIT for this drive.
                mediaEvent.message = new KeyValuePair<EventMessgaQueue.EVENT_MSG, string>(EventMessgaQueue.EVENT_MSG.LIFETIME_LIMIT, drive);
                Dialog = new NotifyDialog(string.Format(MSG_LIFETIME_IS_LIMIT_2, mediaInfo.Data.Name), false, true);

            }
            else if (checkStatusResult == SxSMediaStatusLib.SxSMediaStatus.Warning)
            {
                // The warning passes both the card name and its LifetimeStatus value to
                // string.Format and files the event as LIFETIME_WARNING.
                mediaEvent.message = new KeyValuePair<EventMessgaQueue.EVENT_MSG, string>(EventMessgaQueue.EVENT_MSG.LIFETIME_WARNING, drive);
                Dialog = new NotifyDialog(string.Format(DIALOG_MSG_LOWER_LIFETIME_WARNING_NUM_2, mediaInfo.Data.Name, mediaInfo.Data.LifetimeStatus), true, false);

            }

            if (Dialog != null)
            {
                mediaEvent.ShowDialog = Dialog;
                EventMessgaQueue.StoreMessage(mediaEvent);
                // The delegate takes no arguments, so the queue entry stored just above is what
                // carries the event; the delegate itself is handed over as the callback state.
                msgQueueEvent.BeginInvoke(Main.AddMessageQueueCallBack, msgQueueEvent);
            }

        }

        /// <summary>
        /// メディア情報の更新
        /// </summary>
        /// <param name="dataManager">ドライブインフォメーション</param>
        /// <param name="Main">メイン画面のインスタンス</param>
        private void UpdateMedia(SxSDataManagement dataManager, Main Main, ushort index, string drive)
        {

            // index comes from Check's SetFileIndex, and the rewritten info supplies the name and
            // extended serial number stored with the drive in Main's list.
            MediaInfo mediaInfo = dataManager.CreateUpdateMediaInfo( index );
            if (dataManager.Update(index, mediaInfo))
            {
                // Listing the drive here is what makes a later insertion event for it pass
                // straight through Check.
                Main.AddDriveToList(drive, new KeyValuePair<string, string>(mediaInfo.Data.Name, mediaInfo.Info.SerialNumberEx));
            }
            else
            {
                // On failure the drive is not listed and the application shuts down, and the
                // return skips the lifetime check below.
                SxSDebugLog.WriteLine(this.ToString() + ": DriveCheck]  Fail to Update Media Information", null);
                SxSErrorMessageBox.Show(APPLICATION_TITLE, ERR_MSG_FAIL_TO_EDIT, "0005");
                SxSErrorMessageBox.Show(APPLICATION_TITLE, string.Empty, "9999");       // ビープ音停止のためのメッセージ送信
                (Application.Current as App).Shutdown();
                return;
            }

            CheckLifeTime2(dataManager, Main, drive, mediaInfo);
        }

        /// <summary>
        /// 新規メディア
        /// </summary>
        /// <param name="dataManager"></param>
        /// <param name="Main"></param>
        private void RegistNewMedia(SxSDataManagement dataManager, Main Main, string drive)
        {
            // A null result queues nothing, so the card stays unregistered and unlisted, and its
            // next insertion goes through the full check again.
            MediaInfo mediaInfo = dataManager.CreateNewRegistMediaInfo();
            if (mediaInfo == null)
            {
                return;
            }

            SxSMediaEventArgs mediaEvent = new SxSMediaEventArgs();
            mediaEvent.message = new KeyValuePair<EventMessgaQueue.EVENT_MSG, string>(EventMessgaQueue.EVENT_MSG.REGISTNEW_MEDIA, drive);

            mediaEvent.mediaInfomation = mediaInfo;
            // The registration dialog receives the event by reference and is wrapped in the
            // confirmation dialog that the queue shows.
            RegisterMediaDialog registDialog = new RegisterMediaDialog(ref mediaEvent);
            NotifyDialog ConfirmDialog = new NotifyDialog(DIALOG_CONFIRM_MSG_NER_REGIST_SXS, registDialog);
            // NewRegistCheck is attached so the queued prompt can later be tested against the card
            // as it is at that time.
            mediaEvent.ReCheckEventHandler += new EventCheckDelegate(NewRegistCheck);
            mediaEvent.ShowDialog = ConfirmDialog;

            // メッセージ時ムキューに情報記憶（メイン）

            EventMessgaQueue.StoreMessage(mediaEvent);
            msgQueueEvent.BeginInvoke(Main.AddMessageQueueCallBack, msgQueueEvent);
        }

        /// <summary>
        /// Type0(最初期型，BIOS更新対象外）のドライブか調べる
        /// </summary>
        /// <param name="dataManager"></param>
        private void CheckOldDevice(SxSDataManagement dataManager, Main Main, string drive)
        {

            SxSMediaEventArgs mediaEvent = new SxSMediaEventArgs();
            NotifyDialog Dialog = null;

            // The type tests are separate ifs over distinct DeviceType values, so at most one sets
            // the message and dialog: Type0 gets the driver update text with BIOS_UPDATE_CONFIRM,
            // the others a firmware updater for their own target with HANUMANN_UPDATE_CONFIRM.
            if (dataManager.Type == DeviceType.Type0)
            {
                mediaEvent.message = new KeyValuePair<EventMessgaQueue.EVENT_MSG, string>(EventMessgaQueue.EVENT_MSG.BIOS_UPDATE_CONFIRM, drive);
                Dialog = new NotifyDialog(DIALOG_MSG_UPDATE_SXS_DRIVER);
            }
            // SxS1 and SxS2 share the SBAC_US10 updater and its confirmation text.
            if (dataManager.Type == DeviceType.SxS1 || dataManager.Type == DeviceType.SxS2 )
            {
                mediaEvent.message = new KeyValuePair<EventMessgaQueue.EVENT_MSG, string>(EventMessgaQueue.EVENT_MSG.HANUMANN_UPDATE_CONFIRM, drive);
                FWUpdate.FWUpdate downDialog = new FWUpdate.FWUpdate(FWUpdaterEngine.UpdateDevice.SBAC_US10);
                Dialog = new NotifyDialog(CONFIRM_MSG_UPDATE_FIRMWARE_US10, downDialog);
            }

            if( dataManager.Type == DeviceType.SxS3 )
            {
                mediaEvent.message = new KeyValuePair<EventMessgaQueue.EVENT_MSG, string>(EventMessgaQueue.EVENT_MSG.HANUMANN_UPDATE_CONFIRM, drive);
                FWUpdate.FWUpdate downDialog = new FWUpdate.FWUpdate(FWUpdaterEngine.UpdateDevice.SBAC_US20);
                Dialog = new NotifyDialog(CONFIRM_MSG_UPDATE_FIRMWARE_US20, downDialog);
            }

            if( dataManager.Type == DeviceType.SxS30 )
            {
                mediaEvent.message = new KeyValuePair<EventMessgaQueue.EVENT_MSG, string>(EventMessgaQueue.EVENT_MSG.HANUMANN_UPDATE_CONFIRM, drive);
                FWUpdate.FWUpdate downDialog = new FWUpdate.FWUpdate(FWUpdaterEngine.UpdateDevice.SBAC_US30);
                Dialog = new NotifyDialog(CONFIRM_MSG_UPDATE_FIRMWARE_US30, downDialog);
            }

            if (dataManager.Type == DeviceType.SxS3_1)
            {
                mediaEvent.message = new KeyValuePair<EventMessgaQueue.EVENT_MSG, string>(EventMessgaQueue.EVENT_MSG.HANUMANN_UPDATE_CONFIRM, drive);
                FWUpdate.FWUpdate downDialog = new FWUpdate.FWUpdate(FWUpdaterEngine.UpdateDevice.SBAC_UT100);
                Dialog = new NotifyDialog(CONFIRM_MSG_UPDATE_FIRMWARE_UT100, downDialog);
            }

            // UpdateDeviseCheck is attached as the recheck, answering later whether the card still
            // reports NeedUpdate.
            mediaEvent.ReCheckEventHandler += new EventCheckDelegate(UpdateDeviseCheck);
            mediaEvent.ShowDialog = Dialog;
            EventMessgaQueue.StoreMessage(mediaEvent);
            // Queued like the other prompts: stored first, then announced asynchronously.
            msgQueueEvent.BeginInvoke(Main.AddMessageQueueCallBack, msgQueueEvent);

        }

        /// <summary>
        /// 新規登録のメディアであるか確認
        /// </summary>
        /// <param name="drive"></param>
        /// <returns></returns>
        private bool NewRegistCheck(string drive)
        {

            // Reads the card's current state with its own data manager rather than anything kept
            // from the insertion.
            using (SxSDataManagement dataManager = new SxSDataManagement())
            {
                //メディアのチェック
                if (!dataManager.OpenSxSDrive(drive))
                {
                    return false;
                }
                ushort index = 0;
                if (!dataManager.SetFileIndex(ref index))
                {
                    return false;
                }

                // True only when the drive opens, its index can be read and that index still marks
                // a new registration; any failure counts as no longer needing registration.
                return SxSDataManagement.IsNewRegist(index);
            }
        }

        /// <summary>
        /// Type0(最初期型，BIOS更新対象外）のドライブか調べる。（再度）
        /// </summary>
        /// <param name="drive"></param>
        /// <returns></returns>
        private bool UpdateDeviseCheck(string drive)
        {

            // False when the drive no longer opens as SxS media, otherwise the card's current
            // NeedUpdate flag.
            using (SxSDataManagement dataManager = new SxSDataManagement())
            {
                //メディアのチェック
                if (!dataManager.OpenSxSDrive(drive))
                {
                    return false;
                }

                return dataManager.NeedUpdate;

            }
        }
    }
}
