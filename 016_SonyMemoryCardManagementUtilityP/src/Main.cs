/*
 * Builds the media tab from layout settings. Each function control is loaded from an assembly
 * named in the settings, and the controls are placed in a one-pane or two-pane layout depending on
 * their numeric IDs. A background checker and queued media events feed drives into one shared
 * DriveList. Each change regroups those drives by serial number into one list-box entry per
 * registered medium, and the selected entry's drives are pushed to every loaded function through
 * UpdateControl. Static events let other code request a drive recheck, removal of a medium's
 * drives, or registry and data source refreshes. The constructor must run before Initialize, which
 * builds the tabs and wires the list box; a separate progress class rebuilds the database behind a
 * progress window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Threading;
using System.Reflection;

using Sony.MemoryCardManagementUtility.Common;
using Sony.MemoryCardManagementUtility.Lib;
using Sony.MemoryCardManagementUtility.ProUI;
using Sony.MemoryCardManagementUtility.PSZ.DataManagement;
using Sony.MemoryCardManagementUtility.PSZ.SatelliteResource;
using Sony.MemoryCardManagementUtility.PSZ.Main.Properties;
using Sony.MemoryCardManagementUtility.Lib.Progress;

namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
    /// <summary>
    /// Main
    /// </summary>
    public partial class Main : IMainFrame
    {
        /// <summary>
        /// Mediaタブの可視性
        /// </summary>
        private bool _isVisible;
        /// <summary>
        /// IFunctionsのリスト
        /// </summary>
        private List<IFunctions> PSZFunctionsList;
        /// <summary>
        /// 機能番号表エリア境界値
        /// </summary>
        private const int ID_AREA_BORDER_NUM = 10000;
        /// <summary>
        /// 左エリア列インデックス
        /// </summary>
        private const int COLUMN_INDEX_LEFT = 0;
        /// <summary>
        /// 右エリア列インデックス
        /// </summary>
        private const int COLUMN_INDEX_RIGHT = 2;

        /// <summary>
        /// タブ一覧
        /// </summary>
        private List<TabItemHeight30NoBackgroundVariableWith> tabItemList;
        /// <summary>
        /// Media変更用リストボックス
        /// </summary>
        private MediaChangeListBox mediaChangeLbox;
        /// <summary>
        /// Media機能メニュー作成クラス
        /// </summary>
        private MediaMainMenuItemFactory mItemFactory;
        /// <summary>
        /// MMCチェッカー
        /// </summary>
        private MmcCheckCrl Checker;

        /// <summary>
        /// SatelliteMessage
        /// </summary>
        public static SatelliteLibrary SatelliteMessage = new SatelliteLibrary(PSZSatelliteResource.ResourceManager);

        /// <summary>
        /// MediaInfomation更新イベント
        /// </summary>
        public static event ChangeRegistryValueEventHandler ChangeRegistryValueEvent = null;

        /// <summary>
        /// MediaInfomation編集イベント
        /// </summary>
        public static event EditMediaInformationEventHandler EditMediaInformationEvent = null;

        /// <summary>
        /// DriveList再チェックイベント
        /// </summary>
        public enum ReCheckDriveListEventID { DriveListUpdate, NotUsed }

        /// <summary>
        /// DriveList更新情報
        /// </summary>
        public struct DriveListUpdateInfo {
            /// <summary>
            /// OrgDrive is the drive name to be replaced, both in the DriveList and in the selected
            /// list-box entry, and NewDrive takes its place.
            /// </summary>
            public string OrgDrive;
            public string NewDrive;
            /// <summary>
            /// LR tells PreCheckDriveList whether to rewrite the left or the right drive string of
            /// the selected entry.
            /// </summary>
            public DeviceInfoSerial.T_BOX_LEFT_RIGHT LR;

            public DriveListUpdateInfo(string orgDrive, string newDrive, DeviceInfoSerial.T_BOX_LEFT_RIGHT lr)
            {
                OrgDrive = orgDrive;
                NewDrive = newDrive;
                LR = lr;
            }
        }

        /// <summary>
        /// ディスク一覧の項目
        /// </summary>
        private class diskl
        {
            /// <summary>
            /// REDISP_mediaChangeLbox puts a drive into an existing entry when serial_1 matches
            /// serno_1, or when serial_2 matches serno_2 and is not empty.
            /// </summary>
            public string serno_1;
            public string serno_2;
            /// <summary>
            /// driveL and driveR hold comma-joined drive names for each side; for example, two left
            /// drives E: and F: of the same medium give driveL "E:,F:".
            /// </summary>
            public string driveL;
            public string driveR;
            /// <summary>
            /// regName is the DriveList media name of the first drive grouped into this entry, and
            /// it is compared with the previously selected item's Name to restore the selection.
            /// </summary>
            public string regName;
            /// <summary>
            /// item stays null unless the medium was found and read from the database and an entry
            /// was added to the list box for it.
            /// </summary>
            public MediaChangeListItem item;
        }

        /// <summary>
        /// DatabaseInitialise
        /// </summary>
        public void DataBaseInitialise()
        {
             // DataManagementLib.Initialise may change isInit through ref; because it starts as
             // true, it stays true if the call leaves it untouched.
             bool isInit = true;

             // DBセットアップ
             if (DataManagementLib.Initialise(ref isInit) == false)
             {
                // A failed database setup throws out of the constructor, so no Main instance is
                // created.
                throw (new Exception());
             }

             // データベース更新
             if (isInit == true)
             {
                // loadEvent gets the database update only when setup reports isInit; otherwise it
                // keeps the null that the constructor assigned before calling this method.
                loadEvent = WindowsLoadEvent;
             }
        }

        /// <summary>
        /// 初期化が完了したか
        /// </summary>
        public bool IsInitialized { get; set; }

        /// <summary>
        /// MediaタブのMenu項目（KeyがMainMenu領域でのID、Valueが項目）
        /// </summary>
        public List<KeyValuePair<int, MenuItem>> mediaMainMenuList { get; set; }

        /// <summary>
        /// MediaタブのName
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// MediaタブのFunctionTitle
        /// </summary>
        public string FunctionTitle { get; set; }

        /// <summary>
        /// Mediaタブの可視性
        /// </summary>
        public bool IsVisible
        {
            get{ return _isVisible; }
            set
            {
                // The setting is written only when the value actually changes, so assigning the
                // value it already has does not touch the stored state.
                if (_isVisible != value)
                {
                    PSZSettingManager.SetMediaVisibleState(value);
                }

                _isVisible = value;
            }
        }

        /// <summary>
        /// ディスク一覧リスト
        /// </summary>
        public DriveList driveList { get; set; }
        /// <summary>
        /// Main内部で管理しているIFunctionFunctionData格納用List
        /// </summary>
        public List<FunctionData> functionDataList { get; set; }
        /// <summary>
        /// 装置の用途
        /// </summary>
        public AppFunctionEquipmentState EquipmentState { get; set; }
        /// <summary>
        /// ディスク情報削除イベント
        /// </summary>
        private static event DeleteMediaInfomationEventHandler DeleteMediaInfomationEvent = null;
        /// <summary>
        /// ディスク情報削除イベントハンドラ
        /// </summary>
        /// <param name="mediaName">メディア名</param>
        /// <param name="serialNumber">シリアル番号</param>
        private delegate void DeleteMediaInfomationEventHandler(string mediaName, String serialNumber);

        /// <summary>
        /// SelectedItem
        /// </summary>
        public string SelectedItem
        {
            get
            {
                // Returns the string form of the selected list-box entry, or null when nothing is
                // selected.
                if (mediaChangeLbox.GetSelectedItem() != null)
                {
                    return mediaChangeLbox.GetSelectedItem().ToString();
                }
                return null;
            }
        }

        /// <summary>
        /// Windows起動時のイベント
        /// </summary>
        public LoadEventFunction loadEvent { get; set; }

        // Main内部でディスク情報を最新に要求する場合
        public static event UpdateDataSourceEventHandler UpdateDataSourceEvent = null;

        /// <summary>
        /// メッセージキュー追加イベント
        /// </summary>
        public event AddMessageQueueEventHandler msgQueueEvent;

        /// <summary>
        /// ディスク一覧再チェック（更新版）
        /// ※DriveListUpdate以外は未サポート
        /// </summary>
        private static event ReCheckDriveListEventHandler ReCheckDriveListEvent = null;
        /// <summary>
        /// ディスク一覧再チェック
        /// </summary>
        private delegate void ReCheckDriveListEventHandler(ReCheckDriveListEventID id, Object data);

        // ---------------------------------------------------------------------------------------
        // Progresspar用
        // ---------------------------------------------------------------------------------------
        /// <summary>
        /// シングルロック
        /// </summary>
        public static Mutex singleLock = null;

        /// <summary>
        /// SatelliteMessageを取得します。
        /// </summary>
        private void GetSatteliteMessage()
        {
            // Both messages are loaded here because CreateTabPage needs them for its error box
            // when a function control cannot be loaded.
            MSG_FAIL_TO_READ_DLL = SatelliteMessage.GetMessage("ErrorMsg_01_0000_000A");
            APPLICATION_TITLE = SatelliteMessage.GetMessage("NormalMsg_00_0000_0000");
        }

        /// <summary>
        /// DLL読み込み失敗メッセージ
        /// </summary>
        private string MSG_FAIL_TO_READ_DLL;
        /// <summary>
        /// アプリケーションタイトル
        /// </summary>
        private string APPLICATION_TITLE;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Main()
        {
            // windowsLoadEventの初期化
            loadEvent = null;

            // DBセットアップ
            DataBaseInitialise();

            // 初期化
            IsInitialized = false;

            // ID_FAIL_TO_READ_DLLメッセージを設定
            GetSatteliteMessage();

            // ファンクションデータリスト
            functionDataList = new List<FunctionData>();

            // ダウンロードしたプラグインのリスト
            PSZFunctionsList = new List<IFunctions>();

            // メインメニュー用ファンクションデータ(開始関数とメニュー項目)
            mediaMainMenuList = new List<KeyValuePair<int, MenuItem>>();

            // ドライブリストの取得
            driveList = new DriveList();

            // MMC挿入状態のチェック
            Checker = new MmcCheckCrl(driveList);
            // The checker works on the same DriveList instance that the functions later receive,
            // and it is disposed when the main window raises DisposeEvent.
            MainWindow.DisposeEvent += Checker.Dispose; // メインウィンドウ終了イベントでDispose
            Checker.Start();

            // Media切り替え用ラベルボックスの生成
            mediaChangeLbox = new MediaChangeListBox();

            // メッセージキューのクラスメソッドを設定
            msgQueueEvent += EventMessgaQueue.HandleMediaEventMessage;

            // msgQueueEventの登録
            DriveChecker.Initialize(this);

            // DriveListチェックをイベントに指定
            ReCheckDriveListEvent += CheckDriveList;

            // 装置の用途状態
            EquipmentState = new AppFunctionEquipmentState();
            // The equipment state marks the application as resident with a notification icon and
            // passes the drive checker instance to it.
            EquipmentState.IsResident = true;
            EquipmentState.ShowNotifyIcon = true;
            // ドライブチェック状確認
            EquipmentState.DriveCheckInstance = (AbstractDriveCheck)DriveChecker.Instance;

            // Function Title
            FunctionTitle = SatelliteMessage.GetMessage("NormalMsg_00_0000_000D");

            // MediaタブのVisibillity
            bool? isMediaVisible = PSZSettingManager.GetMediaVisibleState();
            // A missing stored setting (null) makes the tab visible by default.
            IsVisible = (isMediaVisible != null) ? (bool)isMediaVisible : true;

            // singleLock is static, so each constructor call replaces it; AddMessageQueueCallBack
            // releases it at the end of every callback.
            singleLock = new Mutex();
        }

        /// <summary>
        /// 表示と内部のドライブ一覧をクリアします。
        /// </summary>
        public void Clear()
        {
            // Functions are first updated with empty drive strings while the drive list still
            // exists; only then are the stored drives and list entries removed and the list box
            // disabled.
            UpdateAllFunctions(string.Empty, string.Empty);
            driveList.Clear();
            mediaChangeLbox.Clear();
            mediaChangeLbox.ListBoxEnabled = false;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="MediaName">Media名</param>
        public void Initialize(string MediaName)
        {
            // タブはレイアウトファイルから取得する。
            // 「Media」タブのタブ名を設定
            Name = MediaName;

            // The tab list is rebuilt on each call, and GetTabItemList returns it only after
            // IsInitialized is set at the end.
            tabItemList = new List<TabItemHeight30NoBackgroundVariableWith>();

            // プラグイン表示用タブ、ファンクションを作成
            // 追加するタブ名のリスト取得
            string[] tabs = PSZSettingManager.GetMediaTabList();
            // keys maps each tab name from the layout to the message key that supplies its header
            // text.
            Dictionary<string, string> keys = GetTabTitleMessgeKeys(tabs);

            mItemFactory = new MediaMainMenuItemFactory();

            //変更機能ファイル出力メニュー項目を先に膨らませる
            mediaMainMenuList.Add(new KeyValuePair<int, MenuItem>(0, (MenuItem)mItemFactory.CreateExportCSVMenuItem()));


            // Each layout tab becomes one page; CreateTabPage fills PSZFunctionsList and
            // mediaMainMenuList, and the steps after this loop depend on those lists.
            foreach (string s in tabs)
            {
                // メディアタブ内にタブページを作成
                TabItemHeight30NoBackgroundVariableWith page = new TabItemHeight30NoBackgroundVariableWith()
                {
                    Header = SatelliteMessage.GetMessage(keys[s]),
                    Name = s,
                };
                // CreateTabPage stores Name in the page's Tag, so Name must already be set when it
                // runs.
                CreateTabPage(page);
                tabItemList.Add(page);
            }

            // ファンクションデータの作成
            GetAllFunctionsFunctionInfo();

            // ファンクションのドライブ一覧リストのリファレンスを設定
            SetAllFunctionsReferenceToDriveList();

            // Media切り替え用リストの初期化
            mediaChangeLbox.SelectedIndexChange += ChangeDriveListBox;

            // ディスク情報削除を通知するイベントを設定
            DeleteMediaInfomationEvent += RemoveDriveFromList;

            // 初期化完了
            IsInitialized = true;
        }

        /// <summary>
        /// TabItemのリストを取得します。
        /// </summary>
        /// <returns>TabItemのリスト</returns>
        public List<TabItemHeight30NoBackgroundVariableWith> GetTabItemList()
        {
            // Returns null until Initialize has completed, so callers can tell that the tabs are
            // not built yet.
            if (IsInitialized)
            {
                return tabItemList;
            }
            return null;
        }

        /// <summary>
        /// ChangeRegistryValueEventを呼ぶ
        /// </summary>
        public static void RaiseChangedRegistryValueEvent()
        {
            // Raising with no subscribers does nothing; each of the static Raise methods below has
            // the same guard.
            if (ChangeRegistryValueEvent != null)
            {
                ChangeRegistryValueEvent();
            }
        }

        //Main内部ではイベント発行を担保するメソッド
        public static void RaiseEditMediaInformationEvent(string currentMediaName, string updateMediaName)
        {
            if (EditMediaInformationEvent != null)
            {
                EditMediaInformationEvent(currentMediaName, updateMediaName);
            }
        }

        /// <summary>
        /// DeleteMediaInfomationのイベントを呼ぶ
        /// </summary>
        /// <param name="MediaName">メディア名</param>
        /// <param name="SerialNumber">シリアル番号</param>
        public static void RaiseDeleteMediaInformation(string MediaName, string SerialNumber)
        {
            // Initialize subscribes the private RemoveDriveFromList overload, which removes every
            // drive that DriveList records under the given serial number and then rebuilds the
            // list box.
            if (DeleteMediaInfomationEvent != null)
            {
                DeleteMediaInfomationEvent(MediaName, SerialNumber);
            }
        }

        /// <summary>
        /// UpdateDataSourceEventを呼ぶ
        /// </summary>
        public static void RaiseUpdateDaraSourceEvent()
        {
            if (UpdateDataSourceEvent != null)
            {
                UpdateDataSourceEvent();
            }
        }
        /// <summary>
        /// ディスク再チェック
        /// </summary>
        public static void ReCheckAllDriveList(ReCheckDriveListEventID id, Object data)
        {
            // The constructor attaches CheckDriveList, so this call synchronously replaces a drive
            // (for DriveListUpdate), rechecks all media and updates the functions for the selected
            // entry.
            if (ReCheckDriveListEvent != null)
            {
                ReCheckDriveListEvent(id, data);
            }
        }

        /// <summary>
        /// ドライブリストを再表示します。
        /// </summary>
        public void REDISP_mediaChangeLbox()
        {
            // The comma-separated names built here serve only the debug log line below.
            string driveList_str = string.Empty;

            foreach (string d in this.driveList.GetList())
            {
                if (driveList_str == string.Empty)
                {
                    driveList_str = d;
                }
                else
                {
                    driveList_str += ", " + d;
                }
            }
            SxSDebugLog.WriteLine(": REDISP_mediaChangeLbox]ディスク一覧リスト作成　ドライブ(" + driveList_str + ")件");

            try
            {
                // media_list gathers one diskl per medium; for example, left drive E: and right
                // drive F: with the same serial_1 end up in one diskl with driveL "E:" and driveR
                // "F:".
                List<diskl> media_list = new List<diskl>();

                // ドライブをMediaごとにまとめてMediaリストへ
                foreach (string d in this.driveList.GetList())
                {
                    string regName = this.driveList.GetMediaName(d);
                    // Drives without serial information in DriveList are skipped and never appear
                    // in the list box.
                    DeviceInfoSerial? drive_list_dn = this.driveList.GetDriveList(d);
                    if (drive_list_dn != null)
                    {
                        String driveL = string.Empty;
                        String driveR = string.Empty;
                        // A drive joins an existing entry when serial_1 is equal, or when serial_2
                        // is equal and not empty, so drives that share only an empty serial_2 are
                        // not merged.
                        var media_kind = from rec in media_list where ((rec.serno_1 == drive_list_dn.Value.serial_1) || (rec.serno_2 == drive_list_dn.Value.serial_2 && drive_list_dn.Value.serial_2 != string.Empty)) select rec;
                        // With no match, a new entry is created that holds the drive on its side;
                        // any status other than Left is stored on the right.
                        if (media_kind.Count() == 0)
                        {
                            if (this.driveList.GetLRstatus(d) == DeviceInfoSerial.T_BOX_LEFT_RIGHT.Left)
                            {
                                driveL = d;
                            }
                            else
                            {
                                driveR = d;
                            }
                            media_list.Add(new diskl() { serno_1 = drive_list_dn.Value.serial_1, serno_2 = drive_list_dn.Value.serial_2, regName = regName, driveL = driveL, driveR = driveR });
                        }
                        else
                        {
                            // A matching drive is appended with a comma separator; media_kind is a
                            // deferred query, so each First() call re-runs it and returns the
                            // first matching entry in list order.
                            if (this.driveList.GetLRstatus(d) == DeviceInfoSerial.T_BOX_LEFT_RIGHT.Left)
                            {
                                if (media_kind.First().driveL.Length == 0)
                                    media_kind.First().driveL += d;
                                else
                                    media_kind.First().driveL += "," + d;
                            }
                            else
                            {
                                if (media_kind.First().driveR.Length == 0)
                                    media_kind.First().driveR += d;
                                else
                                    media_kind.First().driveR += "," + d;
                            }
                        }
                    }
                }

                // The selection is saved before Clear so that it can be restored by name once the
                // entries are rebuilt.
                var selectedItem = mediaChangeLbox.GetSelectedItem();

                // リストをクリア
                mediaChangeLbox.Clear();

                // 再作成
                mediaChangeLbox.SetSelectedIndex(0);

                // Each grouped medium is looked up in the database by its serial pair; if SearchEx
                // or Read fails, the medium gets no list entry and its item stays null.
                foreach (var x in media_list)
                {
                    DataManagementLib.SerialNumberStructEx serial;
                    serial.Serial_1 = x.serno_1;
                    serial.Serial_2 = x.serno_2;
                    // SearchEx fills mediaNum through ref, and Read then uses it as the record
                    // number.
                    UInt16 mediaNum = 0xffff;
                    if (DataManagementLib.SearchEx(serial, ref mediaNum, true))
                    {
                        DiskInformation diskInfo = new DiskInformation();
                        if (DataManagementLib.Read(mediaNum, ref diskInfo))
                        {
                            string driveL = x.driveL;
                            string driveR = x.driveR;
                            // When both sides hold drives, the strings are swapped if the first
                            // character of the left one sorts after that of the right one (after
                            // every \\.\ sequence is removed); for example, driveL "G:" and driveR
                            // "E:" are shown as left "E:" and right "G:".
                            if (x.driveL != string.Empty && x.driveR != string.Empty)
                            {
                                if (x.driveL.Replace(@"\\.\", "")[0] > x.driveR.Replace(@"\\.\", "")[0])
                                {
                                    driveR = x.driveL;
                                    driveL = x.driveR;
                                }
                            }
                            // The entry is named with the database name, not regName, and it is
                            // stored back into x so that the selection can be restored below.
                            mediaChangeLbox.Add(x.item = new MediaChangeListItem(driveL, driveR, diskInfo.Data.Name));
                        }
                    }
                }

                if (selectedItem != null)
                {
                    // Only entries found by SearchEx and Read were added, so the list box position
                    // is looked up from the added item.
                    for (int i = 0; i < media_list.Count; i++)
                    {
                        // The first medium that has an added entry and whose regName equals the
                        // old selection's Name is reselected by looking up the index of its Drive;
                        // if none matches, no further selection call is made.
                        if (media_list[i].item != null && media_list[i].regName == selectedItem.Name)
                        {
                            mediaChangeLbox.SetSelectedIndex(mediaChangeLbox.GetIndex(media_list[i].item.Drive));
                            break;
                        }
                    }
                }

                // With no entry added, the list box is disabled; AddDriveToList enables it again
                // after its own call to this method.
                if (mediaChangeLbox.Count() < 1)
                {
                    mediaChangeLbox.ListBoxEnabled = false;
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown, so callers such as AddDriveToList and
                // RemoveDriveFromList continue after a failed rebuild.
                SxSDebugLog.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// ドライブリストにドライブを追加
        /// </summary>
        /// <param name="drive"></param>
        /// <param name="mediaId"></param>
        public void AddDriveToList(string drive, DeviceInfoSerial mediaId)
        {
            string v = String.Format(": AddDriveToList]ドライブ({0})", drive);
            SxSDebugLog.WriteLine(ToString() + v);

            // The drive is stored with its serial information first, because the rebuild groups
            // drives by reading them back from driveList.
            this.driveList.Add(drive, mediaId);
            REDISP_mediaChangeLbox();  
            // This enable runs after the rebuild, so it overrides the disable that the rebuild
            // applies when it added no entry.
            mediaChangeLbox.ListBoxEnabled = true;
        }

        /// <summary>
        /// ドライブリストからドライブを削除
        /// </summary>
        /// <param name="drive"></param>
        public void RemoveDriveFromList(string drive)
        {
            // drive may hold several comma-joined names, as stored in driveL and driveR; "E:,F:"
            // removes E: and F: and then rebuilds once.
            foreach (string d in drive.Split(','))
            {
                this.driveList.Remove(d);
            }
          
            REDISP_mediaChangeLbox();
        }

        /// <summary>
        /// ドライブリストのドライブを置き換え
        /// </summary>
        /// <param name="orgDrive">元のドライブ</param>
        /// <param name="newDrive">新しいドライブ</param>
        /// <param name="update">リスト更新有無</param>
        public void ReplaceDriveFromList(string orgDrive, string newDrive, bool update = false)
        {
            // The serial information of orgDrive is moved to newDrive; an orgDrive that is not in
            // the list changes nothing.
            DeviceInfoSerial? drive_list_dn = this.driveList.GetDriveList(orgDrive);

            if (drive_list_dn != null)
            {
                this.driveList.Remove(orgDrive);

                this.driveList.Add(newDrive, drive_list_dn.Value);

                // The list box is rebuilt only on request; PreCheckDriveList uses the default of
                // false and patches the selected entry itself.
                if (update)
                {
                    REDISP_mediaChangeLbox();
                }
            }
        }

        /// <summary>
        /// キューイベント終了時のコールバック処理
        /// </summary>
        /// <param name="result">非同期実行状態</param>
        public void AddMessageQueueCallBack(IAsyncResult result)
        {
            // AddMessageQueueEventの戻り値を取得
            PSZMediaEventArgs args = (PSZMediaEventArgs)(((AddMessageQueueEventHandler)result.AsyncState).EndInvoke(result));
            
            // AsyncState must be the AddMessageQueueEventHandler that began the call, because
            // EndInvoke is called on it to collect the dequeued arguments; a null result goes
            // straight to the mutex release.
            SxSDebugLog.WriteLine("AddMessageQueueCallBack start");
            // 取得したデータが無ければ終了
            if (args != null)
            {
                // message.Value is the drive name that is opened and later added to the list.
                SxSDebugLog.WriteLine(String.Format(": AddMessageQueueCallBack]デキュー処理　EndInvoke()　({0},{1})",args.message.Key,args.message.Value));
                // メディアドライブあり
                using (PSZDataManagement psz = new PSZDataManagement())
                {
                    // The drive is opened inside a using block, so the PSZDataManagement object is
                    // disposed after the serial comparison.
                    if (psz.OpenSxSDrive(args.message.Value))
                    {
                        if (args.message.Value != null && args.mediaInfomation != null)
                        {
                            // The drive is added when the stored serial_1 equals the one read from
                            // the opened drive, or failing that when serial_2 matches; both
                            // branches build the same DeviceInfoSerial from the stored name and
                            // serials plus the drive's side and series.
                            if (args.mediaInfomation.Info.SerialNumberEx_1 == psz.SystemInformation.SerialNumberEx_1) // @note シリアル比較
                            {
                                AddDriveToList(args.message.Value, new DeviceInfoSerial(args.mediaInfomation.Data.Name, args.mediaInfomation.Info.SerialNumberEx_1, args.mediaInfomation.Info.SerialNumberEx_2, psz.Left_Right, psz.Series));
                            }
                            else if (args.mediaInfomation.Info.SerialNumberEx_2 == psz.SystemInformation.SerialNumberEx_2)
                            {   // @note シリアル比較
                                AddDriveToList(args.message.Value, new DeviceInfoSerial(args.mediaInfomation.Data.Name, args.mediaInfomation.Info.SerialNumberEx_1, args.mediaInfomation.Info.SerialNumberEx_2, psz.Left_Right, psz.Series));

                            }
                        }
                    }
                }
            }
                // The static mutex is released at the end of every callback, including when args
                // is null, the drive cannot be opened or no serial matches.
                singleLock.ReleaseMutex(); 
        }

        /// <summary>
        /// タブページを作成
        /// </summary>
        /// <param name="page">対象TabItem</param>
        private void CreateTabPage(TabItemHeight30NoBackgroundVariableWith page)
        {
            // The tab's Name (the media tab name given to Initialize) is kept in the page's Tag.
            page.Tag = Name;
            // FunctionGroup(ドライブ一覧と機能一覧を纏めて管理する領域。RowColumn管理)のリストを取得
            List<string> functionInfoList = GetFunctionInfo(page.Name);

            // 機能番号表のIDをキーにしてReg参照した結果のControl格納用
            SortedDictionary<int, UserControl> instanceDictonary = new SortedDictionary<int, UserControl>();

            // One function ID above ID_AREA_BORDER_NUM switches the whole page to the two-pane
            // layout.
            bool isMultiPain = false;

            foreach (var functionInfo in functionInfoList)
            {
                // Null entries from the settings are skipped without an error box.
                if (functionInfo != null)
                {
                    // Each entry is split by the configured separator, and the positions of the
                    // ID, the assembly name and the class name come from Settings indexes.
                    string[] functionInfoList_2 = functionInfo.Split(Settings.Default.SeperateChar);
                    UserControl instance;
                    int index;
                    try
                    {
                        // 機能番号表のIDが閾値を超えているか
                        index = Int32.Parse(functionInfoList_2[Settings.Default.IndexFunctionName]);

                        // An ID of exactly 10000 does not switch the page to two panes here, yet
                        // SetMultiPain places it in the right panel because it is not below the
                        // border.
                        if (index > ID_AREA_BORDER_NUM)
                        {
                            isMultiPain = true;
                        }

                        // コントロールの生成
                        instance = (UserControl)GetControl(functionInfoList_2[Settings.Default.IndexFunctionDLLName], functionInfoList_2[Settings.Default.IndexFunctionClass]);

                        // The SortedDictionary orders controls by ID, so the panels receive them
                        // in ascending ID order; a duplicate ID throws here and is handled like a
                        // load failure.
                        instanceDictonary.Add(index, instance);
                    }
                    catch (Exception ex)
                    {
                        SxSDebugLog.WriteLine(ToString() + ".CreateTabPage]Fail to load Dll's registory info : " + functionInfo);
                        SxSDebugLog.WriteLine(ex.ToString());

                        // A bad ID, a failed assembly or type load, a failed cast or a duplicate
                        // ID shows an error box with code "9002" and skips only that entry.
                        SxSErrorMessageBox.Show(null, APPLICATION_TITLE, MSG_FAIL_TO_READ_DLL, "9002");
                        continue;
                    }

                    // Controls that do not implement IFunctions, or whose functionData is null,
                    // are taken out of the dictionary and never shown.
                    IFunctions function = instance as IFunctions;
                    if (function != null && function.functionData != null)
                    {
                        PSZFunctionsList.Add(function);

                        // Only a menu pair with a non-null MenuItem is added to the main menu
                        // list.
                        if (function.functionData.menu.Value != null)
                        {
                            mediaMainMenuList.Add(function.functionData.menu);
                        }
                    }
                    else
                    {
                        instanceDictonary.Remove(index);
                    }
                }
            }
            // The layout is chosen once per page, after every entry has been read.
            if (isMultiPain)
            {
                SetMultiPain(page, instanceDictonary);
            }
            else
            {
                SetSinglePain(page, instanceDictonary);
            }
            //Tabがフォーカスを取った時
            page.GotFocus += TabPage_GotFocus;
        }

        /// <summary>
        /// 共通エリアを持ったレイアウトの場合の設定
        /// </summary>
        /// <param name="item"></param>
        /// <param name="instanceDictonary"></param>
        private void SetMultiPain(TabItem item, SortedDictionary<int, UserControl> instanceDictonary)
        {
            // In the two-pane layout, the left panel holds the shared drive list box and the
            // controls with IDs below the border, and the right panel holds the rest.
            WithDriveListPanel functionGroupPanel = new WithDriveListPanel(mediaChangeLbox);
            WithStartPagePanel functionPanel      = new WithStartPagePanel();

            foreach (KeyValuePair<int, UserControl> info in instanceDictonary)
            {
                // 機能番号表のIDが閾値を超えているか
                if (info.Key < ID_AREA_BORDER_NUM)
                {
                    functionGroupPanel.Add(info.Value);
                }
                else
                {
                    functionPanel.Add(info.Value);
                }
            }
            MultiPainBasePanel multiParent = new MultiPainBasePanel();
            // The left panel goes into grid column COLUMN_INDEX_LEFT (0) and the right panel into
            // COLUMN_INDEX_RIGHT (2), both in row 0.
            Grid.SetColumn(functionGroupPanel, COLUMN_INDEX_LEFT);
            Grid.SetRow   (functionGroupPanel, 0);

            Grid.SetColumn(functionPanel     , COLUMN_INDEX_RIGHT);
            Grid.SetRow   (functionPanel     , 0);

            multiParent.Add(functionGroupPanel);
            multiParent.Add(functionPanel);
            item.Content = multiParent;

            try // 可能であれば前回選択していた機能を選択する
            {
                // The last selected function is shown again when its index is not greater than
                // ButtonCount; otherwise the panel's default view is shown.
                int functionIndex = PSZSettingManager.GetLastSelectedFunctionIndex();

                if (functionPanel.ButtonCount >= functionIndex)
                {
                    functionPanel.ShowFunctionView(functionIndex);
                }
                else
                {
                    functionPanel.ShowFunctionView();
                }
            }
            catch (Exception ex)
            {
                // A failure while restoring the last function is only logged, so the page is still
                // built.
                SxSDebugLog.WriteLine(ToString() + ".SetMultiPain ] Fail to show last selected function view.");
                SxSDebugLog.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// 非共通エリアで構成されたレイアウトを設定
        /// </summary>
        /// <param name="item"></param>
        /// <param name="instanceDictonary"></param>
        private void SetSinglePain(TabItem item, SortedDictionary<int, UserControl> instanceDictonary)
        {
            // The single-pane layout stacks every control in ascending ID order.
            SinglePainBasePanel myParent = new SinglePainBasePanel();
            foreach (KeyValuePair<int, UserControl> info in instanceDictonary)
            {
                myParent.Add(info.Value);
            }
            item.Content = myParent;
        }

        /// <summary>
        /// 全機能のドライブ一覧リストのリファレンスをセットします。
        /// </summary>
        private void SetAllFunctionsReferenceToDriveList()
        {
            if (PSZFunctionsList != null)
            {
                // Every loaded function receives the same DriveList instance, so later changes to
                // it are visible to all of them; PreCheckDriveList calls this again after a drive
                // is replaced.
                foreach (IFunctions function in PSZFunctionsList)
                {
                    function.driveList = driveList;
                }
            }
        }

        /// <summary>
        /// 全機能の機能情報を取得して格納
        /// </summary>
        private void GetAllFunctionsFunctionInfo()
        {
            if (PSZFunctionsList != null)
            {
                // Function data is collected in the order in which the controls were loaded across
                // all tabs.
                foreach (IFunctions function in PSZFunctionsList)
                {
                    functionDataList.Add(function.functionData);
                }
            }
        }

        /// <summary>
        /// タブに貼り付けた機能のコントロールを更新します。
        /// </summary>
        /// <param name="drive">ドライブ</param>
        /// <param name="drive_all">ドライブ</param>
        private void UpdateAllFunctions(string drive, string drive_all)
        {
            String drive_Left = String.Empty;
            // drive_Left ends up as the last non-empty name in the comma list; "E:,F:" gives "F:",
            // and an empty string leaves it empty.
            foreach (string d in drive.Split(','))
            {
                if (d != string.Empty)
                {
                    drive_Left = d;
                }
            }

            if (PSZFunctionsList != null)
            {
                // drives[0] collects left drives and drives[1] right drives, according to each
                // name's Left_Right in DriveList; names that DriveList does not know are skipped.
                List<List<string>> drives = new List<List<string>>();
                drives.Add(new List<string>());
                drives.Add(new List<string>());

                foreach (string d in drive.Split(','))
                {
                    DeviceInfoSerial? D = driveList.GetDriveList(d);
                    if (D != null)
                    {
                        if (D.Value.Left_Right == DeviceInfoSerial.T_BOX_LEFT_RIGHT.Left)
                        {
                            drives[0].Add(d);
                        }
                        if (D.Value.Left_Right == DeviceInfoSerial.T_BOX_LEFT_RIGHT.Right)
                        {
                            drives[1].Add(d);
                        }
                    }
                }

                // When only right drives exist they move to index 0, so any non-empty set is
                // always at index 0; for example, only right "G:" gives drives[0] = ["G:"] and an
                // empty drives[1].
                if (drives[0].Count == 0 && drives[1].Count != 0)
                {
                    drives[0] = drives[1];
                    drives[1] = new List<string>();
                }

                // Every function receives the same left drive and the same drive lists.
                foreach (IFunctions function in PSZFunctionsList)
                {
                    function.UpdateControl(drive_Left, drives);
                }
            }
        }

        /// <summary>
        /// レイアウト情報（設定パス.TabX）からtabページ名と表示すべきキーとを対にして返します。
        /// </summary>
        /// <param name="mediaTabs">レイアウト情報</param>
        /// <returns>表示に用いるキーとページ名の対応表</returns>
        private Dictionary<string, string> GetTabTitleMessgeKeys(string[] mediaTabs)
        {
            Dictionary<string, string> tabTitleMessgeKeys = new Dictionary<string,string>();
            // tabHeaderのリストを取得
            string[] tabHeaders = PSZSettingManager.GetTabHeaderArray();
            // Tabs and header keys are paired by position, and the number of header keys decides
            // how many pairs are made.
            for (int i = 0; i < tabHeaders.Length; i++)
            {
                tabTitleMessgeKeys.Add(mediaTabs[i], tabHeaders[i]);
            }
            return tabTitleMessgeKeys;
        }

        /// <summary>
        /// FuctionGroup(ドライブ一覧と機能一覧を纏めて管理する領域。RowColumn管理)のリストを取得する。
        /// </summary>
        /// <param name="tabPageTitle">タブページ名</param>
        /// <returns>ファンクション情報リスト</returns>
        private List<string> GetFunctionInfo(string tabPageTitle)
        {
            // 機能名称（設定パス.TabX.FGY以下）「FGXX」の一覧を取得
            string[] functionTitleList = PSZSettingManager.GetFuctionTitleArray(tabPageTitle);
            List<string> returnList = new List<string>();

            // FunctionGroup(ドライブ一覧と機能一覧を纏めて管理する領域。RowColumn管理)のデータを取得
            foreach (string functionTitle in functionTitleList)
            {
                // One information string is returned for each function title, in title order, and
                // CreateTabPage parses them in that order.
                string functionInfo = PSZSettingManager.GetFunctionInformation(tabPageTitle, functionTitle);
                returnList.Add(functionInfo);
            }
            return returnList;
        }

        /// <summary>
        /// ディスク一覧リストボックス,BackAreaボタン,DisplayAreaの機能情報ラベルの更新を行います。
        /// </summary>
        /// <param name="id">DriveListUpdate</param>
        /// <param name="data"></param>
        private void CheckDriveList(ReCheckDriveListEventID id, Object data)
        {
            // For any id other than NotUsed, the pre-step first swaps the drive in the list; the
            // recheck of all media and the function update always follow.
            if (id != ReCheckDriveListEventID.NotUsed)
            {
                PreCheckDriveList(id, data);
            }

            AbstractDriveCheck.ReCheckAllMedia();

            MediaChangeListItem item = mediaChangeLbox.GetSelectedItem();
            // With no selected entry, the functions are not updated here.
            if (item != null)
            {
                UpdateAllFunctions(item.Drive, item.Drive);
            }
        }

        /// <summary>
        /// Before to checking drive list.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="data"></param>
        private void PreCheckDriveList(ReCheckDriveListEventID id, Object data)
        {
            if (id == ReCheckDriveListEventID.DriveListUpdate)
            {
                // data must be a DriveListUpdateInfo; the DriveList is updated first without a
                // rebuild, and the list entry is then patched on the UI thread.
                ReplaceDriveFromList(((DriveListUpdateInfo)data).OrgDrive, ((DriveListUpdateInfo)data).NewDrive);

                // UIで動的に格納されるドライブ一覧をビューモデルのドライブ一覧と合わせる
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    // The handler is detached while the entry is removed, added and reselected, so
                    // the intermediate selection changes do not push drives to the functions; it
                    // is attached again at the end.
                    mediaChangeLbox.SelectedIndexChange -= ChangeDriveListBox;

                    MediaChangeListItem oldItem = mediaChangeLbox.GetSelectedItem();

                    String newDriveL = String.Empty;
                    String newDriveR = String.Empty;

                    // Only the side named by LR is rewritten: each comma part equal to OrgDrive
                    // becomes NewDrive; for example, DriveL "E:,F:" with OrgDrive "F:" and
                    // NewDrive "H:" becomes "E:,H:", and the other side is copied unchanged.
                    if (((DriveListUpdateInfo)data).LR == DeviceInfoSerial.T_BOX_LEFT_RIGHT.Left)
                    {
                        foreach (string d in oldItem.ViewParamObj.DriveL.Split(','))
                        {
                            if (newDriveL.Length != 0)
                                newDriveL += ",";

                            if (d == ((DriveListUpdateInfo)data).OrgDrive)
                                newDriveL += ((DriveListUpdateInfo)data).NewDrive;
                            else
                                newDriveL += d;
                        }
                        newDriveR = oldItem.ViewParamObj.DriveR;
                    }
                    else
                    {
                        foreach (string d in oldItem.ViewParamObj.DriveR.Split(','))
                        {
                            if (newDriveR.Length != 0)
                                newDriveR += ",";

                            if (d == ((DriveListUpdateInfo)data).OrgDrive)
                                newDriveR += ((DriveListUpdateInfo)data).NewDrive;
                            else
                                newDriveR += d;
                        }
                        newDriveL = oldItem.ViewParamObj.DriveL;
                    }

                    // The new entry keeps the selected entry's name; the old entry is removed by
                    // its Drive key, and the new one is added and selected by its index.
                    MediaChangeListItem newItem = new MediaChangeListItem(newDriveL, newDriveR, mediaChangeLbox.GetSelectedItem().Name);
                    mediaChangeLbox.Remove(oldItem.Drive);

                    mediaChangeLbox.Add(newItem);

                    int index = mediaChangeLbox.GetIndex(newItem.Drive);

                    mediaChangeLbox.SetSelectedIndex(index);

                    mediaChangeLbox.SelectedIndexChange += ChangeDriveListBox;
                })
                );
                // DriveList is handed to the functions again after the replacement.
                SetAllFunctionsReferenceToDriveList();
            }
        }

        /// <summary>
        /// getControl
        /// </summary>
        /// <param name="loadDllFileName">読み込むDLL名</param>
        /// <param name="loadClassType">読み込むClass名</param>
        /// <returns>instance</returns>
        private object GetControl(string loadDllFileName, string loadClassType)
        {
            // The assembly is loaded from the path or URL given in the settings as CodeBase, and
            // the type is found by its full name; an unknown type yields null, which makes
            // Activator.CreateInstance throw, and CreateTabPage catches that.
            Assembly loadAssembly = Assembly.Load(new AssemblyName() { CodeBase = loadDllFileName }); // DLLを取得
            // The class must have a public parameterless constructor, because CreateInstance is
            // called without arguments.
            Object instance = Activator.CreateInstance(loadAssembly.GetType(loadClassType)); // Classのインスタンス生成
            return instance;
        }

        /// <summary>
        /// ドライブリスト切替イベントの処理を行います。
        /// </summary>
        /// <param name="sender">実装無し</param>
        /// <param name="e">実装無し</param>
        internal void ChangeDriveListBox(object sender, EventArgs e)
        {
            // A selected entry pushes its Drive string to every function, and a cleared selection
            // pushes empty strings.
            MediaChangeListItem item = mediaChangeLbox.GetSelectedItem();
            if (item != null)
            {
                UpdateAllFunctions(item.Drive, item.Drive);
            }
            else
            {
                UpdateAllFunctions(string.Empty, string.Empty);
            }   
        }

        /// <summary>
        /// ドライブリストからドライブ情報を削除します。
        /// </summary>
        /// <param name="mediaName">Media名</param>
        /// <param name="serialNumber">シリアル番号</param>
        private void RemoveDriveFromList(string mediaName, String serialNumber)
        {
            // Each drive name that DriveList records under serialNumber is removed through the
            // public overload, and each removal rebuilds the list box.
            foreach (var e in driveList.GetList(serialNumber))
            {
                RemoveDriveFromList(e);
            }

        }

        /// <summary>
        /// TabPageがフォーカスを取った時の処理を行います。
        /// </summary>
        /// <param name="sender">実装無し</param>
        /// <param name="e">実装無し</param>
        private void TabPage_GotFocus(object sender, RoutedEventArgs e)
        {
            // MainWindowの機能メニュー（Media限定）を変更（Mediaモードに変更）
            MainWindow.ChangeMenuItemEnabled(Name, true);
        }

        /// <summary> 
        /// 装置状態(MMC挿入状態)のチェックと機能情報(機能ボタン、プロパティ、メニュー領域）を通知し、更新を行います。
        /// </summary>
        public bool WindowsLoadEvent()
        {
            // The constructor assigns this method to loadEvent only when database setup reports
            // that an update is needed.
            return DataBaseUpdate();
        }

        /// <summary>
        /// Backs the database up to CSV, then rebuilds it behind a progress window. True only if
        /// every step succeeded and nothing was cancelled.
        /// </summary>
        public bool DataBaseUpdate()
        {
            // IsFinish starts as true and becomes false on any exception, failed backup, error
            // flag or cancellation.
            bool IsFinish = true;
            DatabaseUpdateProgress dbProgress = null;

            try
            {
                // One information box is shown before the backup and another after a successful
                // backup.
                SxSMessageBox.Show(
                            SatelliteMessage.GetMessage("NormalMsg_01_0000_002D"),
                            SatelliteMessage.GetMessage("NormalMsg_01_0000_002E"),
                            SxSMessageBox.SxSMessageBoxButton.OK, SxSMessageBox.SxSMessageIcon.Information);

                //データベースバックアップ
                if (MediaInfoExport.ExportCSV(MediaInfoExport.ExportData.Backup) == false)
                {
                    // A failed backup throws into the catch block, which skips the progress
                    // window, so the database is never rebuilt without a successful backup.
                    throw new Exception();
                }
                SxSMessageBox.Show(
                            SatelliteMessage.GetMessage("NormalMsg_01_0000_002D"),
                            SatelliteMessage.GetMessage("NormalMsg_01_0000_002F"),
                            SxSMessageBox.SxSMessageBoxButton.OK, SxSMessageBox.SxSMessageIcon.Information);

                // The progress window is given dbProgress along with its title, messages and error
                // codes; ShowDialog blocks until the window closes.
                dbProgress = new DatabaseUpdateProgress();
                ProgressiveWindow pw = new ProgressiveWindow(dbProgress);
                pw.Owner = Application.Current.MainWindow;
                pw.Title = SatelliteMessage.GetMessage("NormalMsg_01_0000_002D");
                pw.CancelMessage = SatelliteMessage.GetMessage("ErrorMsg_01_0000_000C");
                pw.UnknownErrorMessage = SatelliteMessage.GetMessage("ErrorMsg_01_0000_000D");
                pw.CancelButtonMessage = SatelliteMessage.GetMessage("NormalMsg_00_0000_000A");
                pw.CancelErrorCode = "3100";
                pw.UnknownErrorCode = "3100";
                // The cancel button is collapsed, so the user has no button for cancelling the
                // rebuild.
                pw.CancelButtonVisibility = Visibility.Collapsed;

                pw.Start();
                pw.ShowDialog();

                // The error flag, set in Run's catch block, is read only after the dialog has
                // closed.
                if (dbProgress.isErrored())
                {
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                SxSDebugLog.WriteLine("Database update error");
                IsFinish = false;
            }

            // The cancel flag counts only when no error occurred: an error gives false, a cancel
            // gives false, and otherwise the result is true.
            if (dbProgress != null && IsFinish)
            {
                IsFinish = !dbProgress.isCanceled();
            }

            return IsFinish;
        }
    }
    /// <summary>
    /// DataBase更新プログレス
    /// </summary>
    public class DatabaseUpdateProgress : IProgressive, ICancelable
    {
        /// <summary>
        /// キャンセルフラグ
        /// </summary>
        private bool _isCanceled;

        /// <summary>
        /// エラー発生フラグ
        /// </summary>
        private bool _isErrored;

        /// <summary>
        /// エラー発生時に呼ばれるコールバックメソッド
        /// </summary>
        public OnErrorCallBack OnError { get; set; }

        /// <summary>
        /// タスク達成時に呼ばれるメソッド
        /// </summary>
        public OnFinishCallBack OnFinish { get; set; }

        /// <summary>
        /// タスク進捗ごとに呼ばれるメソッド
        /// </summary>
        public OnProgressCallBack OnProgress { get; set; }

        /// <summary>
        /// 完了時に表示するメッセージ
        /// </summary>
        public string FinishedMessage { get; set; }

        /// <summary>
        /// エラー時に表示するメッセージ
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// 処理中に表示するメッセージ
        /// </summary>
        public string RunningMessage { get; set; }

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public DatabaseUpdateProgress()
        {
            // A new instance starts with empty messages and neither flag set.
            FinishedMessage = "";
            ErrorMessage    = "";
            RunningMessage  = "";
            _isCanceled     = false;
            _isErrored      = false;
        }

        /// <summary>
        /// 処理全体のサイズを求めます
        /// </summary>
        /// <returns></returns>
        public long GetTotalTaskSize()
        {
            // The total size comes from DataManagementLib, against which the library's
            // ProgressUpdate calls report progress.
            return DataManagementLib.DatabseUpdateTaskSize;
        }

        /// <summary>
        /// 実行メソッド
        /// </summary>
        public void Run()
        {
            // The library receives isCanceled and ProgressUpdate as callbacks, so it can poll for
            // cancellation and report progress during the update; a false return is treated as a
            // failure.
            try
            {
                // データ作成・更新
                if (DataManagementLib.DatabaseUpdate(new DataManagementLib.DatabaseUpdateInformaionPSZ()
                {
                    NoDataString = Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0000"),
                    IsCancel = isCanceled,
                    ProgressUpdate = ProgressUpdate
                }) == false)
                {
                    throw (new Exception());
                }
                // Cancel clears OnFinish, so the finish message is sent only when no cancel has
                // been recorded.
                if (isCanceled() == false)
                {
                    OnFinish(Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0032"));
                }
            }
            catch (Exception)
            {
                // Any failure reports the error message with code "3100" and sets the error flag
                // that DataBaseUpdate reads after the dialog closes.
                OnError(Main.SatelliteMessage.GetMessage("ErrorMsg_01_0000_000D"), "3100");
                _isErrored = true;
            }
        }
        
        /// <summary>
        /// キャンセル時に呼ばれるメソッド
        /// </summary>
        public void Cancel()
        {
            // Cancel sets the flag and clears all three callbacks under the same lock that the
            // flag reads and ProgressUpdate use.
            lock (this)
            {
                _isCanceled = true;
                OnError = null;
                OnFinish = null;
                OnProgress = null;
            }
        }

        /// <summary>
        /// キャンセルフラグを取得します
        /// </summary>
        /// <returns></returns>
        public bool isCanceled()
        {
            // The lock shared with Cancel makes a flag set on another thread visible here.
            lock (this) { return _isCanceled; }
        }

        /// <summary>
        /// エラーフラグを取得します
        /// </summary>
        /// <returns></returns>
        public bool isErrored()
        {
            lock (this) { return _isErrored; }
        }
        
        /// <summary>
        /// プログレス表示を更新します
        /// </summary>
        public void ProgressUpdate()
        {
            lock (this)
            {
                // The callback and the flag are checked together under the lock, so no progress is
                // reported once Cancel has run.
                if (OnProgress != null && _isCanceled == false)
                {
                    OnProgress(Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0031"));
                }
            }
        }
    }
}
