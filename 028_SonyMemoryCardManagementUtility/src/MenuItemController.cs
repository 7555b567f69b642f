/*
 * Builds and drives the main window's menu bar. It adds fixed entries to the File, Tool and Help
 * menus, merges each media tab's menu items into them by header text, and keeps a per-media list
 * of items so their enabled state and visibility can be switched when the active media changes.
 * SetMenuItem(MediaMainWrapper) may run only once per media name, because Dictionary.Add throws on
 * a duplicate key. DB backup and restore ask for confirmation, pick a ZIP file, start a new
 * instance of this executable, send it the job over a named pipe and then shut this instance down.
 * The localized strings used as headers and message texts are loaded in the constructor.
 */
using Sony.MemoryCardManagementUtility.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.IO.Pipes;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Threading;
using Microsoft.Win32;
using Application = System.Windows.Application;
using MenuItem = System.Windows.Controls.MenuItem;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;

namespace Sony.MemoryCardManagementUtility
{
    /// <summary>
    /// MainWindowのMenuItem制御クラス.
    /// </summary>
    internal class MenuItemController
    {
        /// <summary>メニュー要素の列挙</summary>
        public enum MenuIndex : int
        {
            /// <summary>
            /// Keys of MediaMainWrapper.MenuItemList: 0 merges into File, 1 and 2 both merge into
            /// Tool, and 3 merges into Help. Any other key becomes a separate top-level menu.
            /// </summary>
            MENU_ZERO = 0,
            MENU_ONE  = 1,
            MENU_TWO  = 2,
            MENU_THREE = 3
        }
        /// <summary>MainWindowオブジェクト</summary>
        private MainWindow _mainWnd = null;

        #region メッセージデータ
        /// <summary>MenuItem.Exit表示文言</summary>
        string MENUITEM_EXIT = null;
        /// <summary>MenuItem.Version_Information表示文言</summary>
        string MENUITEM_VERSION_INFORMATION = null;
        /// <summary>MenuItem.Help表示文言</summary>
        string MENUITEM_HELP = null;
        /// <summary>MenuItem.Setting表示文言</summary>
        string MENUITEM_SETTING = null;
        /// <summary>MenuItem.DBメンテナンス</summary>
        string MENUITEM_MAINTENAMCE = null;
        /// <summary>MenuItem.DBバックアップ</summary>
        string MENUITEM_BACKUPDB = null;
        /// <summary>MenuItem.DBリストア</summary>
        string MENUITEM_RESTOREDB = null;

        /// <summary>確認・バックアップ</summary>
        string CONFIRM_MSG_BACKUPDB = null;
        /// <summary>確認・リストア</summary>
        string CONFIRM_MSG_RESTOREDB = null;

        /// <summary>エラー・バックアップ再起動失敗</summary>
        string ERR_MSG_RESTART_BACKUPDB = null;
        /// <summary>エラー・リストア指定不正</summary>
        string ERR_MSG_INVALID_RESTOREDB = null;
        /// <summary>エラー・リストア再起動失敗</summary>
        string ERR_MSG_RESTART_RESTOREDB = null;

        /// <summary>Helpfile表示文言</summary>
        string HELPFILE_PATH = null;
        
        
        /// <summary>Satellite_Library利用中断所属初期化メソッド.</summary>
        private void GetSatteliteMessage()
        {
            // Each key is looked up through the satellite resource manager. The headers are
            // compared as text later, so SetSettingMenuItem finds the maintenance submenu only by
            // matching MENUITEM_MAINTENAMCE exactly.
            SatelliteLibrary satelliteLibrary = new SatelliteLibrary(SatelliteResource.SxSMmSatelliteResource.ResourceManager, null);
            this.MENUITEM_EXIT = satelliteLibrary.GetMessage("NormalMsg_00_0000_0005");
            this.MENUITEM_VERSION_INFORMATION = satelliteLibrary.GetMessage("NormalMsg_00_0000_0007");
            this.MENUITEM_HELP = satelliteLibrary.GetMessage("NormalMsg_00_0000_0006");
            this.MENUITEM_SETTING = satelliteLibrary.GetMessage("NormalMsg_00_0000_000E");
            this.MENUITEM_MAINTENAMCE = satelliteLibrary.GetMessage("NormalMsg_00_0000_0012");
            this.MENUITEM_BACKUPDB = satelliteLibrary.GetMessage("NormalMsg_00_0001_0000");
            this.MENUITEM_RESTOREDB = satelliteLibrary.GetMessage("NormalMsg_00_0002_0000");

            this.CONFIRM_MSG_BACKUPDB = satelliteLibrary.GetMessage("NormalMsg_00_0001_0001");
            this.CONFIRM_MSG_RESTOREDB = satelliteLibrary.GetMessage("NormalMsg_00_0002_0001");

            this.ERR_MSG_INVALID_RESTOREDB = satelliteLibrary.GetMessage("ErrorMsg_00_0002_0000");
            this.ERR_MSG_RESTART_BACKUPDB = satelliteLibrary.GetMessage("ErrorMsg_00_0001_0001");
            this.ERR_MSG_RESTART_RESTOREDB = satelliteLibrary.GetMessage("ErrorMsg_00_0002_0002");

            // The help file path comes from the same resources as the texts and is passed to
            // Help.ShowHelp unchanged.
            this.HELPFILE_PATH = satelliteLibrary.GetMessage("NormalMsg_00_0000_0008");
            satelliteLibrary = null;
        }

        #endregion

        /// <summary>接続待ちスレッド</summary>
        private Thread _WaitConnectThread;
        /// <summary>接続待ちタイムアウト</summary>
        private int _WaitConnectTimeout;
        /// <summary>名前付きパイプサーバー</summary>
        private NamedPipeServerStream _PipeServer;

        /// <summary>MenuItemのディクショナリ</summary>
        private Dictionary<string, List<MenuItem>> MenuItemDicitionary = new Dictionary<string, List<MenuItem>>();

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="MainWnd">メインウィンドウオブジェクト</param>
        public MenuItemController(MainWindow MainWnd)
        {
            _mainWnd = MainWnd;
            // Runs before any menu is built, because SetBasicMenuItem and the click handlers read
            // these strings.
            GetSatteliteMessage();
        }
        #endregion

        #region 【外部アクセス】 メニューアイテムクラス生成
        /// <summary>
        /// MediaMainよりMenuItemをメインウィンドウのメニューバーにセットします.
        /// </summary>
        /// <param name="Main">タブ要素管理クラス</param>
        internal void SetMenuItem(MediaMainWrapper Main)
        {
            // Callerスレッド（WorkerThread）がこれを触れない.
            if(_mainWnd.mainMenuBar.CheckAccess() == false)
            {
                // Invoke is synchronous, so a worker-thread caller returns only after the UI
                // thread has registered and merged the items. A later ChangeAllItemEnabled for
                // this media then finds its key.
                _mainWnd.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    this.SetMenuItem(Main);
                }));
            }
            else
            {
                // この時点の子要素をコレクションに登録する
                List<MenuItem> MenuItemList = new List<MenuItem>();
                // Each top-level item is flattened for enable and visibility switching before it
                // is merged into the window's menus, as a merge moves its children away.
                foreach(KeyValuePair<int, MenuItem> m_Item in Main.MenuItemList)
                {
                    // MeuItemの登録
                    this.AnalyzeMenuItemOnCreateList(MenuItemList, m_Item.Value, Main.IsVisible);
                    // メニューアイテム表示切り替え用
                    this.SetMenuItem(m_Item);
                }
                // 切り替え用にディクショナリに登録する
                this.MenuItemDicitionary.Add(Main.Name, MenuItemList);
            }
        }

        /// <summary>
        /// MenuItem内のアイテムをすべて探索し、リスト要素に登録します.
        /// </summary>
        /// <param name="menuItemList">MenuItemリスト:返す可能性は薄いので返り値なしとする</param>
        /// <param name="menu">要素数の少ないMenuItem(例えばFileの様に)</param>
        /// <param name="initEnabledStatus">コンバート時の有効状態=Visibilityの状態</param>
        private void AnalyzeMenuItemOnCreateList(List<MenuItem> menuItemList, MenuItem menu, bool initEnabledStatus)
        {
            // MenuItem以外の子要素は登録対象外
            if (menu == null) return;
            // MenuItemを持っているか否か
            if (menu.HasItems)
            {
                // Only one level is scanned: direct MenuItem children are registered without
                // looking into their own children. For an item holding Copy and Export, where
                // Export holds A and B, Copy and Export are registered but A and B are not.
                foreach(var item in menu.Items)
                {
                    // Non-MenuItem children, such as a separator, reach the recursive call below
                    // as null and return at once, so they are never registered. Each registered
                    // item starts enabled only if the tab is visible.
                    if(item is MenuItem subMenu)
                    {
                        subMenu.IsEnabled = initEnabledStatus;
                        menuItemList.Add(subMenu);
                    }
                    else
                    {
                        // 子要素がMenuItemクラスでない場合、MenuItemを持っていないとみなしてここからの再帰呼出しを行う
                        this.AnalyzeMenuItemOnCreateList(menuItemList, item as MenuItem, initEnabledStatus);
                    }
                }
            }
            else
            {
                // MenuItemを持っていない
                menu.IsEnabled = initEnabledStatus;
                // A top-level item with no children is registered itself, with the same initial
                // enabled state.
                menuItemList.Add(menu);
            }
        }

        /// <summary>
        /// MenuItem内のアイテムをすべて探索し、親要素へ登録します.
        /// </summary>
        /// <param name="parentMenu">MenuItem.Header内の親要素</param>
        /// <param name="childMenu">MenuItem.Header内の子要素</param>
        private void AnalyzeMenuItemOnSetItem(MenuItem parentMenu, MenuItem childMenu)
        {
            // MenuItemを持っているか否か
            if (childMenu.HasItems)
            {
                // Searches the target menu's children for one whose header text equals the
                // incoming item's. This search happens only when the incoming item has children. A
                // leaf item, or one with no match, is appended whole to the parent after the loop,
                // even if an item with the same header already exists. For example, an incoming
                // item headed with the maintenance text and holding X matches Tool's maintenance
                // submenu, and X is then appended there after Setting.
                foreach (var item in parentMenu.Items)
                {
                    // 親要素が子要素に合致したか
                    if (item is MenuItem preMenu && preMenu.Header.ToString() == childMenu.Header.ToString())
                    {
                        // 両方とも子要素を保持しているか
                        if (childMenu.HasItems)
                        {
                            // The children are copied to a list first, because removing items from
                            // childMenu.Items while enumerating it would throw.
                            foreach (var childItem in childMenu.Items.Cast<object>().ToList())
                            {
                                // An item has one parent, so it leaves the incoming menu first.
                                childMenu.Items.Remove(childItem);
                                // 子要素を合致した親要素へ再帰的に登録する
                                if (childItem is MenuItem childMenuItem)
                                    this.AnalyzeMenuItemOnSetItem(preMenu, childMenuItem);
                                else
                                    preMenu.Items.Add(childItem);
                            }
                            // Returns after the first match, so the now-empty incoming item is not
                            // added anywhere itself.
                            return; // 統合が終了したので終了
                        }
                        else
                        {
                            // 子要素まで解析済みであれば、子要素の追加
                            preMenu.Items.Add(childMenu);
                            return; // 追加タスクが終了したので終了
                        }
                    }
                }
            }
            // 子要素がbreakした場合、その時点の親要素に登録(新規)なければ新規のMenuItem追加
            parentMenu.Items.Add(childMenu);
        }
        #endregion

        #region 【外部アクセス】 アイテム 切り替え処理
        /// <summary>
        /// 指定したデバイス用のメニューをすべて有効(Enable)に切り替えます.
        /// ディクショナリに登録してあるデバイス以外はすべて無効(Disable)に切り替えます.
        /// </summary>
        /// <param name="MediaName">Media名(キー)</param>
        internal void ChangeAllItemEnabled(string MediaName)
        {
            // 指定されたデバイスが登録されていなければ動かないようにしておく
            if (!this.MenuItemDicitionary.ContainsKey(MediaName)) return;

            // Locking the menu bar keeps this switch from running at the same time as the other
            // three. Each single item change is passed to the item's dispatcher by ChangeEnable.
            lock(_mainWnd.mainMenuBar)
            {
                // Visits every registered media. Items of MediaName are enabled and all others
                // disabled; for example, with keys A and B and MediaName B, A's items turn off and
                // B's turn on.
                foreach(KeyValuePair<string, List<MenuItem>> lastItem in this.MenuItemDicitionary)
                {
                    List<MenuItem> MenuItems = lastItem.Value;
                    // 指定されたデバイスの切り替えは行わない 
                    bool IsSameItem = (lastItem.Key == MediaName) ? true : false;
                    // ターゲットのデバイスかで有効を切り替える
                    foreach(MenuItem MenuItem in MenuItems)
                    {
                        this.ChangeEnable(MenuItem, IsSameItem);
                    }
                }
            }
        }

        /// <summary>
        /// 指定したデバイス用のメニューを(IsEnable)有効に切り替えます.
        /// ディクショナリに登録してあるデバイス以外は行いません.
        /// </summary>
        /// <param name="MediaName">Media名(キー)</param>
        /// <param name="IsEnable">有効状態フラグ</param>
        internal void ChangeMediaItemEnabled(string MediaName, bool IsEnable)
        {
            // 指定されたデバイスが登録されていなければ動かないようにしておく
            if (!this.MenuItemDicitionary.ContainsKey(MediaName)) return;

            // Unlike ChangeAllItemEnabled, only the named media's items change here; other media
            // keep their current state.
            lock (_mainWnd.mainMenuBar)
            {
                List<MenuItem> MenuItems = this.MenuItemDicitionary[MediaName];
                if (MenuItems != null)
                {
                    // ターゲットのデバイスかで有効を切り替える
                    foreach (MenuItem MenuItem in MenuItems)
                    {
                        this.ChangeEnable(MenuItem, IsEnable);
                    }
                }
            }
        }

        /// <summary>
        /// 指定したデバイス用以外のメニューアイテムの表示状態を非表示に切り替えます.
        /// </summary>
        /// <param name="MediaName">Media名(キー)</param>
        internal void ChangeAllItemVisible(string MediaName)
        {
            // 指定されたデバイスが登録されていなければ動かないようにしておく
            if (!this.MenuItemDicitionary.ContainsKey(MediaName)) return;

            // An unknown MediaName returns early, so no media's items are hidden in that case.
            lock (_mainWnd.mainMenuBar)
            {
                foreach (KeyValuePair<string, List<MenuItem>> lastItem in this.MenuItemDicitionary)
                {
                    List<MenuItem> MenuItems = lastItem.Value;
                    // 指定されたデバイスの切り替えは行わない 
                    Visibility IsVisible = (lastItem.Key == MediaName) ? Visibility.Visible : Visibility.Hidden;
                    // ターゲットのデバイスかで有効を切り替える
                    foreach (MenuItem MenuItem in MenuItems)
                    {
                        this.ChangeVisible(MenuItem, IsVisible);
                    }
                }
            }
        }

        /// <summary>
        /// 指定したデバイス用のメニューの表示状態を切り替えます.
        /// ディクショナリに登録してあるデバイス以外は行いません.
        /// </summary>
        /// <param name="MediaName">Media名(キー)</param>
        /// <param name="state">表示フラグ</param>
        internal void ChangeMediaItemVisible(string MediaName, Visibility state)
        {
            // 指定されたデバイスが登録されていなければ動かないようにしておく
            if (!this.MenuItemDicitionary.ContainsKey(MediaName)) return;

            // Only the named media's items take the given state; the other media's items are left
            // as they are.
            lock (_mainWnd.mainMenuBar)
            {
                List<MenuItem> MenuItems = this.MenuItemDicitionary[MediaName];
                if (MenuItems != null)
                {
                    // ターゲットのデバイスかで有効を切り替える
                    foreach (MenuItem MenuItem in MenuItems)
                    {
                        this.ChangeVisible(MenuItem, state);
                    }
                }
            }
        }

        /// <summary>
        /// MenuItemを有効化します.
        /// </summary>
        /// <param name="item">対象のMenuItem</param>
        /// <param name="enable">有効状態</param>
        private void ChangeEnable(MenuItem item, bool enable)
        {
            // Callerスレッドがこれを触れない.
            if(item.CheckAccess() == false)
            {
                // Invoke blocks until the UI thread has run the change. The recursive call then
                // runs on that thread and takes the CheckAccess branch that sets the value
                // directly.
                item.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    this.ChangeEnable(item, enable);
                }));
            }
            else
            {
                item.IsEnabled = enable;
            }
        }

        /// <summary>
        /// MenuItemを表示状態をセットします.
        /// </summary>
        /// <param name="item">対象のMenuItem</param>
        /// <param name="state">表示フラグ</param>
        private void ChangeVisible(MenuItem item, Visibility state)
        {
            // Callerスレッドがこれを触れない.
            if (item.CheckAccess() == false)
            {
                // Same pattern as ChangeEnable: the change is re-run on the item's own dispatcher
                // when called from another thread.
                item.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    this.ChangeVisible(item, state);
                }));
            }
            else
            {
                item.Visibility = state;
            }
        }
        #endregion

        #region 初期メニューアイテムセット
        /// <summary>
        /// メニュー要素番号に応じて、MenuItemをメインウィンドウの各メニューに追加します.
        /// </summary>
        /// <param name="mItem">メニュー要素番号とMenuItemの組</param>
        private void SetMenuItem(KeyValuePair<int, MenuItem> mItem)
        {
            switch (mItem.Key)
            {
                case (int)MenuIndex.MENU_ZERO:
                    this.AnalyzeMenuItemOnSetItem(this._mainWnd.MenuItemFile, mItem.Value);
                    break;

                case (int)MenuIndex.MENU_ONE:
                    this.AnalyzeMenuItemOnSetItem(this._mainWnd.MenuItemTool, mItem.Value);
                    break;
                case (int)MenuIndex.MENU_TWO:
                    this.AnalyzeMenuItemOnSetItem(this._mainWnd.MenuItemTool, mItem.Value);
                    break;

                case (int)MenuIndex.MENU_THREE:
                    this.AnalyzeMenuItemOnSetItem(this._mainWnd.MenuItemHelp, mItem.Value);
                    break;

                default:
                    // Unknown keys are not merged; the item is appended to the end of the menu bar
                    // as its own menu.
                    this._mainWnd.mainMenuBar.Items.Add(mItem.Value);
                    break;
            }
        }
        #endregion

        #region Base-Menuの作成

        /// <summary>
        /// 事前に定義したメニューを作成し、最小限のメニューを作成します.
        /// </summary>
        internal void SetBasicMenuItem()
        {
            // The call order sets the entry order: File gets Backup, Restore and Exit; Help gets
            // Help and then Version; Setting goes under the maintenance submenu of Tool.
            this.SetDBBackupMenuItem();
            this.SetDBRestoreMenuItem();
            this.SetExitMenuItem();

            this.SetHelpFileDailogMenuItem();
            this.SetVersionInfoMenuItem();

            this.SetSettingMenuItem();
        }

        /// <summary>
        /// DBファイル管理Backup縦メニューを追加します.
        /// </summary>
        private void SetDBBackupMenuItem()
        {
            ProUI.NormalMenuItem itemBK = new ProUI.NormalMenuItem();
            itemBK.Header = MENUITEM_BACKUPDB;
            itemBK.Click += new RoutedEventHandler(MenuItemDBBackup_Click);

            // Fileにアイテム追加
            this._mainWnd.MenuItemFile.Items.Add(itemBK);
        }

        /// <summary>
        /// DBファイル管理Restore縦メニューを追加します.
        /// </summary>
        private void SetDBRestoreMenuItem()
        {
            ProUI.NormalMenuItem itemRS = new ProUI.NormalMenuItem();
            itemRS.Header = MENUITEM_RESTOREDB;
            itemRS.Click += new RoutedEventHandler(MenuItemDBRestore_Click);

            // Fileにアイテム追加
            this._mainWnd.MenuItemFile.Items.Add(itemRS);
        }

        /// <summary>
        /// Exit縦メニューを追加します.
        /// </summary>
        private void SetExitMenuItem()
        {
            ProUI.NormalMenuItem Exit = new ProUI.NormalMenuItem();
            Exit.Header = MENUITEM_EXIT;
            Exit.Click += new RoutedEventHandler(MenuItemExit_Click);
            this._mainWnd.MenuItemFile.Items.Add(Exit);
        }

        /// <summary>
        /// Versionダイアログ表示縦メニューを追加します.
        /// </summary>
        private void SetVersionInfoMenuItem()
        {
            ProUI.NormalMenuItem Version = new ProUI.NormalMenuItem();
            Version.Header = MENUITEM_VERSION_INFORMATION;
            Version.Click += new RoutedEventHandler(MenuItemVersion_Click);
            this._mainWnd.MenuItemHelp.Items.Add(Version);
        }

        /// <summary>
        /// Settingダイアログ表示縦メニューを追加します.
        /// </summary>
        private void SetSettingMenuItem()
        {
            ProUI.NormalMenuItem itemSetting = new ProUI.NormalMenuItem();
            itemSetting.Header = MENUITEM_SETTING;
            itemSetting.Click += new RoutedEventHandler(MenuItemSetting_Click);

            // Checks only the direct NormalMenuItem children of Tool, comparing header text. The
            // first match receives Setting; if none matches, a new submenu with the maintenance
            // header is created to hold it.
            bool isFind = false;
            foreach(var item in this._mainWnd.MenuItemTool.Items)
            {
                if (item is ProUI.NormalMenuItem menu)
                {
                    if (menu.Header.ToString() == this.MENUITEM_MAINTENAMCE)
                    {
                        menu.Items.Add(itemSetting);
                        isFind = true;
                        break;
                    }
                }
            }
            if (!isFind)
            {
                ProUI.NormalMenuItem menu_dbmainte = new ProUI.NormalMenuItem();
                menu_dbmainte.Header = this.MENUITEM_MAINTENAMCE;
                menu_dbmainte.Items.Add(itemSetting);

                this._mainWnd.MenuItemTool.Items.Add(menu_dbmainte);
            }
        }

        /// <summary>
        /// Helpファイル表示縦メニューを追加します.
        /// </summary>
        private void SetHelpFileDailogMenuItem()
        {

            ProUI.NormalMenuItem Help = new ProUI.NormalMenuItem();
            Help.Header = MENUITEM_HELP;
            Help.Click += new RoutedEventHandler(MenuItemHelp_Click);
            this._mainWnd.MenuItemHelp.Items.Add(Help);
        }
        #endregion

        #region イベント
        /// <summary>
        /// サーバー側の接続完了
        /// </summary>
        /// <param name="ar"></param>
        private void OnClientConnected(IAsyncResult ar)
        {
        }

        /// <summary>
        /// クライアントが来るまで待つためのスレッド
        /// </summary>
        private void WaitConnectThreadMethod()
        {
            try
            {
                // The callback does nothing. Completion is detected by waiting on AsyncWaitHandle
                // for up to _WaitConnectTimeout milliseconds. On a timeout EndWaitForConnection is
                // not called and the pipe stays unconnected, which WaitConnect reports as false.
                IAsyncResult action = _PipeServer.BeginWaitForConnection(new AsyncCallback(OnClientConnected), _PipeServer);
                if (action.AsyncWaitHandle.WaitOne(_WaitConnectTimeout))
                {
                    _PipeServer.EndWaitForConnection(action);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged here; the caller learns the result from IsConnected.
                SxSDebugLog.WriteLine(ex.ToString(), ex.ToString());
            }
        }

        /// <summary>
        /// クライアントが来るまで待つ
        /// </summary>
        /// <returns></returns>
        private bool WaitConnect(NamedPipeServerStream srever, int timeout)
        {
            // These fields are the only way the values reach WaitConnectThreadMethod, and each
            // call overwrites them.
            _PipeServer = srever;
            _WaitConnectTimeout = timeout;

            try
            {
                _WaitConnectThread = new Thread(new ThreadStart(WaitConnectThreadMethod));
                _WaitConnectThread.IsBackground = true;
                _WaitConnectThread.Start();
                // Join blocks the calling thread until the worker finishes, which takes at most
                // about the timeout. The wait is therefore not asynchronous for the caller.
                // Because the thread is a background thread, it does not keep the process alive.
                _WaitConnectThread.Join();
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine(ex.ToString(), ex.ToString());
                return false;
            }

            // True only if a client connected within the timeout.
            return srever.IsConnected;
        }

        /// <summary>
        /// 該当の処理を行うアプリケーションを起動する
        /// </summary>
        private bool StartProcessForDB(in App.ProcessKind kind, in string path)
        {
            App app = Application.Current as App;
            try
            {
                // The pipe name comes from App. This server allows one instance, only sends, and
                // uses message mode with asynchronous options.
                using (NamedPipeServerStream namedPipeServer = new NamedPipeServerStream(app.PipeName, PipeDirection.Out, 1, PipeTransmissionMode.Message, PipeOptions.Asynchronous))
                {
                    string processPath = System.Windows.Forms.Application.ExecutablePath;
                    using (Process process = new Process())
                    {
                        process.StartInfo.UseShellExecute = false;

                        process.StartInfo.FileName = processPath;
                        // Starts the same executable with /Show. The handoff counts as a success
                        // only if the new process connects within 60000 ms, which is one minute.
                        process.StartInfo.Arguments = "/Show";

                        process.Start();

                        // プロセスが来るまで待つ
                        if(WaitConnect(namedPipeServer, 60000) == false)
                        {
                            SxSDebugLog.WriteLine("NamedPipeServerStream not connect", "NamedPipeServerStream not connect");
                            return false;
                        }

                        using (StreamWriter writer = new StreamWriter(namedPipeServer))
                        {
                            writer.AutoFlush = true;
                            int processId = Process.GetCurrentProcess().Id;
                            // Three lines are sent in this order: this process's id, the job kind
                            // string and the path. AutoFlush sends each line at once, and
                            // disposing the writer also closes the pipe stream.
                            writer.WriteLine(processId);
                            writer.WriteLine(App.GetKindString(kind));
                            writer.WriteLine(path);
                        }

                        // プロセスが存在しているか
                        if(process.HasExited)
                        {
                            // Checked after the job has been sent. If the child has already
                            // exited, the method reports failure and this instance keeps running.
                            SxSDebugLog.WriteLine("Process has exited", "Process has exited");
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // タイムアウトによる例外とかくるかも
                SxSDebugLog.WriteLine(ex.ToString(), ex.GetType().ToString());
                // Any exception, from the pipe or from Process.Start for example, returns false
                // and this instance stays open.
                return false;
            }

            // Reached only after a full handoff. Disposing the Process object above does not stop
            // the started process, which outlives this shutdown.
            Application.Current.Shutdown();
            return true;
        }
        #endregion

        #region DBバックアップ
        /// <summary>DBバックアップのクリックイベント.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void MenuItemDBBackup_Click(object sender, RoutedEventArgs e)
        {
            // Only an explicit true from the confirmation box continues. Declining here, or
            // cancelling the save dialog, changes nothing.
            if (SxSMessageBox.Show(MENUITEM_BACKUPDB, CONFIRM_MSG_BACKUPDB, SxSMessageBox.SxSMessageBoxButton.BOTH, SxSMessageBox.SxSMessageIcon.WARNING) != true)
            {
                return;
            }

            // ファイル名はyymmdd-hhmmssにしとく
            DateTime now = DateTime.Now;
            // The default name is MMUDB_ followed by a two-digit year, month and day, a hyphen,
            // then 24-hour hours, minutes and seconds of the local time.
            string fileName = "MMUDB_" + now.ToString("yyMMdd-HHmmss") + ".zip";

            // ここで保存先を選択して、選択したパサスのフルパスネームを期待する
            string selectedPath = null;
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.FileName = fileName;
            dialog.DefaultExt = ".zip";
            dialog.Filter = "ZIP Archive File|*.zip";
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            // The chosen path is only sent to the new instance; this instance writes nothing to
            // it.
            selectedPath = dialog.FileName;

            // リスタートして処理
            if(StartProcessForDB(App.ProcessKind.DBBackup, selectedPath))
            {
                SxSDebugLog.WriteLine("MMU Restart succeed for Backup DB", "MMU Restart succeed for Backup DB");
            }
            else
            {
                SxSDebugLog.WriteLine("MMU Restart failed for Backup DB", "MMU Restart failed for Backup DB");
                // On failure this instance stays open and shows the restart error.
                SxSMessageBox.Show(MENUITEM_BACKUPDB, this.ERR_MSG_RESTART_BACKUPDB,
                    SxSMessageBox.SxSMessageBoxButton.OK, SxSMessageBox.SxSMessageIcon.WARNING);
            }
        }
        #endregion

        #region DBリストア
        /// <summary>DBリストアのクリックイベント.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void MenuItemDBRestore_Click(object sender, RoutedEventArgs e)
        {
            // As with backup, anything other than an explicit true stops here before a file is
            // chosen.
            if (SxSMessageBox.Show(MENUITEM_RESTOREDB, CONFIRM_MSG_RESTOREDB, SxSMessageBox.SxSMessageBoxButton.BOTH, SxSMessageBox.SxSMessageIcon.WARNING) != true)
            {
                return;
            }

            // ここでファイルを選択して(Obj1)、Obj1のフルパスネームを期待する
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "ZIP Archive File|*.zip";
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            string path = dialog.FileName;

            string tempPath = null;
            bool bDeleteTempPath = true;
            try
            {
                // ZIPのチェックと展開をテンポラリに対して行う
                if (DBTransport.ZipCheck(path, out tempPath) != true)
                {
                    SxSDebugLog.WriteLine("Check ZIP failed", "Check ZIP failed");
                    SxSMessageBox.Show(MENUITEM_RESTOREDB, this.ERR_MSG_INVALID_RESTOREDB,
                        SxSMessageBox.SxSMessageBoxButton.OK, SxSMessageBox.SxSMessageIcon.WARNING);
                    return;
                }

                if (StartProcessForDB(App.ProcessKind.DBRestore, tempPath))
                {
                    // The folder's path was sent to the started process, so it must survive this
                    // method.
                    bDeleteTempPath = false;
                    SxSDebugLog.WriteLine("MMU Restart succeed for Restore DB", "MMU Restart succeed for Restore DB");
                    return;
                }
                else
                {
                    SxSDebugLog.WriteLine("MMU Restart failed for Restore DB", "MMU Restart failed for Restore DB");
                    SxSMessageBox.Show(MENUITEM_RESTOREDB, this.ERR_MSG_RESTART_RESTOREDB,
                        SxSMessageBox.SxSMessageBoxButton.OK, SxSMessageBox.SxSMessageIcon.WARNING);
                }
            }
            finally
            {
                // Runs on every exit path, including a failed ZipCheck that still returned a
                // folder. A null tempPath leaves nothing to delete.
                if (bDeleteTempPath == true && tempPath != null)
                {
                    // 失敗の時はここでテンポラリのフォルダを削除しておく
                    try
                    {
                        // Deletes recursively. A failure is only logged, so the restart error
                        // already shown stays the only message the user sees.
                        System.IO.Directory.Delete(tempPath, true);
                    }
                    catch (Exception ex)
                    {
                        SxSDebugLog.WriteLine(ex.ToString(), ex.ToString());
                    }
                }
            }
        }

        #endregion

        #region Sub-Menuの作成
        /// <summary>アプリケーション終了のクリックイベント.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void MenuItemExit_Click(object sender, RoutedEventArgs e)
        {
            _mainWnd.RemoveWindowClosingEvent();
            NotifyIcon.RemoveAllEvent();

            CancelEventArgs cancelArgs = new CancelEventArgs();
            // Subscribers share one CancelEventArgs, raised inside a NotifyIconLockObject scope as
            // tab changes are. The scope ends before Cancel is read.
            using (new NotifyIconLockObject())
            {
                _mainWnd.RaiseOnWindowClosingEvent(this, cancelArgs);
            }

            if (cancelArgs.Cancel == false)
            {
                // Shuts down only when no subscriber left Cancel set.
                Application.Current.Shutdown();
            }
        }

        /// <summary>Version表示のクリックイベント.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void MenuItemVersion_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from creating or showing the dialog is swallowed, and the main
                // window stays as it was.
                VersionInformationDialog vi = new VersionInformationDialog();
                vi.Owner = _mainWnd;
                vi.ShowDialog();
            }
            catch (Exception) { }
        }

        /// <summary>HelpFile表示のクリックイベント.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void MenuItemHelp_Click(object sender, RoutedEventArgs e)
        {
            // A new WinForms Control with no parent serves as the owner. The file opened is
            // HELPFILE_PATH from the resources.
            System.Windows.Forms.Help.ShowHelp(new System.Windows.Forms.Control(), this.HELPFILE_PATH);
        }


        /// <summary>Setting表示のクリックイベント.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void MenuItemSetting_Click(object sender, RoutedEventArgs e)
        {
            CancelEventArgs cancelArgs = new CancelEventArgs();
            // Subscribers can veto opening the dialog by setting Cancel, in the same pattern as
            // Exit.
            using (new NotifyIconLockObject())
            {
                _mainWnd.RaiseOnSettingDialogOpenEvent(this, cancelArgs);
            }

            if (cancelArgs.Cancel == false)
            {
                // ここで設定ダイアログを表示して、Okなら設定を反映する
                var dlg = new Dialog.SettingDialog(this._mainWnd.MainManager);
                // ShowDialog returns a nullable bool. The settings are applied to the main window
                // only on true, not on false or null.
                bool? result = dlg.ShowDialog();
                if (result.HasValue && result.Value == true)
                {
                    this._mainWnd.ChangeMainWindowSetting();
                }
            }
        }
        #endregion
    }
}
