/*
 * Hosts the application's main WPF window: it checks the startup configuration, builds one set of
 * tabs and menu items per media entry, and turns Windows device and shell notifications into drive
 * checks. The constructor loads localized strings, runs any database backup or restore requested
 * for this process, initializes SettingManager, verifies a hash-checked JSON file and builds the
 * view. The rest of the setup waits for the first Loaded event. After that, a message hook passes
 * WM_DEVICECHANGE and shell media events through WndProc to the head of driveCheckInstanceList,
 * unless DriveCheckState reports a lock. Closing either hides or really closes the window,
 * depending on whether the current function state is resident, and Dispose releases the tray icon,
 * the notifications and the hook.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Management;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;
using Sony.MemoryCardManagementUtility.ProUI;
using Sony.MemoryCardManagementUtility.Common;
using Sony.MemoryCardManagementUtility.SatelliteResource;
using System.Windows.Interop;
using System.Resources;
using System.Threading.Tasks;
using System.Security.Cryptography;
using Sony.MemoryCardManagementUtility.Properties;
using Sony.MemoryCardManagementUtility.SxS.DataManagement;

namespace Sony.MemoryCardManagementUtility
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        #region メンバー

        /// <summary>
        /// Shared menu controller created in SetCustomControls, so the static ChangeMenuItemEnabled
        /// and ChangeMenuItemVisibillity are usable only after a window has been constructed.
        /// </summary>
        private static MenuItemController mItemCtrl = null;

        /// <summary>
        /// Remote object that SetChannelForMultipleRunning publishes over IPC; its CalledClient
        /// event is wired to WindowController.ChangeWindowVisible.
        /// </summary>
        public static MultipleRunController ctrl = new MultipleRunController();

        private const int COLUMN_INDEX_OF_RAYOUT_AREA = 2;

        /// <summary>
        /// Marker stored as the letter of a disk whose partitions give no logical drive; consumers
        /// detect it by searching for the lowercase word "unknown".
        /// </summary>
        private const string DriveLetterUnknown = "Drive Letter unknown.";

        /// <summary>
        /// Created in SetMainView; every tab, menu entry, load event and drive check instance comes
        /// from its MediaMainInfoList.
        /// </summary>
        internal MediaMainManager MainManager;

        /// <summary>
        /// Filled by GetSatteliteMessage before any error can be shown; the ID constants are passed
        /// alongside these texts to SxSErrorMessageBox.
        /// </summary>
        private string ERR_MSG_FAIL_TO_START_APPLICATION;
        private const string ID_ERR_MSG_FAIL_TO_START_APPLICATION = "9001";
        private const string ID_ERR_MSG_FATAL_ERROR = "9999";
        private string APPLICATION_TITLE;
        private string ERR_SETTINGMANAGER_INITIALIZE;
        private string BACKUPDB_TITLE;
        private string RESTOREDB_TITLE;
        private string COMPLTE_MSG_BACKUPDB;
        private string COMPLTE_MSG_RESTOREDB;
        private string ERR_MSG_BACKUPDB;
        private string ERR_MSG_RESTOREDB;

        /// <summary>
        /// Number of Loaded events seen so far; the constructor reads it to decide whether
        /// InitializeApplicationSetting must be called directly because Loaded has already fired.
        /// </summary>
        private int LoadedCount;

        /// <summary>
        /// Backing field of Disposed, read and written only under lock(this) through that property.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Success code that the configuration manager functions declared below are compared
        /// against.
        /// </summary>
        private const uint CR_SUCCESS = 0;

        /// <summary>
        /// Forwards subscriptions straight to MaintabControl, so this class stores no handler of
        /// its own.
        /// </summary>
        public event CurrentChangingEventHandler OnTabSelectingChange
        {
            add { this.MaintabControl.OnTabSelectingChange += value; }
            remove { this.MaintabControl.OnTabSelectingChange -= value; }
        }

        /// <summary>
        /// Raised by Window_Closing and Window_ClosingCheck with a fresh CancelEventArgs; a
        /// subscriber that sets Cancel leaves the window as it is.
        /// </summary>
        private event CancelEventHandler _OnWindowClosing;

        public event CancelEventHandler OnWindowClosing
        {
            add { _OnWindowClosing += value; }
            remove { _OnWindowClosing -= value; }
        }

        /// <summary>
        /// Raised from the title bar minimize button, where Cancel prevents minimizing, and from a
        /// system-menu minimize, where the arguments are never read back.
        /// </summary>
        private event CancelEventHandler _OnWindowMinimize;

        public event CancelEventHandler OnWindowMinimize
        {
            add { _OnWindowMinimize += value; }
            remove { _OnWindowMinimize -= value; }
        }

        /// <summary>
        /// Raised by RaiseOnSettingDialogOpenEvent, which passes on the caller's sender and
        /// arguments.
        /// </summary>
        internal event CancelEventHandler _OnSettingDialogOpen;

        public event CancelEventHandler OnSettingDialogOpen
        {
            add { _OnSettingDialogOpen += value; }
            remove { _OnSettingDialogOpen -= value; }
        }

        #endregion

        /// <summary>
        /// Dialog表示後に実行するメソッドを持っているイベント。
        /// </summary>
        internal void RaiseOnSettingDialogOpenEvent(object sender, CancelEventArgs e)
        {
            // The null test skips raising when nobody has subscribed; handlers run synchronously
            // and can set e.Cancel for the caller to read afterwards.
            if (_OnSettingDialogOpen != null)
            {
                this._OnSettingDialogOpen(sender, e);
            }
        }

        /// <summary>
        /// Window閉じる時に実行するメソッドを持っているイベント。
        /// </summary>
        internal void RaiseOnWindowClosingEvent(object sender,CancelEventArgs e)
        {
            // Lets other code run the closing subscribers and inspect e.Cancel without a real
            // Close call.
            if (_OnWindowClosing != null)
            {
                this._OnWindowClosing(sender, e);
            }
        }

        #region 文言置き換え

        /// <summary>
        /// 文言取得
        /// </summary>
        private void GetSatteliteMessage()
        {
            // 文言取得
            SatelliteLibrary MessageUtil = new SatelliteLibrary(SxSMmSatelliteResource.ResourceManager, null);

            // Application Title
            this.APPLICATION_TITLE = MessageUtil.GetMessage("NormalMsg_00_0000_0000");

            // Main Menu
            this.MenuItemFile.Header = MessageUtil.GetMessage("NormalMsg_00_0000_0001");
            this.MenuItemTool.Header = MessageUtil.GetMessage("NormalMsg_00_0000_0002");
            this.MenuItemHelp.Header = MessageUtil.GetMessage("NormalMsg_00_0000_0004");

            this.ERR_MSG_FAIL_TO_START_APPLICATION = MessageUtil.GetMessage("ErrorMsg_01_0000_0009");

            // Joins three resource messages with Environment.NewLine, so
            // SettingManagerErrorMessage shows them as three lines.
            this.ERR_SETTINGMANAGER_INITIALIZE = MessageUtil.GetMessage("ErrorMsg_00_0000_0002") + System.Environment.NewLine +
                MessageUtil.GetMessage("ErrorMsg_00_0000_0003") + System.Environment.NewLine +
                MessageUtil.GetMessage("ErrorMsg_00_0000_0004");

            this.BACKUPDB_TITLE = MessageUtil.GetMessage("NormalMsg_00_0001_0000");
            this.RESTOREDB_TITLE = MessageUtil.GetMessage("NormalMsg_00_0002_0000");
            this.COMPLTE_MSG_BACKUPDB = MessageUtil.GetMessage("NormalMsg_00_0001_0002");
            this.COMPLTE_MSG_RESTOREDB = MessageUtil.GetMessage("NormalMsg_00_0002_0002");
            this.ERR_MSG_BACKUPDB = MessageUtil.GetMessage("ErrorMsg_00_0001_0000");
            this.ERR_MSG_RESTOREDB = MessageUtil.GetMessage("ErrorMsg_00_0002_0001");

            MessageUtil = null;
        }

        #endregion

        #region DBバックアップ・リストア

        /// <summary>
        /// Runs synchronously inside the constructor, before SettingManager is initialized, and
        /// returns at once for a Normal process. The result stays in app.DbTransportResult until
        /// InitializeApplicationSetting reports it and resets it to null.
        /// </summary>
        private void DoDBTransport()
        {
            App app = Application.Current as App;

            if (app.Kind == App.ProcessKind.Normal)
            {
                return;
            }

            // A process started for a transport stays out of the taskbar.
            this.ShowInTaskbar = false;

            // Only backup and restore set DbTransportResult; any other kind leaves it unchanged.
            switch (app.Kind)
            {
                case App.ProcessKind.DBBackup:
                    // Copies between app.Path and the application data folder; here the boolean
                    // result is only logged, and the user sees it after loading.
                    app.DbTransportResult = DBTransport.DBBackup(app.Path, ApplicationDataPath.GetPath());
                    if ((bool)app.DbTransportResult)
                    {
                        SxSDebugLog.WriteLine("Database backup completed.", "Database backup completed.");
                    }
                    else
                    {
                        SxSDebugLog.WriteLine("Database backup failed.", "Database backup failed.");
                    }
                    break;

                case App.ProcessKind.DBRestore:
                    app.DbTransportResult = DBTransport.DBRestore(app.Path, ApplicationDataPath.GetPath());
                    if ((bool)app.DbTransportResult)
                    {
                        SxSDebugLog.WriteLine("Database restore completed.", "Database restore completed.");
                    }
                    else
                    {
                        SxSDebugLog.WriteLine("Database restore failed.", "Database restore failed.");
                    }
                    break;
            }
            return;
        }

        #endregion

        /// <summary>
        /// 通知領域アイコン
        /// </summary>
        internal NotifyIcon NotifyIcon;

        /// <summary>
        /// Registration id returned by SHChangeNotifyRegister; zero means UnRegisterChangeNotify
        /// has nothing to release.
        /// </summary>
        private uint NotifyId = 0;

        /// <summary>
        /// 現在のファンクション／装着機器状態
        /// </summary>
        private AppFunctionEquipmentState CurrentMainWindowFunctionState = new AppFunctionEquipmentState();

        /// <summary>
        /// ドライブチェックインスタンスリスト
        /// </summary>
        private List<AbstractDriveCheck> driveCheckInstanceList = new List<AbstractDriveCheck>();

        /// <summary>
        /// Window Handle
        /// </summary>
        internal IntPtr handle;

        /// <summary>
        /// Hook instance
        /// </summary>
        private HwndSourceHook winMsgHook;

        #region 挙動抑制制御

        /// <summary>
        /// Process-wide gates for drive checking: WndProc drops device notifications while
        /// IsSuperLocked or Locked is true. IsSuperLocked is guarded by a one-slot semaphore, and a
        /// change of Locked also turns the window's shell notification registration off or on.
        /// </summary>
        public sealed class DriveCheckState
        {
            /// <summary>
            /// One-slot semaphore used as a mutex around IsSuperLocked; WaitOne without a timeout
            /// waits until the slot is free.
            /// </summary>
            private static Semaphore IsSuperLockedSemaphore = new Semaphore(1, 1);
            public static Boolean IsSuperLocked { get; private set; }
            private static MainWindow mWnd = null;

            private DriveCheckState()
            {
            }

            public static void SetSuperLocked(Boolean value)
            {
                if (IsSuperLockedSemaphore.WaitOne())
                {
                    IsSuperLocked = value;
                    IsSuperLockedSemaphore.Release();
                }
            }

            /// <summary>
            /// Test-and-set: returns true only to the caller that moved the flag from false to
            /// true. Of two concurrent callers, one gets true and the other false. The flag stays
            /// set until SetSuperLocked(false) clears it.
            /// </summary>
            public static Boolean TrySuperLockedOn()
            {
                Boolean retBool = false;
                if (IsSuperLockedSemaphore.WaitOne())
                {
                    if (!IsSuperLocked)
                    {
                        IsSuperLocked = true;
                        retBool = true;
                    }
                    IsSuperLockedSemaphore.Release();
                }
                return retBool;
            }

            private static object syncRoot = new Object();
            private static Boolean isLocked = false;
            /// <summary>
            /// Getter and setter share syncRoot. Once Initialize has supplied a window, changing
            /// the value to false re-registers shell notifications and changing it to true
            /// unregisters them; setting the current value, or any value before Initialize, changes
            /// only the flag.
            /// </summary>
            public static Boolean Locked
            {
                get
                {
                    lock (syncRoot)
                    {
                        return isLocked;
                    }
                }
                set
                {
                    lock (syncRoot)
                    {
                        if (isLocked != value)
                        {
                            isLocked = value;

                            if (mWnd != null)
                            {
                                if (!value)
                                {
                                    mWnd.RegisterChangeNotify();
                                }
                                else
                                {
                                    mWnd.UnRegisterChangeNotify();
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Called from InitializeApplicationSetting after the load events succeed; from then on
            /// changes of Locked act on this window's notification registration.
            /// </summary>
            public static void Initialize(MainWindow Main)
            {
                mWnd = Main;
            }
        }

        #endregion

        /// <summary>
        /// One entry per media entry, added in list order by SetMainView; MediaMainLoadEvent runs
        /// them and skips null entries.
        /// </summary>
        public List<LoadEventFunction> loadEventList = new List<LoadEventFunction>(); 

        #region オブジェクト

        /// <summary>
        /// UpdateDeviceInfo用オブジェクト（同一物理ドライブが複数回検出されないようにロックする）
        /// </summary>
        private Object UpdateLock = new Object();

        /// <summary>
        /// UpdateDeviceInfo用オブジェクト（同一物理ドライブが複数回検出されないようにロックする）
        /// </summary>
        private Semaphore PhySemaphore = new Semaphore(1, 1);

        /// <summary>
        /// UpdateDeviceInfo用オブジェクト（同一物理ドライブが複数回検出されないようにロックする）
        /// </summary>
        private Semaphore PhyCntSemaphore = new Semaphore(1, 1);

        #endregion

        #region コンストラクタ

        /// <summary>
        /// MainWindowクラスのコンストラクタです
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // Counting starts at once, so the end of the constructor can tell whether Loaded has
            // already happened.
            this.Loaded += Window_Loaded;
            // Must come first: SetCustomControls sets the titles from APPLICATION_TITLE, and every
            // error path below shows these messages.
            GetSatteliteMessage();

            // Also creates mItemCtrl, which SetMainView uses to build the menus.
            SetCustomControls();

            // Dispose runs at session end without waiting for the window to close, because the
            // resident closing handler cancels closes.
            Application.Current.SessionEnding += new SessionEndingCancelEventHandler(Current_SessionEnding);

            DoDBTransport();

            // SettingManagerErrorMessage is handed over for SettingManager to report a failure. On
            // false the start-failure box is shown too, shutdown begins, and the return stops the
            // rest of the constructor, since Shutdown returns to its caller.
            if (!SettingManager.Initialize(null, SettingManagerErrorMessage))
            {
                SxSDebugLog.WriteLine("[MainWindow:Initialize] An error occurred during window drawing");
                // メッセージの表示
                // エラーが発生しました。\nセットアップをやり直してください。
                SxSErrorMessageBox.Show(null, APPLICATION_TITLE, ERR_MSG_FAIL_TO_START_APPLICATION, ID_ERR_MSG_FAIL_TO_START_APPLICATION);
                ((App)App.Current).Shutdown();
                return;
            }

            try
            {
                // The JSON file sits in the application's base folder; a missing file ends startup
                // the same way as a corrupt one.
                string jsonFile = new StringBuilder(AppDomain.CurrentDomain.BaseDirectory.ToString()).Append("mmu_1.json").ToString();
                if (!File.Exists(jsonFile))
                {
                    CheckJsonErrorMsg();
                    return;
                }

                // Reads the whole file as text and closes both streams before hashing.
                FileStream fileStream = new FileStream(jsonFile, FileMode.Open, FileAccess.Read);
                StreamReader reader = new StreamReader(fileStream);
                string context = reader.ReadToEnd();

                reader.Close();
                fileStream.Close();

                // Integrity gate: the text must hash to the value that SettingManager holds.
                if (!this.CompareHash(context))
                {
                    CheckJsonErrorMsg();
                    return;
                }

                try
                {
                    // Structure check: every top-level key must map to a list of exactly two
                    // dictionaries, and "Others" must be present. For example, {"Others":[{},{}]}
                    // passes, and a key whose list holds three entries fails.
                    Dictionary<string, List<Dictionary<string, List<long>>>> kvp = JsonSerializer.GetJsonContent(context);
                    if (!kvp.ContainsKey("Others"))
                    {
                        CheckJsonErrorMsg();
                        return;
                    }

                    bool doCheck = true;
                    foreach (string key in kvp.Keys)
                    {
                        if (kvp[key].Count != 2)
                        {
                            doCheck = false;
                            break;
                        }
                    }

                    if (!doCheck)
                    {
                        CheckJsonErrorMsg();
                        return;
                    }
                }
                catch
                {
                    // Parse errors from JsonSerializer also end startup.
                    CheckJsonErrorMsg();
                    return;
                }
            }
            catch
            {
                // Any I/O or hashing exception ends startup as well.
                CheckJsonErrorMsg();
                return;
            }

            // Each failure above has returned, so reaching this point means the JSON file passed
            // all checks.
            bool flag = true;
            try
            {
                // Builds the tabs and menus; an exception here shows the start-failure box and
                // shuts down.
                SetMainView();
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[MainWindow:Initialize] An error occurred during window drawing", ex.GetType().ToString());

                // メッセージの表示
                SxSErrorMessageBox.Show(null, APPLICATION_TITLE, ERR_MSG_FAIL_TO_START_APPLICATION, ID_ERR_MSG_FAIL_TO_START_APPLICATION);

                flag = false;
                ((App)App.Current).Shutdown();
                return;
            }
            if (flag)
            {
                // The remaining setup needs a loaded window with a native handle. It runs once on
                // Loaded, or right away if Loaded already fired during construction.
                this.Loaded += InitializeApplicationSetting;
                if (this.LoadedCount != 0)
                {
                    this.InitializeApplicationSetting(null, null);
                }
            }
        }

        /// <summary>
        /// Shows the start-failure text with the fatal error ID and begins shutdown; every caller
        /// returns right after.
        /// </summary>
        private void CheckJsonErrorMsg()
        {
            SxSErrorMessageBox.Show(null, APPLICATION_TITLE, ERR_MSG_FAIL_TO_START_APPLICATION, ID_ERR_MSG_FATAL_ERROR);
            ((App)App.Current).Shutdown();
        }

        /// <summary>
        /// Computes SHA-256 over the ASCII bytes of content and formats each byte as two uppercase
        /// hex digits, so 0x0A gives "0A" and the whole hash is 64 characters. The result is
        /// compared case-sensitively with SettingManager.GetJsonHashValue, and a null stored value
        /// gives false. Encoding.ASCII turns any non-ASCII character into '?' before hashing.
        /// </summary>
        private bool CompareHash(string content)
        {
            bool retBool = false;
            SHA256CryptoServiceProvider provider = new SHA256CryptoServiceProvider();
            byte[] bytes = Encoding.ASCII.GetBytes(content);
            byte[] hash = provider.ComputeHash(bytes);
            StringBuilder jsonShaValue = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                jsonShaValue.Append(hash[i].ToString("X2"));
            }

            string shaValue = SettingManager.GetJsonHashValue();
            if (shaValue != null && shaValue.Equals(jsonShaValue.ToString()))
            {
                retBool = true;
            }

            return retBool;
        }

        /// <summary>
        /// Only counts the event; InitializeApplicationSetting is attached to Loaded as a separate
        /// handler.
        /// </summary>
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.LoadedCount += 1;
        }
        #endregion

        /// <summary>
        /// SettingManagerの初期化に失敗したときに出力されるメッセージです
        /// </summary>
        public void SettingManagerErrorMessage()
        {
            // エラーが発生しました。\nセットアップをやり直してください。
            SxSMessageBox.Show(this, this.APPLICATION_TITLE, this.ERR_SETTINGMANAGER_INITIALIZE, 
                SxSMessageBox.SxSMessageBoxButton.OK, SxSMessageBox.SxSMessageIcon.WARNING, true);
        }

        #region 外部制御用メソッド

        /// <summary>
        /// 全メディアのドライブチェックをやり直す
        /// </summary>
        public static void ReCheckAllDriveList()
        {
            // Static entry point so other code can restart checks on every medium without holding
            // a window reference.
            AbstractDriveCheck.ReCheckAllMedia();
        }

        /// <summary>
        /// メニュー内にマルチドライブ用項目がある場合、該当する機器名を使って無効化する。
        /// 機器に対する処理が何もできなくなる事をこの動作で代替する。
        /// </summary>
        /// <param name="MediaName">機器名称</param>
        /// <param name="IsEnabled">不可・可視</param>
        public static void ChangeMenuItemEnabled(string MediaName, bool IsEnabled)
        {
            mItemCtrl.ChangeAllItemEnabled(MediaName);
        }

        public static void ChangeMenuItemVisibillity(string MediaName, Visibility State)
        {
            mItemCtrl.ChangeAllItemVisible(MediaName);
        }

        /// <summary>
        /// Removing a handler that is not attached does nothing, so this can be called in any
        /// state.
        /// </summary>
        internal void RemoveWindowClosingEvent()
        {
            this.Closing -= Window_Closing;
        }

        /// <summary>
        /// Removing before adding keeps at most one subscription, so repeated calls never make
        /// Window_Closing run twice per close.
        /// </summary>
        internal void AddWindowClosingEvent()
        {
            this.Closing -= Window_Closing;
            this.Closing += Window_Closing;
        }

        internal void RemoveClosingCheckEvent()
        {
            this.Closing -= Window_ClosingCheck;
        }

        /// <summary>
        /// Same remove-then-add pattern as AddWindowClosingEvent, for the non-resident handler.
        /// </summary>
        internal void AddWindowClosingCheckEvent()
        {
            this.Closing -= Window_ClosingCheck;
            this.Closing += Window_ClosingCheck;
        }

        /// <summary>
        /// Reapplies the settings to a running window. Shell media notifications are unregistered
        /// first and registered again last, so they stay off while tab visibility, menus, the drive
        /// check list and the function state are rebuilt. Resident windows use Window_Closing and
        /// keep the startup file only when startup is enabled; other windows use
        /// Window_ClosingCheck and delete it. The tray icon then follows ShowNotifyIcon, and
        /// connected drives are scanned again.
        /// </summary>
        internal void ChangeMainWindowSetting()
        {
            this.UnRegisterChangeNotify();

            int VisibleTabCount = 0;

            foreach (MediaMainWrapper MainInfo in MainManager.MediaMainInfoList)
            {
                MainInfo.Clear();
                foreach (TabItemHeight30NoBackgroundVariableWith tabItem in MainInfo.TabItemList)
                {
                    UIElement tabItemDealing = tabItem;
                    // Visibility comes from each entry's IsVisible; the count decides below
                    // whether the tab strip is covered by a single header label.
                    tabItemDealing.Visibility = MainInfo.IsVisible ? Visibility.Visible : Visibility.Collapsed;

                    if (tabItemDealing.Visibility == Visibility.Visible)
                    {
                        VisibleTabCount++;
                    }
                }

                // Menu items of this medium are enabled or disabled to match its visibility.
                mItemCtrl.ChangeMediaItemEnabled(MainInfo.Name, MainInfo.IsVisible);

            }
            ChangeMainTabControlViewToWithoutTabHeader(VisibleTabCount);

            SetDriveCheckInstanceToList();
            SetCurrentMainWindowFunctionState();

            if (!CurrentMainWindowFunctionState.IsResident)
            {
                RemoveWindowClosingEvent();
                AddWindowClosingCheckEvent();
                SettingManager.DeleteStartUpFile();
            }
            else
            {
                AddWindowClosingEvent();
                RemoveClosingCheckEvent();
                if (SettingManager.GetStartupStatus())
                {
                    SettingManager.CopyStartUpFile();
                }
                else
                {
                    SettingManager.DeleteStartUpFile();
                }
            }
            if (!CurrentMainWindowFunctionState.ShowNotifyIcon)
            {
                if (this.NotifyIcon != null)
                {
                    this.NotifyIcon.Dispose();
                    this.NotifyIcon = null;
                }
            }
            else
            {
                if (this.NotifyIcon == null)
                {
                    this.NotifyIcon = new NotifyIcon();
                }
                // Show is called for an existing icon as well as a new one.
                this.NotifyIcon.Show();
            }
            // Rescans the drives that are already connected, before notifications are registered
            // again.
            NotifyInsertDriveOnInitialize();

            this.RegisterChangeNotify();
        }
        #endregion

        /// <summary>
        /// TabItemの調整＆画面設定
        /// </summary>
        private void SetMainView()
        {
            // Every tab item is added to MaintabControl, hidden or not, so ChangeMainWindowSetting
            // can later switch visibility without adding tabs.
            MainManager = new MediaMainManager();
            MainManager.Load();

            // Minimum width, in device-independent units, given to every tab.
            double TabWidth = 195;
            int VisibleTabCount = 0;

            foreach (MediaMainWrapper MainInfo in MainManager.MediaMainInfoList)
            {

                Visibility visible = (MainInfo.IsVisible) ? Visibility.Visible : Visibility.Collapsed;
                if (MainInfo.TabItemList != null && MainInfo.TabItemList.Count != 0)
                {
                    foreach (TabItemHeight30NoBackgroundVariableWith dealingTabItem in MainInfo.TabItemList)
                    {
                        dealingTabItem.MinWidth = TabWidth;
                        dealingTabItem.VerticalAlignment = VerticalAlignment.Top;
                        dealingTabItem.HorizontalAlignment = HorizontalAlignment.Left;

                        dealingTabItem.Visibility = visible;

                        if (dealingTabItem.Visibility == Visibility.Visible)
                        {
                            VisibleTabCount++;
                        }
                        MaintabControl.Items.Add(dealingTabItem);
                    }
                }

                // Load events and menu items are collected for every entry, visible or not.
                loadEventList.Add(MainInfo.LoadEvent);
                mItemCtrl.SetMenuItem(MainInfo);
            }

            // When every entry is hidden, all entries are made visible, so the window never starts
            // without a tab. For example, two entries with IsVisible false both end up shown, and
            // VisibleTabCount becomes their total tab count.
            if (VisibleTabCount == 0)
            {
                foreach (MediaMainWrapper MainInfo in MainManager.MediaMainInfoList)
                {
                    MainInfo.IsVisible = true;
                    if (MainInfo.TabItemList != null && MainInfo.TabItemList.Count != 0)
                    {
                        foreach (TabItemHeight30NoBackgroundVariableWith dealingTabItem in MainInfo.TabItemList)
                        {
                            UIElement tabItemDealing = dealingTabItem;
                            tabItemDealing.Visibility = Visibility.Visible;

                            if (tabItemDealing.Visibility == Visibility.Visible)
                            {
                                VisibleTabCount++;
                            }
                        }
                    }
                }
            }

            // Built after the fallback, so they include the entries it made visible.
            SetDriveCheckInstanceToList();
            SetCurrentMainWindowFunctionState();

            // 基本項目のメニューを構築する
            mItemCtrl.SetBasicMenuItem();

            ChangeMainTabControlViewToWithoutTabHeader(VisibleTabCount);
        }

        /// <summary>
        /// ドライブチェック機能を持った各デバイスについて状態にあったインスタンスを入れたリストを作る
        /// </summary>
        private void SetDriveCheckInstanceToList()
        {
            // Rebuilt from visible entries that have a name, an equipment state and a drive check
            // instance. The list stays ordered by State from high to low, which makes the head the
            // entry point that WndProc calls.
            driveCheckInstanceList.Clear();
            foreach (MediaMainWrapper dealingItem in MainManager.MediaMainInfoList)
            {
                if (dealingItem.EquipmentState != null && dealingItem.Name != null && dealingItem.IsVisible)
                {
                    AbstractDriveCheck tmpTarget = dealingItem.EquipmentState.DriveCheckInstance;

                    if (tmpTarget != null)
                    {
                        // AbstractDriveCheck.InstanceList is pointed at this same list object,
                        // which keeps growing as later entries are inserted.
                        AbstractDriveCheck.InstanceList = driveCheckInstanceList;

                        if (driveCheckInstanceList.Count == 0)
                        {
                            driveCheckInstanceList.Add(tmpTarget);
                        }
                        else
                        {
                            // Walking from the head, a lower-State entry gets the new instance in
                            // front of it, an equal one gets it right after, and if every entry is
                            // higher it is appended. With States [5,3], a 4 gives [5,4,3], a 3
                            // gives [5,3,3], and a 1 gives [5,3,1].
                            for (int i = 0; i < driveCheckInstanceList.Count; i++)
                            {
                                if (driveCheckInstanceList[i].State > tmpTarget.State)
                                {
                                    if (i != driveCheckInstanceList.Count - 1) { continue; }
                                    driveCheckInstanceList.Add(tmpTarget);
                                }
                                else if (driveCheckInstanceList[i].State == tmpTarget.State)
                                {
                                    driveCheckInstanceList.Insert(i + 1, tmpTarget);
                                }
                                else if (driveCheckInstanceList[i].State < tmpTarget.State)
                                {
                                    driveCheckInstanceList.Insert(i, tmpTarget);
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 現在のファンクション／装着機器状態を作成する
        /// </summary>
        private void SetCurrentMainWindowFunctionState()
        {
            // Rebuilt from scratch by copying the equipment state of each visible entry, in list
            // order.
            CurrentMainWindowFunctionState.Clear();
            foreach (MediaMainWrapper dealingItem in MainManager.MediaMainInfoList)
            {
                if (dealingItem.IsVisible)
                {
                    CurrentMainWindowFunctionState.Copy(dealingItem.EquipmentState);
                }
            }
        }

        /// <summary>
        /// TabControlのViewModeを変更する
        /// </summary>
        /// <param name="VisibleTabCount"></param>
        private void ChangeMainTabControlViewToWithoutTabHeader(int VisibleTabCount)
        {
            // With exactly one visible tab, TabHeaderCoverGrid is shown with that tab's header in
            // labelPainHeader, and the tab is selected. Any other count hides the cover and
            // selects the first visible tab; with zero visible tabs nothing is selected.
            if (VisibleTabCount == 1)
            {
                foreach (var item in MaintabControl.Items)
                {
                    TabItemHeight30NoBackgroundVariableWith dealingTabitem = item as TabItemHeight30NoBackgroundVariableWith;
                    if (dealingTabitem != null)
                    {
                        if (dealingTabitem.Visibility == Visibility.Visible)
                        {
                            TabHeaderCoverGrid.Visibility = Visibility.Visible;
                            labelPainHeader.Content = dealingTabitem.Header;
                            dealingTabitem.IsSelected = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                TabHeaderCoverGrid.Visibility = Visibility.Collapsed;
                foreach (var item in MaintabControl.Items)
                {
                    TabItemHeight30NoBackgroundVariableWith dealingTabitem = item as TabItemHeight30NoBackgroundVariableWith;
                    if (dealingTabitem != null)
                    {
                        if (dealingTabitem.Visibility == Visibility.Visible)
                        {
                            dealingTabitem.IsSelected = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Window Handleを取得・メンバに保持する
        /// </summary>
        private void SetWindowHandle()
        {
            // Window Handleの取得と保存
            this.handle = new WindowInteropHelper(this).Handle;
            // Zero means the window has no native handle yet. No hook is added then, so WndProc
            // never sees messages, and RegisterChangeNotify passes a zero handle.
            if (handle != IntPtr.Zero)
            {
                HwndSource hwndSource = HwndSource.FromHwnd(handle);
                this.winMsgHook = new HwndSourceHook(WndProc);
                // The delegate is kept in winMsgHook so Dispose can remove the same instance.
                hwndSource.AddHook(this.winMsgHook);
            }
            else
            {
                SxSDebugLog.WriteLine("[InitializeAfterLoaded ] Fail to hook Window Message.", null);
            }
        }

        /// <summary>
        /// カスタムコンポーネントの初期化を行う
        /// </summary>
        private void SetCustomControls()
        {
            // The controllers receive this window; mItemCtrl must exist before SetMainView runs.
            WindowController.Initialize(this);
            DialogController.Initialize(this);
            mItemCtrl = new MenuItemController(this);

            this.titleBar.CloseButton_ClickEventHandeler += CloseButton_Click;
            this.titleBar.MinimizeButton_ClickEventHandeler += MinimizeButton_Click;
            this.titleBar.MaximizeButton_ClickEventHandeler += MaximizeButton_Click;
            this.titleBar.RestoreButton_ClickEventHandeler += RestoreButton_Click;

            this.Activated += titleBar.Activated;
            this.Deactivated += titleBar.DeActivated;

            // APPLICATION_TITLE is already filled because GetSatteliteMessage runs before this
            // method.
            this.titleBar.Title = APPLICATION_TITLE;
            this.Title = APPLICATION_TITLE;
        }

        /// <summary>
        /// クロスドメイン通信に関する初期化処理
        /// </summary>
        private void SetChannelForMultipleRunning()
        {
            // Publishes MainWindow.ctrl on an IPC server channel named after the product, under
            // Properties.Settings.Default.ObjectURI, so calls from another process raise
            // CalledClient here. Any failure is only logged, and startup continues without the
            // channel.
            try
            {
                // ゴーストアプリに指示を出す準備をする
                IpcServerChannel Channel = new IpcServerChannel(System.Windows.Forms.Application.ProductName);
                ChannelServices.RegisterChannel(Channel, false);

                // リモートメソッドに関するイベントハンドラの登録
                MainWindow.ctrl.CalledClient += WindowController.ChangeWindowVisible;

                // リモートオブジェクトの公開
                System.Runtime.Remoting.RemotingServices.Marshal(MainWindow.ctrl, Properties.Settings.Default.ObjectURI);
                Channel.StartListening(null);
            }
            catch (Exception err)
            {
                SxSDebugLog.WriteLine("[InitializeAfterLoaded ] Fail to set ipcChannel.", err.GetType().ToString());
            }
        }

        #region 終了処理

        /// <summary>
        /// 廃棄済みか
        /// </summary>
        private Boolean Disposed
        {
            get
            {
                lock (this)
                {
                    return this.disposed;
                }
            }
            set
            {
                lock (this)
                {
                    this.disposed = value;
                }
            }
        }

        /// <summary>
        /// 各種制御オブジェクトの終了処理を呼び出す。
        /// OnMainWindowClosingの直前には呼び出されないので
        /// 制御オブジェクト側でDisposed Excuted連発を防ぐこと。
        /// </summary>
        internal void Dispose()
        {
            // Once a call has completed, later calls do nothing. Disposed is set only after every
            // step, including the DisposeEvent subscribers and DataManagementLib.Finalise(true).
            if (!this.Disposed)
            {
                #region トレイアイコンの終了処理

                if (NotifyIcon != null)
                {
                    NotifyIcon.Dispose();
                }

                #endregion

                #region 変更通知登録解除処理

                // Shell media notifications are stopped before the message hook goes away.
                UnRegisterChangeNotify();

                #endregion

                #region Hookの解除

                // The hook is removed only when a handle was obtained and its HwndSource can still
                // be found.
                if (handle != System.IntPtr.Zero)
                {
                    HwndSource hwndSource = System.Windows.Interop.HwndSource.FromHwnd(this.handle);
                    if (hwndSource != null)
                    {
                        hwndSource.RemoveHook(this.winMsgHook);
                    }
                }

                #endregion

                // The event is static, so subscribers attached through any instance run here.
                if (DisposeEvent != null)
                {
                    DisposeEvent();
                }

                Sony.MemoryCardManagementUtility.SxS.DataManagement.DataManagementLib.Finalise(true);

                this.Disposed = true;
            }
        }
        #endregion

        /// <summary>
        /// Static event raised by Dispose before the data management library is finalised.
        /// </summary>
        public static event Action DisposeEvent;

        #region 初期化処理

        /// <summary>
        /// 画面表示後の初期化処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InitializeApplicationSetting(object sender, RoutedEventArgs e)
        {
            // Detaching first makes this run only once, even if Loaded fires again.
            this.Loaded -= InitializeApplicationSetting;

            // Order matters: the handle must exist before RegisterChangeNotify passes it to
            // SHChangeNotifyRegister, and the hook must be in place before device messages arrive.
            SetWindowHandle();
            WindowController.SetWindowMaxHeight();
            SetChannelForMultipleRunning();

            // A false result has already shown the error and begun shutdown.
            if (!MediaMainLoadEvent())
            {
                return;
            }

            // From here on, changes of DriveCheckState.Locked register or unregister notifications
            // on this window.
            DriveCheckState.Initialize(this);
            RegisterChangeNotify();

            // In resident mode, a start with App.IsStartUp false keeps the window out of the task
            // switcher and the taskbar, while a start-up launch calls ChangeWindowVisible. In
            // non-resident mode, closing goes through Window_ClosingCheck, so a close request
            // really closes the window.
            if (CurrentMainWindowFunctionState.IsResident)
            {
                if (!App.IsStartUp)
                {
                    WindowController.HideTaskSwitcher();
                    this.ShowInTaskbar = false;
                }
                else
                {
                    WindowController.ChangeWindowVisible();
                }
            }
            else
            {
                RemoveWindowClosingEvent();
                AddWindowClosingCheckEvent();
                WindowController.ChangeWindowVisible();
            }

            if (CurrentMainWindowFunctionState.ShowNotifyIcon)
            {
                this.NotifyIcon = new NotifyIcon();
                this.NotifyIcon.Show();
            }

            // Initial scan of drives that are already connected; exceptions from its WMI query are
            // not caught here.
            NotifyInsertDriveOnInitialize();

            // DBバックアップ・リストアの結果表示
            App app = Application.Current as App;
            // A value exists only when DoDBTransport ran in this process; it is reported once and
            // then reset to null.
            if (app.DbTransportResult.HasValue)
            {
                switch (app.Kind)
                {
                    case App.ProcessKind.DBBackup:
                        if (app.DbTransportResult.GetValueOrDefault())
                        {
                            SxSMessageBox.Show(BACKUPDB_TITLE, COMPLTE_MSG_BACKUPDB, SxSMessageBox.SxSMessageBoxButton.OK, SxSMessageBox.SxSMessageIcon.NONE);
                        }
                        else
                        {
                            SxSMessageBox.Show(BACKUPDB_TITLE, ERR_MSG_BACKUPDB, SxSMessageBox.SxSMessageBoxButton.OK, SxSMessageBox.SxSMessageIcon.ERROR);
                        }
                        break;

                    case App.ProcessKind.DBRestore:
                        if (app.DbTransportResult.GetValueOrDefault())
                        {
                            SxSMessageBox.Show(RESTOREDB_TITLE, COMPLTE_MSG_RESTOREDB, SxSMessageBox.SxSMessageBoxButton.OK, SxSMessageBox.SxSMessageIcon.NONE);
                        }
                        else
                        {
                            SxSMessageBox.Show(RESTOREDB_TITLE, ERR_MSG_RESTOREDB, SxSMessageBox.SxSMessageBoxButton.OK, SxSMessageBox.SxSMessageIcon.ERROR);
                        }
                        break;
                }
                app.DbTransportResult = null;
            }
        }

        /// <summary>
        /// セッション終了時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Current_SessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            // Cleanup at logoff or system shutdown; once Dispose has completed, later calls do
            // nothing.
            Dispose();
        }

        #endregion

        #region ノンリエントラント

        /// <summary>
        /// Count of pending DBT_DEVNODES_CHANGED requests, guarded by PhyCntSemaphore.
        /// </summary>
        private int _RequestCnt;
        /// <summary>
        /// Reading returns the count and resets it to zero, so every read consumes the pending
        /// requests. ++RequestCnt therefore reads, which resets the count, and then writes the old
        /// value plus one: from 0 it stores 1. The scan loop reads 1, queries once, reads 0 and
        /// stops, unless another request arrived in the meantime.
        /// </summary>
        private int RequestCnt
        {
            get
            {
                int retCnt = _RequestCnt;
                if (PhyCntSemaphore.WaitOne())
                {
                    _RequestCnt = 0;
                    PhyCntSemaphore.Release();
                }
                return retCnt;
            }
            set
            {
                if (PhyCntSemaphore.WaitOne())
                {
                    _RequestCnt = value;
                    PhyCntSemaphore.Release();
                }
            }
        }

        #endregion

        #region コールバック

        /// <summary>
        /// Window Messageを受けたときの処理
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam,
                    ref bool handled)
        {
            // Logical targets are device paths such as \\.\E:. The physical list stays null except
            // for WM_DEVICECHANGE, where it is created empty and only DBT_DEVNODES_CHANGED fills
            // it.
            List<string> inputWM_DEVICECHANGE = null;
            List<string> inputWM_DEVICECHANGEforPysic = null;
            string inputWM_SHNOTIFY = String.Empty;
            bool inputInsertedOrNot = false;

            // 指定されたメッセージの処理
            switch ((WinAPIImport.WM)(uint)msg)
            {
                case WinAPIImport.WM.WM_DEVICECHANGE:  // Win32 デバイス構成変更
                    inputWM_DEVICECHANGE = new List<string>();
                    inputWM_DEVICECHANGEforPysic = new List<string>();
                    // The helper fills both lists and the inserted flag from wParam and lParam.
                    WndProcWM_DEVICECHANGE(ref wParam, ref lParam, ref inputWM_DEVICECHANGE, ref inputWM_DEVICECHANGEforPysic, ref inputInsertedOrNot);
                    break;

                case WinAPIImport.WM.WM_SHNOTIFY:  // シェルイベント通知
                    WndProcWM_SHNOTIFY(ref wParam, ref lParam, ref inputWM_SHNOTIFY, ref inputInsertedOrNot);
                    // A shell event yields a single path. For an unhandled shell event type the
                    // path stays String.Empty and is still added.
                    inputWM_DEVICECHANGE = new List<string>();
                    inputWM_DEVICECHANGE.Add(inputWM_SHNOTIFY);
                    break;

                case WinAPIImport.WM.WM_SYSCOMMAND:	// Window SystemMenu 
                    // WndProcWM_SYSCOMMAND leaves handled unchanged, so WPF still performs its
                    // default handling of the system command.
                    WndProcWM_SYSCOMMAND(ref wParam, ref handled);
                    RegisterChangeNotify();//機材アタッチできていない可能性があるから
                    break;

                case WinAPIImport.WM.WM_QUERYENDSESSION:
                    // Lets the window close during session end, since Window_Closing cancels every
                    // close it receives.
                    this.Closing -= Window_Closing;
                    break;

            }


            // ドライブチェック
            if (inputWM_DEVICECHANGE != null && inputWM_DEVICECHANGE.Count > 0 && driveCheckInstanceList.Count > 0)
            {
                // tmpArgs carries whether the media was inserted or removed.
                DriveCheckArgs tmpArgs = new DriveCheckArgs(inputInsertedOrNot);

                // While a lock is set the notification is dropped rather than queued, and the
                // physical check below is skipped too.
                if (DriveCheckState.IsSuperLocked || DriveCheckState.Locked)
                {
                    SxSDebugLog.WriteLine("Logical locked" + DriveCheckState.IsSuperLocked.ToString() + "/" + DriveCheckState.Locked.ToString());
                    return IntPtr.Zero;
                }

                OutputWndProcLog("[WndProc]Check call.");
                foreach (string item in inputWM_DEVICECHANGE)
                {
                    // Only the first instance is called. SetDriveCheckInstanceToList keeps the
                    // list ordered by State, highest first, and shares it through
                    // AbstractDriveCheck.InstanceList, so the head instance is the entry point.
                    // Nothing is checked when the list is empty.
                    driveCheckInstanceList[0].Check(item, tmpArgs);
                }
            }

            // ドライブチェックforPysic
            if (inputWM_DEVICECHANGEforPysic != null && driveCheckInstanceList.Count > 0)
            {
                // Runs for every WM_DEVICECHANGE because the list is non-null even when empty, so
                // CheckPhysic also sees arrival and removal messages, normally with an empty list.
                DriveCheckArgs tmpArgs = new DriveCheckArgs(inputInsertedOrNot);
                if (DriveCheckState.IsSuperLocked || DriveCheckState.Locked)
                {
                    SxSDebugLog.WriteLine("Phygical locked" + DriveCheckState.IsSuperLocked.ToString() + "/" + DriveCheckState.Locked.ToString());
                    return IntPtr.Zero;
                }
                OutputWndProcLog("[WndProc]CheckPhysic call.");
                // As with Check, only the head instance is called.
                driveCheckInstanceList[0].CheckPhysic(inputWM_DEVICECHANGEforPysic, tmpArgs);
            }

            // Zero is returned for every message, and handled is never set in this method.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Ws Device Change Message
        /// </summary>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="Drives"></param>
        /// <param name="InsertedOrNot"></param>
        private void WndProcWM_DEVICECHANGE(
            ref IntPtr wParam, ref IntPtr lParam, ref List<string> Drives,  ref List<string> _DrivesPysicOnly, ref bool InsertedOrNot)
        {
            #region init
            IEnumerable<char> driveLetters = null;
            List<DeviceInfo> driveLettersPhys = null;
            #endregion

            // wParam holds the DBT event code. Arrival and removal decode the volume mask from
            // lParam, DBT_DEVNODES_CHANGED enumerates the physical disks, and any other code
            // returns with both lists empty.
            switch ((WinAPIImport.DBT)wParam.ToInt32())	// シェルイベント種別
            {

                case WinAPIImport.DBT.DBT_DEVICEARRIVAL:    // Device有効化
                    OutputWndProcLog("[WndProc]" + WinAPIImport.WM.WM_DEVICECHANGE.ToString() + "/" + WinAPIImport.DBT.DBT_DEVICEARRIVAL.ToString());
                    // For example, a mask with bits 4 and 5 set yields E and F, which become
                    // \\.\E: and \\.\F: below.
                    driveLetters = GetDriveLettersFromDeviceVolume(ref lParam);
                    InsertedOrNot = true;
                    break;

                case WinAPIImport.DBT.DBT_DEVICEREMOVECOMPLETE:    // Device削除
                    OutputWndProcLog("[WndProc]" + WinAPIImport.WM.WM_DEVICECHANGE.ToString() + "/" + WinAPIImport.DBT.DBT_DEVICEREMOVECOMPLETE.ToString());
                    driveLetters = GetDriveLettersFromDeviceVolume(ref lParam);

                    InsertedOrNot = false;
                    break;

                case WinAPIImport.DBT.DBT_DEVNODES_CHANGED:    // Deviceノードの追加/削除
                    OutputWndProcLog("[WndProc]" + WinAPIImport.WM.WM_DEVICECHANGE.ToString() + "/" + WinAPIImport.DBT.DBT_DEVNODES_CHANGED.ToString());
                    SxSDebugLog.WriteLine("@@@WaitOne start");
                    // The request is counted before the semaphore is tried, so a scan loop that is
                    // already running sees it on its next read.
                    ++RequestCnt;
                    // Waits at most 1 ms. If another scan holds the semaphore, this request is
                    // left to that loop, and this call adds no physical drives.
                    if (PhySemaphore.WaitOne(1))
                    {
                        SxSDebugLog.WriteLine("@@@WaitOne OK");
                        // Each pass consumes all pending requests and queries once, so
                        // driveLettersPhys keeps only the result of the last successful query.
                        while (RequestCnt != 0)
                        {
                            try
                            {
                                // The WMI query runs on a pool thread while Wait blocks this
                                // thread. A failure or cancellation surfaces from Wait and is
                                // ignored, which leaves driveLettersPhys with its earlier value or
                                // null.
                                Task.Factory.StartNew(() =>
                                {
                                    driveLettersPhys = GetDrivesPysic();
                                }).Wait();
                            }
                            catch
                            {
                                ///com : 任意のタイミングでデバイスをアタッチ/ディタッチすると、キャンセル要求が発生する。
                            }
                        }
                        // Released after the loop so that a later notification can start a new
                        // scan.
                        PhySemaphore.Release();
                    } else
                    {
                        SxSDebugLog.WriteLine("@@@WaitOne NG");
                    }
                    break;

                default:
                    OutputWndProcLog("[WndProc]" + WinAPIImport.WM.WM_DEVICECHANGE.ToString() + "/-");
                    return;		// 処理なし
            }

            if (driveLetters != null)
            {
                foreach (char driveLetter in driveLetters)
                {
                    // Converts each letter to the \\.\X: form that Check receives.
                    Drives.Add(@"\\.\" + driveLetter + ":");
                }
            }

            if (driveLettersPhys != null)
            {
                SxSDebugLog.WriteLine("DBT_DEVNODES_CHANGED => ");
                foreach (DeviceInfo di in driveLettersPhys)
                {
                    SxSDebugLog.WriteLine("DBT_DEVNODES_CHANGED:DeviceID" + di.DeviceID);
                    // Only entries carrying an "unknown" marker are forwarded to CheckPhysic by
                    // device ID: disks with no logical drive, or with no device ID at all.
                    if (di.DriveLatter.IndexOf("unknown") != -1)
                    {
                        _DrivesPysicOnly.Add(di.DeviceID);
                    }
                }
                SxSDebugLog.WriteLine("<=DBT_DEVNODES_CHANGED");
            }
        }

        /// <summary>
        /// WM_SHNOTIFYイベントに通知された情報から、操作対象のドライブレターを抽出・保持する
        /// </summary>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="Drive"></param>
        /// <param name="InsertedOrNot"></param>
        private void WndProcWM_SHNOTIFY(ref IntPtr wParam, ref IntPtr lParam, ref string Drive, ref bool InsertedOrNot)
        {
            // Seed text; only the first character, the drive letter of the path from
            // SHGetPathFromIDList, is used.
            StringBuilder buff = new StringBuilder(@"A:\");
            // lParam carries the shell event code, and wParam points to a structure whose dwItem1
            // is the item ID list of the affected path.
            switch ((WinAPIImport.SHCNE)(uint)lParam.ToInt32())
            {
                case WinAPIImport.SHCNE.SHCNE_MEDIAINSERTED:
                    OutputWndProcLog("[WndProc]" + WinAPIImport.WM.WM_SHNOTIFY.ToString() + "/" + WinAPIImport.SHCNE.SHCNE_MEDIAINSERTED.ToString());
                    WinAPIImport.SHGetPathFromIDList((IntPtr)((WinAPIImport.SHNOTIFYSTRUCT)Marshal.PtrToStructure(wParam,
                        typeof(WinAPIImport.SHNOTIFYSTRUCT))).dwItem1, buff);
                    // For example, a path of E:\ gives \\.\E:.
                    Drive = @"\\.\" + buff[0] + ":";
                    InsertedOrNot = true;
                    break;

                case WinAPIImport.SHCNE.SHCNE_MEDIAREMOVED:
                    OutputWndProcLog("[WndProc]" + WinAPIImport.WM.WM_SHNOTIFY.ToString() + "/" + WinAPIImport.SHCNE.SHCNE_MEDIAREMOVED.ToString());
                    WinAPIImport.SHGetPathFromIDList((IntPtr)((WinAPIImport.SHNOTIFYSTRUCT)Marshal.PtrToStructure(wParam,
                        typeof(WinAPIImport.SHNOTIFYSTRUCT))).dwItem1, buff);
                    Drive = @"\\.\" + buff[0] + ":";
                    InsertedOrNot = false;
                    break;

                // Other events leave Drive as the caller passed it.
                default:
                    OutputWndProcLog("[WndProc]" + WinAPIImport.WM.WM_SHNOTIFY.ToString() + "/-");
                    break;
            }
        }

        /// <summary>
        /// WM_SYSCOMMANDメッセージ処理
        /// </summary>
        /// <param name="wParam"></param>
        /// <param name="handled"> handledを参照することで処理後の状態を取得できます。</param>
        private void WndProcWM_SYSCOMMAND(ref IntPtr wParam, ref bool handled)
        {
            // The system uses the low four bits of wParam internally, so they are masked off
            // before comparing with the SC values.
            switch ((WinAPIImport.SC)(uint)(wParam.ToInt32() & 0xFFF0))	// システムメニュー種別
            {
                case WinAPIImport.SC.SC_MINIMIZE:    // 最小化
                    if (_OnWindowMinimize != null)
                    {
                        using (new NotifyIconLockObject())
                        {
                            // These arguments are never read back, so a subscriber cannot stop
                            // this minimize.
                            _OnWindowMinimize(this, new CancelEventArgs());
                        }
                    }
                    break;
                case WinAPIImport.SC.SC_MAXIMIZE:    // 最大化
                    break;
                default:
                    break;
            }
        }
        #endregion

        /// <summary>
        /// ドライブ情報を取得する
        /// </summary>
        /// <returns></returns>
        private List<DeviceInfo> GetDrivesPysic()
        {
            // Builds one DeviceInfo per logical drive on each Win32_DiskDrive, so a disk with
            // partitions E: and F: yields two entries with the same DeviceID. A disk with no
            // letters gets one "Drive Letter unknown." entry, and a disk with no DeviceID gets
            // "Physical Drive Letter unknown." with an empty ID.
            List<DeviceInfo> physicalDrives = new List<DeviceInfo>();
            try
            {
                SxSDebugLog.WriteLine("GetDrivesPysic start.");
                //物理ドライブ検索
                ManagementObjectSearcher sercher = new ManagementObjectSearcher();
                sercher.Query.QueryString = "SELECT * FROM Win32_DiskDrive ";
                foreach (ManagementObject pitem in sercher.Get())
                {
                    string pdevid = (pitem["DeviceID"] != null) ? pitem["DeviceID"].ToString() : string.Empty;

                    if (pdevid != string.Empty)
                    {
                        SxSDebugLog.WriteLine("Physical drive name:" + pdevid);

                        List<string> letterList = GetDriveLatterString(pdevid);

                        if (letterList != null && letterList.Count > 0)
                        {
                            foreach (string item in letterList)
                            {
                                physicalDrives.Add(new DeviceInfo(pdevid, item));
                            }
                        }
                        else
                        {
                            physicalDrives.Add(new DeviceInfo(pdevid, DriveLetterUnknown));
                        }
                    }
                    else
                    {
                        SxSDebugLog.WriteLine("Physical drive name unknown.");
                        physicalDrives.Add(new DeviceInfo(pdevid, "Physical Drive Letter unknown."));
                    }
                }
                SxSDebugLog.WriteLine("GetDrivesPysic end." + physicalDrives.Count.ToString());
            }
            catch (Exception err)
            {
                SxSDebugLog.WriteLine("GetDrivesPysic bad end.");
                SxSDebugLog.WriteLine(err.ToString());
                // Logged and rethrown. The DBT_DEVNODES_CHANGED scan ignores the exception, while
                // NotifyInsertDriveOnInitialize lets it propagate to its callers.
                throw err;
            }
            return physicalDrives;
        }

        /// <summary>
        /// Configuration manager entry points imported from setupapi.dll; each returns a status
        /// code that is compared with CR_SUCCESS.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern UInt32 CM_Get_Child(out UInt32 pdnDevInst,
                                 UInt32 dnDevInst,
                                 int ulFlags);

        [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern UInt32 CM_Get_Sibling(out UInt32 pdnDevInst,
                                                   UInt32 dnDevInst,
                                                   int ulFlags);

        [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern Int32 CM_Locate_DevNode(out UInt32 pdnDevInst,
                                     string pDeviceID,
                                     int ulFlags);

        [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern UInt32 CM_Get_Parent(out UInt32 pdnDevInst,
                                 UInt32 dnDevInst,
                                 int ulFlags);

        /// <summary>
        /// Writes a device instance ID into a caller-allocated buffer of bufferLen characters.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Auto)]
        private static extern Int32 CM_Get_Device_ID(UInt32 dnDevInst,
                                 IntPtr buffer,
                                 int bufferLen,
                                 int flags);

        /// <summary>
        /// 親デバイスIDを探す
        /// </summary>
        /// <param name="childID"></param>
        /// <returns></returns>
        private string GetParentDeviceID(string childID)
        {
            // Resolves the node for childID, takes its parent and reads the parent's instance ID;
            // if any step fails, the result stays an empty string.
            string retDevID = string.Empty;
            UInt32 ChildDev;
            UInt32 ParentDev;

            if (CM_Locate_DevNode(out ChildDev, childID, 0) == CR_SUCCESS)
            {
                if (CM_Get_Parent(out ParentDev, ChildDev, 0) == CR_SUCCESS)
                {
                    // Allocates 260 characters, which are passed as the length to CM_Get_Device_ID.
                    // The buffer is freed only when the call succeeds.
                    IntPtr buf = Marshal.AllocHGlobal(260 * Marshal.SystemDefaultCharSize);
                    if (CM_Get_Device_ID(ParentDev, buf, 260, 0) == CR_SUCCESS)
                    {
                        // PtrToStringAuto reads up to the terminating null character.
                        retDevID = Marshal.PtrToStringAuto(buf);
                        Marshal.FreeHGlobal(buf);
                    }
                }
            }
            return retDevID;
        }

        /// <summary>
        /// デバイスIDからドライブレター文字列を切り出す
        /// </summary>
        /// <param name="deviceID">デバイスID</param>
        /// <returns>ドライブレターのリスト</returns>
        private List<string> GetDriveLatterString(string deviceID)
        {
            // Walks two WMI associations: from the disk to its partitions, then from each
            // partition to its logical disks, whose DeviceID is a letter such as E:.
            ManagementObjectSearcher sercher = new ManagementObjectSearcher();

            // Single quotes in the ID are escaped with a backslash so that they do not end the WQL
            // string literal.
            sercher.Query.QueryString = "ASSOCIATORS OF {Win32_DiskDrive.DeviceID='" + deviceID.Replace("'", "\\'") + "'} WHERE AssocClass = Win32_DiskDriveToDiskPartition";

            SxSDebugLog.WriteLine(sercher.Query.QueryString);

            ManagementObjectCollection retroot = sercher.Get();
            ManagementObjectSearcher sercherPart = new ManagementObjectSearcher();
            List<string> retletters = new List<string>();

            try
            {
                foreach (ManagementObject item in retroot)
                {
                    string tmpDevID = "DeviceID  " + ((item["DeviceID"] != null) ? item["DeviceID"].ToString() : "Unknown");

                    if (tmpDevID != "Unknown")
                    {
                        tmpDevID = tmpDevID.Replace("DeviceID  ", "");

                        sercherPart.Query.QueryString = "ASSOCIATORS OF {Win32_DiskPartition.DeviceID='" + tmpDevID.Replace("'", "\\'") +
                        "'} WHERE AssocClass = Win32_LogicalDiskToPartition";

                        SxSDebugLog.WriteLine(sercherPart.Query.QueryString);

                        foreach (ManagementObject sl in sercherPart.Get())
                        {
                            // A logical disk without a DeviceID adds an empty string.
                            string devID = (sl["DeviceID"] != null) ? sl["DeviceID"].ToString() : string.Empty;
                            retletters.Add(devID);
                            SxSDebugLog.WriteLine("Find drive letter:" + devID);
                        }
                    }
                }

                if (retletters.Count == 0)
                {
                    SxSDebugLog.WriteLine(deviceID + " didn't has drive letter.");
                }
            }
            catch(System.Management.ManagementException me)
            {
                // A WMI failure returns an empty list, which GetDrivesPysic then records as a disk
                // with no drive letter.
                SxSDebugLog.WriteLine("ManagementException" + me.Message.ToString());
                if (retletters != null)
                {
                    retletters.Clear();
                }
            }
            catch (Exception ex)
            {
                // Any other exception is logged and rethrown to GetDrivesPysic, which logs and
                // rethrows it again.
                SxSDebugLog.WriteLine(ex.ToString());
                throw ex;
            }

            return retletters;
        }

        /// <summary>
        /// WM_DEVICECHANGEイベントに通知された情報から、操作対象のドライブレターを抽出・保持する
        /// </summary>
        /// <param name="lParam"></param>
        private IEnumerable<char> GetDriveLettersFromDeviceVolume(ref IntPtr lParam)
        {
            List<char> retLetters = new List<char>();

            const string Drives = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

            WinAPIImport.DEV_BROADCAST_VOLUME deviceBroadcastVolume =
                (WinAPIImport.DEV_BROADCAST_VOLUME)Marshal.PtrToStructure(lParam, typeof(WinAPIImport.DEV_BROADCAST_VOLUME));

            // Only volume broadcasts carry a unit mask; any other device type gives an empty list.
            if (deviceBroadcastVolume.dbcv_devicetype == (uint)WinAPIImport.DBT_DEVTYP.DBT_DEVTYP_VOLUME)
            {
                uint driveUnitMask = deviceBroadcastVolume.dbcv_unitmask;

                // Bit i of the mask stands for letter i counted from A. Each found bit is
                // subtracted, so the loop stops after the highest set bit. For example, mask 0x14
                // has bits 2 and 4 set, giving C and then E, and the loop ends at i = 4.
                for (int i = 0; driveUnitMask != 0; ++i)
                {
                    uint dtmp = (uint)1 << i;

                    if ((driveUnitMask & dtmp) != 0)
                    {
                        char c = '\0';
                        c = Drives[i];
                        retLetters.Add(c);
                        driveUnitMask -= dtmp;
                    }
                }
            }

            return retLetters;
        }

        /// <summary>
        /// 基本的なロードイベント
        /// </summary>
        /// <returns></returns>
        private bool MediaMainLoadEvent()
        {
            // Runs the load events in order and stops at the first false. With no events, or only
            // null entries, the result is true. On false, the start-failure box is shown and
            // shutdown begins, and InitializeApplicationSetting then returns early.
            bool retBool = true;

            foreach (LoadEventFunction func in this.loadEventList)
            {
                if (func != null)
                {
                    retBool = func();
                    if (!retBool)
                    {
                        break;
                    }
                }
            }

            if (!retBool)
            {
                SxSErrorMessageBox.Show(APPLICATION_TITLE, ERR_MSG_FAIL_TO_START_APPLICATION, ID_ERR_MSG_FAIL_TO_START_APPLICATION);
                ((App)App.Current).Shutdown();
            }
            return retBool;
        }

        #region ウィンドウ位置の保存

        /// <summary>
        /// base.OnClosing raises the Closing handlers first. The placement is saved even when a
        /// handler cancels the close, and any error in saving is ignored so it cannot stop the
        /// close.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            try
            {
                WindowSettingLib.SaveWindowPlacement(WindowSettingLib.GetWindowPlacement(this));
            }
            catch
            {
            }
        }

        #endregion

        #region ActionedMethod

        /// <summary>
        /// Discards its message, so the WndProc trace calls write nothing.
        /// </summary>
        private void OutputWndProcLog(String msg)
        {
        }

        /// <summary>
        /// Moves the window while the left button is held, whenever the press reaches this handler.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Closing the window runs the cleanup in Dispose.
        /// </summary>
        internal void Window_Closed(object sender, EventArgs e)
        {
            // 終了時の処理呼び出し
            Dispose();
        }

        /// <summary>
        /// Resident closing handler, and it cancels every close request. When nobody has
        /// subscribed, or no subscriber set Cancel, WindowController.ChangeWindowVisible is called.
        /// A subscriber that sets Cancel leaves the window untouched.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (_OnWindowClosing != null)
            {
                CancelEventArgs cefinal = new CancelEventArgs();

                using (new NotifyIconLockObject())
                {
                    _OnWindowClosing(this, cefinal);
                }

                if (!cefinal.Cancel)
                {
                    e.Cancel = true;
                    WindowController.ChangeWindowVisible();
                }
                else
                {
                    e.Cancel = true;
                }
            }
            else
            {
                e.Cancel = true;
                WindowController.ChangeWindowVisible();
            }
        }

        /// <summary>
        /// Non-resident closing handler: with no subscriber, the close goes ahead.
        /// </summary>
        private void Window_ClosingCheck(object sender, CancelEventArgs e)
        {
            CancelEventArgs cefinal = new CancelEventArgs();

            if (_OnWindowClosing != null)
            {
                using (new NotifyIconLockObject())
                {
                    _OnWindowClosing(this, cefinal);
                }
            }

            // A subscriber that sets Cancel on cefinal keeps the window open.
            if (!cefinal.Cancel)
            {
                // e.Cancel is set in both branches, which overrides any value set by earlier
                // Closing handlers.
                e.Cancel = false;
            }
            else
            {
                e.Cancel = true;
            }
        }

        #region Custom Button

        /// <summary>
        /// Goes through the Closing handlers, so in resident mode Window_Closing cancels the close.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Unlike a system-menu minimize, subscribers here can stop the minimize by setting Cancel.
        /// </summary>
        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            CancelEventArgs cefinal = new CancelEventArgs();
            if (_OnWindowMinimize != null)
            {
                using (new NotifyIconLockObject())
                {
                    _OnWindowMinimize(this, cefinal);
                }
            }
            if (!cefinal.Cancel)
            {
                this.WindowState = WindowState.Minimized;
            }
        }

        private void MaximizeButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Maximized;
        }

        private void RestoreButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Normal;
        }
        #endregion

        #endregion

        #region 変更通知登録処理

        /// <summary>
        /// ドライブ変更通知を登録する処理(ver3.6.0追加)
        /// </summary>
        internal void RegisterChangeNotify()
        {

            // Registration runs on the window's own thread. Calls from another thread are
            // marshalled there synchronously at Send priority and then take this branch.
            if (this.CheckAccess())
            {
                // The previous registration is dropped before a new one is made, so repeated
                // calls, one per WM_SYSCOMMAND for example, keep a single active id.
                UnRegisterChangeNotify();
                WinAPIImport.SHChangeNotifyEntry shCNEntry = new WinAPIImport.SHChangeNotifyEntry();
                shCNEntry.pIdl = IntPtr.Zero;
                shCNEntry.Recursively = true;

                // Requests media-inserted and media-removed events, delivered to handle as
                // messages that WndProc decodes in WndProcWM_SHNOTIFY; the numeric arguments are
                // passed as they stand. A zero return leaves NotifyId at zero.
                NotifyId = WinAPIImport.SHChangeNotifyRegister(
                    handle,
                    WinAPIImport.SHCNF.SHCNF_TYPE,
                    WinAPIImport.SHCNE.SHCNE_MEDIAINSERTED | WinAPIImport.SHCNE.SHCNE_MEDIAREMOVED,
                    1025,
                    1,
                    ref shCNEntry);
            }
            else
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new Action(() =>
                {
                    RegisterChangeNotify();
                }));
            }
        }

        /// <summary>
        /// ドライブ変更通知を解除する処理(ver3.6.0追加)
        /// </summary>
        internal void UnRegisterChangeNotify()
        {
            // Only a nonzero id is unregistered; a failure is logged, and NotifyId keeps its value
            // either way.
            if ((NotifyId != 0) && !WinAPIImport.SHChangeNotifyUnregister(NotifyId))
            {
                SxSDebugLog.WriteLine("Fail to finish ChangeNortify", null);
            }
        }

        /// <summary>
        /// InitializationLocked後にWM_DEVICE_CHANGE相当の処理処理を行う
        /// </summary>
        private void NotifyInsertDriveOnInitialize()
        {
            // With no drive check instance there is nobody to call, so no WMI query runs.
            if (driveCheckInstanceList.Count == 0)
            {
                return;
            }

            #region init
            string driveLetter;
            int indexFind = 0;
            List<DeviceInfo> driveLettersPhys;
            List<string> DriveLettersPyses = new List<string>();
            #endregion

            // Sends each lettered drive to Check as \\.\X:, then sends the device IDs of all
            // letterless disks to CheckPhysic in one call, which is made even when that list is
            // empty.
            driveLettersPhys = GetDrivesPysic();
            foreach (DeviceInfo di in driveLettersPhys)
            {
                DriveCheckArgs arg = new DriveCheckArgs();

                // -1 means a real letter such as E:. Both marker strings contain "unknown" after
                // their first character, which gives an index above zero, so those entries go to
                // the physical list instead.
                indexFind = di.DriveLatter.IndexOf("unknown");
                if ((indexFind == -1) || (indexFind == 0))
                {
                    // A: and B: are skipped by exact string comparison.
                    if ((di.DriveLatter == "A:") || (di.DriveLatter == "B:"))
                    {
                        SxSDebugLog.WriteLine("Skip Drive! : " + di.DriveLatter);
                    }
                    else
                    {

                        SxSDebugLog.WriteLine("Drive found! : " + di.DriveLatter);

                        driveLetter = @"\\.\" + di.DriveLatter;
                        // Each drive gets a fresh DriveCheckArgs built with the parameterless
                        // constructor.
                        driveCheckInstanceList[0].Check(driveLetter, arg);
                    }
                }
                if(indexFind > 0)
                {
                    if (di.DeviceID != null)
                    {
                        // The "Physical Drive Letter unknown." entry has an empty DeviceID, which
                        // is not null, so it is added as an empty string.
                        DriveLettersPyses.Add(di.DeviceID);
                    }
                }
            }

            driveCheckInstanceList[0].CheckPhysic(DriveLettersPyses, new DriveCheckArgs());
        }

        #endregion
    }
}
