/*
 * Builds and coordinates the memory-card media screen. The constructor opens the database and the
 * IPC connection, subscribes to drive and media events and restores the saved visibility.
 * Initialize then reads the tab and function lists from settings. It loads each function's
 * UserControl from its DLL by reflection and lays the controls out in single-pane or multi-pane
 * tab pages. It also hands every IFunctions the shared driveList. At runtime, drive add, remove
 * and selection changes update driveList and the media list box, then refresh every loaded
 * function through UpdateControl. DatabaseUpdateProgress runs the database update behind a
 * progress window.
 */
using Microsoft.Win32;
using Sony.MemoryCardManagementUtility.Common;
using Sony.MemoryCardManagementUtility.Lib;
using Sony.MemoryCardManagementUtility.Lib.Progress;
using Sony.MemoryCardManagementUtility.ProUI;
using Sony.MemoryCardManagementUtility.PSZ.Main;
using Sony.MemoryCardManagementUtility.SxS;
using Sony.MemoryCardManagementUtility.SxS.DataManagement;
using Sony.MemoryCardManagementUtility.SxS.Main.Properties;
using Sony.MemoryCardManagementUtility.SxS.SatelliteResource;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Sony.MemoryCardManagementUtility.SxS.Main
{
    /// <summary>
    /// メディア管理共通処理クラス
    /// </summary>
    public class Main : IMainFrame
    {
        #region Public Properties/Events

        /// <summary>
        /// Backing field for IsVisible; it starts false, which decides whether the first assignment
        /// in the constructor writes to settings.
        /// </summary>
        private bool _isVisible;

        public string Name { get; set; }
        /// <summary>
        /// Set once in the constructor from a satellite message.
        /// </summary>
        public string FunctionTitle { get; set; }
        /// <summary>
        /// 表示状態
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                // Settings are written only when the value actually changes. For example, with no
                // stored state the constructor assigns true over the initial false, so true is
                // saved; a stored false produces no write.
                if (_isVisible != value)
                {
                    SxSSettingManager.SetMediaVisibleState( value );
                }
                _isVisible = value;
            }
        }
        /// <summary>
        /// クリア
        /// </summary>
        public void Clear()
        {
            // Functions are refreshed with an empty drive first, so they show no media before the
            // drive data they read is cleared.
            UpdateAllFunctions( string.Empty );
            driveList.Clear();
            mediaChangeLbox.Clear();
            // An empty list box is disabled; AddDriveToList enables it again.
            mediaChangeLbox.ListBoxEnabled = false;
        }
        /// <summary>
        /// 初期化済みか否か
        /// </summary>
        public bool IsInitialized { get; set; }
        /// <summary>
        /// 機能情報<br />
        /// 媒体タイプにより表示をカスタマイズするとき利用する
        /// </summary>
        public List<FunctionData> functionDataList { get; set; }
        /// <summary>
        /// ドライブ管理クラス
        /// </summary>
        public DriveList driveList { get; set; }
        /// <summary>
        /// 装置の状態を返す
        /// </summary>
        public AppFunctionEquipmentState EquipmentState { get; set; }
        /// <summary>
        /// メニュー
        /// </summary>
        public List<KeyValuePair<int, MenuItem>> mediaMainMenuList { get; set; }

        /// <summary>
        /// Signature used by DeleteMediaInfomationEvent, carrying the media name and serial number
        /// that identify a driveList entry.
        /// </summary>
        private delegate void DeleteMediaInfomationEventHandler( string mediaName, string serialNumber );

        //画面更新通知
        private delegate void ReCheckDriveListEventHandler();

        // メディア設定情報更新通知
        public static event ChangeRegistryValueEventHandler ChangeRegistryValueEvent = null;
        // メディア情報編集通知
        public static event EditMediaInformationEventHandler EditMediaInformationEvent = null;
        // データベース更新通知
        public static event UpdateDataSourceEventHandler UpdateDataSourceEvent = null;
        /// <summary>
        /// Instance event whose only subscriber, added in the constructor, is
        /// EventMessgaQueue.HandleMediaEventMessage; AddMessageQueueCallBack invokes it
        /// asynchronously.
        /// </summary>
        public event AddMessageQueueEventHandler msgQueueEvent;

        //SatelliteResource********************************************
        public static SatelliteLibrary SatelliteMessage = new SatelliteLibrary( SxSSatelliteResource.ResourceManager, null );

        /// <summary>
        /// メディア削除時の通知イベント
        /// </summary>
        private static event DeleteMediaInfomationEventHandler DeleteMediaInfomationEvent = null;
        /// <summary>
        /// Static, so ReCheckAllDriveList reaches every Main instance that subscribed
        /// CheckDriveList in its constructor.
        /// </summary>
        private static event ReCheckDriveListEventHandler ReCheckDriveListEvent = null;

        // データベースロード 
        public LoadEventFunction loadEvent { get; set; }

        #endregion


        #region Private Property/Field

        /// <summary> 機能リスト </summary>
        private List<IFunctions> SxSFunctionsList;

        /// <summary> メニュー情報 </summary>
        private MediaMainMenuItemFactory mItemFactory;

        /// <summary> 各タブに対応した機能の配置情報 </summary>
        private List<TabItemHeight30NoBackgroundVariableWith> tabItemList;

        /// <summary> 
        /// 複数ペイン表示時の境界線の値<br />
        /// 機能一覧表示ボタンの機能IDを10000番台に振ることで利用する
        /// </summary>
        private const int ID_AREA_BORDER_NUM = 10000;

        /// <summary>
        /// Grid column used for the drive-list pane in the multi-pane layout.
        /// </summary>
        private const int COLUMN_INDEX_LEFT = 0;

        /// <summary>
        /// Grid column used for the start-page pane in the multi-pane layout.
        /// </summary>
        private const int COLUMN_INDEX_RIGHT = 2;

        /// <summary>
        /// List box of attached drives; it is shared with the left pane of multi-pane tabs and
        /// drives which drive the functions display.
        /// </summary>
        private MediaChangeListBox mediaChangeLbox;

        /// <summary>
        /// Filled by GetSatteliteMessage in the constructor and shown when a function DLL cannot be
        /// loaded.
        /// </summary>
        private string MSG_FAIL_TO_READ_DLL;

        private string APPLICATION_TITLE;
        #endregion


        #region Public Method

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Main()
        {

            // Cleared before DataBaseInitialise, which assigns it only in database read mode.
            this.loadEvent = null;

            ////データベースロード
            DataBaseInitialise();

            //サーバー接続確立
            IPCClientSetting();

            this.IsInitialized = false;
            // Messages are loaded early so that CreateTabPage's error box has its title and text.
            GetSatteliteMessage();
            this.functionDataList = new List<FunctionData>();
            // Filled by CreateTabPage during Initialize; until then every loop over it does
            // nothing.
            this.SxSFunctionsList = new List<IFunctions>();
            this.mediaMainMenuList = new List<KeyValuePair<int, System.Windows.Controls.MenuItem>>();
            driveList = new DriveList();
            // Subscribing this handler lets AddMessageQueueCallBack drain media events through
            // msgQueueEvent.
            this.mediaChangeLbox = new MediaChangeListBox();
            // メディアの変更イベントをイベントキューに追加
            msgQueueEvent += new AddMessageQueueEventHandler( EventMessgaQueue.HandleMediaEventMessage );

            // ドライブ監視
            DriveChecker.Initialize( this );

            // メディアの更新通知
            ReCheckDriveListEvent += new ReCheckDriveListEventHandler( CheckDriveList );


            // DriveChecker.Initialize must run first, because DriveCheckInstance takes
            // DriveChecker.Instance.
            EquipmentState = new AppFunctionEquipmentState();
            EquipmentState.IsResident = true;
            EquipmentState.ShowNotifyIcon = true;
            EquipmentState.DriveCheckInstance = (AbstractDriveCheck)DriveChecker.Instance;
            FunctionTitle = SatelliteMessage.GetMessage( "NormalMsg_00_0000_000D" );

            bool? state = SxSSettingManager.GetMediaVisibleState();

            // A missing stored state defaults to visible.
            IsVisible = state.HasValue ? state.Value : true;
        }

        /// <summary>
        /// 初期化処理<br />
        /// 各機能のコントロールを生成し、各コントロール間で依存する値を渡す
        /// </summary>
        /// <param name="MediaName">メディア名</param>
        public void Initialize( string MediaName )
        {
            // Recreated on every call, so tab pages from an earlier Initialize are not kept.
            this.tabItemList = new List<TabItemHeight30NoBackgroundVariableWith>();
            this.Name = MediaName;
            // The number of tabs comes from settings, and each tab name must have a header key in
            // GetTabTitleMessgeKeys.
            string[] mediaTabs = SxSSettingManager.GetMediaTabList(); // 個数は変動する
            // タブ、機能リストを回す
            // タブ作成
            var tabCaption = GetTabTitleMessgeKeys( mediaTabs );

            //アプリケーションメニューの作成
            mItemFactory = new MediaMainMenuItemFactory();
            //メディア情報表示機能は、ユーザー機能なので設置
            mediaMainMenuList.Add( new KeyValuePair<int, MenuItem>( 1, (MenuItem)mItemFactory.BootCardReaderViewer() ) );
            //CSV出力はサービス機能なので設置　
            mediaMainMenuList.Add( new KeyValuePair<int, MenuItem>( 0, (MenuItem)mItemFactory.CreateExportCSVMenuItem() ) );
            // The order of the menu list is fixed: viewer, then CSV export, then each function's
            // own menu added by CreateTabPage inside this loop, then FW update last. The int key
            // is 1 for user items and 0 for service items.
            foreach( string tabStr in mediaTabs )
            {
                // The tab name doubles as the settings key used by GetFunctionInfo, and its header
                // is looked up through the caption key mapped to it.
                var tab = new TabItemHeight30NoBackgroundVariableWith() { Header = SatelliteMessage.GetMessage( tabCaption[tabStr] ), Name = tabStr };
                // 機能が属するタブページを作成する
                CreateTabPage( tab );
                // GetAllFunctionsFunctionInfo and SetAllFunctionsReferenceToDriveList must run
                // after this loop, because CreateTabPage is what fills SxSFunctionsList.
                this.tabItemList.Add( tab );
            }
            //FWアップデート機能はサービス機能なので設置　
            mediaMainMenuList.Add( new KeyValuePair<int, MenuItem>( 1, (MenuItem)mItemFactory.CreateFWUpdateMenuItem() ) );
            // メディアの機能情報を取得する
            GetAllFunctionsFunctionInfo();
            // 各機能に`driveList'変数の参照を渡す
            SetAllFunctionsReferenceToDriveList();

            // 選択ドライブ変更通知）
            mediaChangeLbox.SelectedIndexChange += new System.Windows.Controls.SelectionChangedEventHandler( ChangeDriveListBox );

            // メディア情報削除通知
            DeleteMediaInfomationEvent += new DeleteMediaInfomationEventHandler( RemoveDriveFromList );
            // Set last, so GetTabItemList returns null until every tab page has been built.
            this.IsInitialized = true;
        }

        /// <summary>
        /// TabItemのリストを返す
        /// </summary>
        public List<TabItemHeight30NoBackgroundVariableWith> GetTabItemList()
        {
            // Returns null before Initialize completes, so callers must handle a missing list.
            if( this.IsInitialized )
            {
                return this.tabItemList;
            }
            return null;
        }
        #endregion

        #region Static Method

        /// <summary>
        /// Each Raise method below is static and first checks for subscribers, so raising with
        /// nobody subscribed does nothing.
        /// </summary>
        public static void RaiseChangedRegistryValueEvent()
        {
            if( ChangeRegistryValueEvent != null )
            {
                ChangeRegistryValueEvent();
            }
        }

        public static void RaiseEditMediaInformationEvent( string currentMediaName, string updateMediaName )
        {
            if( EditMediaInformationEvent != null )
            {
                EditMediaInformationEvent( currentMediaName, updateMediaName );
            }
        }

        /// <summary>
        /// Reaches RemoveDriveFromList(string, string) once Initialize has subscribed it.
        /// </summary>
        public static void RaiseDeleteMediaInformation( string MediaName, string SerialNumber )
        {
            if( DeleteMediaInfomationEvent != null )
            {
                DeleteMediaInfomationEvent( MediaName, SerialNumber );
            }
        }

        /// <summary>
        /// データベース更新通知
        /// </summary>
        public static void RaiseUpdateDaraSourceEvent()
        {
            if( UpdateDataSourceEvent != null )
            {
                UpdateDataSourceEvent();
            }
        }

        /// <summary>
        /// すべてのドライブを再チェックする
        /// </summary>
        public static void ReCheckAllDriveList()
        {
            if( ReCheckDriveListEvent != null )
            {
                ReCheckDriveListEvent();
            }
        }
        #endregion
        #region Private/Protected Method

        /// <summary>
        /// Keeps driveList and the list box in step: the drive is keyed by the pair of media name
        /// and serial number, and the list box shows the drive with its media name.
        /// </summary>
        public void AddDriveToList( string drive, KeyValuePair<string, string> mediaId )
        {
            this.driveList.Add( drive, mediaId );

            this.mediaChangeLbox.Add( new MediaChangeListItem( drive, mediaId.Key ) );
            this.mediaChangeLbox.ListBoxEnabled = true;
        }

        public void AddMessageQueueCallBack( IAsyncResult result )
        {
            // The delegate itself was passed as AsyncState, so the callback can call EndInvoke on
            // it and get the SxSMediaEventArgs it produced; a null result adds nothing.
            SxSMediaEventArgs ret = (SxSMediaEventArgs)( (AddMessageQueueEventHandler)result.AsyncState ).EndInvoke( result );
            if( ret != null )
            {
                using( SxSDataManagement dataManagement = new SxSDataManagement() )
                {
                    // The drive is opened again and its serial compared with the one in the event.
                    // The drive is listed only if the media now present is still the one the event
                    // described.
                    if( dataManagement.OpenSxSDrive( ret.message.Value ) )
                    {
                        if( ( ret.message.Value != null ) && ( ret.mediaInfomation != null ) && ( ret.mediaInfomation.Info.SerialNumberEx == dataManagement.SystemInformaion.SerialNumberEx ) )
                        {
                            AddDriveToList( ret.message.Value, new KeyValuePair<string, string>( ret.mediaInfomation.Data.Name, ret.mediaInfomation.Info.SerialNumberEx ) );
                        }
                    }
                }
            }
            // The callback schedules itself again while events remain, so the queue drains one
            // event per asynchronous call.
            if( EventMessgaQueue.IsNotEmpty )
            {
                this.msgQueueEvent.BeginInvoke( new AsyncCallback( this.AddMessageQueueCallBack ), this.msgQueueEvent );
            }
        }

        /// <summary>
        /// Tags the page with the media name and builds its controls from this tab's function
        /// entries. It keys them by numeric id in a SortedDictionary so panes get controls in
        /// ascending id order, then picks the layout.
        /// </summary>
        private void CreateTabPage( TabItemHeight30NoBackgroundVariableWith page )
        {
            page.Tag = this.Name;

            // タブページに属している機能一覧情報を取得する
            List<string> functionInfo = GetFunctionInfo( page.Name );

            SortedDictionary<int, UserControl> instanceDictonary = new SortedDictionary<int, UserControl>();

            bool isMultiPain = false;
            foreach( var functionStr in functionInfo )
            {
                // Null entries from settings are skipped.
                if( functionStr == null ) { continue; }
                // Each entry is split on the separator from settings into id, class, DLL name and
                // so on, read by the index settings below.
                var functionData = functionStr.Split( Settings.Default.SeperateChar );
                UserControl instance;
                int currentId;
                try
                {
                    // かならずId、機能メソッド、Dll、機能名がセットで格納されている
                    currentId = Int32.Parse( functionData[Settings.Default.IndexFunctionName] );
                    // 10000以上番台はリストボックス、ページ切替ボタンのある面を使いたい機能とする
                    if( currentId > ID_AREA_BORDER_NUM )
                    {
                        // The flag is set before the DLL is loaded, so an id above 10000 makes the
                        // page multi-pane even if its own control then fails to load.
                        isMultiPain = true;
                    }
                    instance = (UserControl)GetControl( functionData[Settings.Default.IndexFunctionDLLName], functionData[Settings.Default.IndexFunctionClass] );
                    instanceDictonary.Add( currentId, instance );
                }
                catch( Exception ex )
                {
                    SxSDebugLog.WriteLine( this.ToString() + ".CreateTabPage]Fail to load Dll's registory info : " + functionStr );
                    SxSDebugLog.WriteLine( ex.ToString() );
                    SxSErrorMessageBox.Show( null, APPLICATION_TITLE, MSG_FAIL_TO_READ_DLL, "9002" );
                    continue;
                }
                // Controls that are not IFunctions or have no functionData are dropped from the
                // page; the rest join SxSFunctionsList and contribute their menu item when it has
                // one.
                IFunctions newobj = instance as IFunctions;
                if( ( newobj != null ) && ( newobj.functionData != null ) )
                {
                    SxSFunctionsList.Add( newobj );
                    if( newobj.functionData.menu.Value != null )
                    {
                        this.mediaMainMenuList.Add( newobj.functionData.menu );
                    }
                }
                else
                {
                    instanceDictonary.Remove( currentId );
                }
            }
            // 複数面かどうか
            if( isMultiPain )
            {
                SetMultiPain( page, instanceDictonary );
            }
            else
            {
                SetSinglePain( page, instanceDictonary );
            }
            // Focusing the tab refreshes the menu enabled state for this media.
            page.GotFocus += new RoutedEventHandler( this.TabPage_GotFocus );
        }

        /// <summary>
        /// 複数ペインの機能をセットする
        /// </summary>
        private void SetMultiPain( TabItem item, SortedDictionary<int, UserControl> instanceDictonary )
        {
            // The left pane hosts the shared drive list box with the ordinary functions; the right
            // pane hosts the page-switching controls.
            WithDriveListPanel multiPainbasePanelLeft = new WithDriveListPanel( this.mediaChangeLbox );

            WithStartPagePanel multiPainbasePanelRight = new WithStartPagePanel();

            foreach( KeyValuePair<int, UserControl> page in instanceDictonary )
            {
                // Ids below 10000 go left and all others go right, so id 10000 itself lands on the
                // right. Entries arrive in ascending id order.
                if( page.Key < ID_AREA_BORDER_NUM )
                {
                    multiPainbasePanelLeft.Add( page.Value );
                }
                else
                {
                    multiPainbasePanelRight.Add( page.Value );
                }
            }
            MultiPainBasePanel basePanel = new MultiPainBasePanel();
            Grid.SetColumn( multiPainbasePanelLeft, 0 );
            Grid.SetRow( multiPainbasePanelLeft, 0 );
            Grid.SetColumn( multiPainbasePanelRight, 2 );
            Grid.SetRow( multiPainbasePanelRight, 0 );
            basePanel.Add( multiPainbasePanelLeft );
            basePanel.Add( multiPainbasePanelRight );
            item.Content = basePanel;
            try
            {
                // Restores the function shown last time. For example, a stored index of 2 with 3
                // buttons shows function 2, while an index of 5 falls back to the default view.
                int lastSelectedIndex = SxSSettingManager.GetLastSelectedFunctionIndex();
                // 前回起動時の選択機能を選択する
                if( lastSelectedIndex <= multiPainbasePanelRight.ButtonCount )
                {
                    multiPainbasePanelRight.ShowFunctionView( lastSelectedIndex );
                }
                else
                {
                    multiPainbasePanelRight.ShowFunctionView();
                }
            }
            catch( Exception ex )
            {
                // A failure here is only logged; the page stays built without a selected function.
                SxSDebugLog.WriteLine( this.ToString() + ".SetMultiPain ] Fail to show last selected function view." );
                SxSDebugLog.WriteLine( ex.ToString() );
            }
        }

        /// <summary>
        /// 単一ペインの機能をセットする
        /// </summary>
        private void SetSinglePain( TabItem item, SortedDictionary<int, UserControl> instanceDictonary )
        {
            // Adds every control to one panel in ascending id order.
            SinglePainBasePanel singlePainbasePanel = new SinglePainBasePanel();
            foreach( var singlePainPage in instanceDictonary )
            {
                singlePainbasePanel.Add( singlePainPage.Value );
            }
            item.Content = singlePainbasePanel;
        }

        /// <summary>
        /// メディアのすべての機能の機能情報を取得する
        /// </summary>
        private void GetAllFunctionsFunctionInfo()
        {
            if( SxSFunctionsList != null )
            {
                foreach( var item in SxSFunctionsList )
                {
                    // Collects each loaded function's functionData, in the same order as
                    // SxSFunctionsList.
                    this.functionDataList.Add( item.functionData );
                }
            }
        }

        /// <summary>
        /// ドライブリストの参照をすべての機能に渡す
        /// </summary>
        private void SetAllFunctionsReferenceToDriveList()
        {
            if( SxSFunctionsList != null )
            {
                foreach( var item in SxSFunctionsList )
                {
                    // Every function shares the one DriveList instance, so additions and removals
                    // made here are seen by all functions.
                    item.driveList = this.driveList;
                }
            }
        }

        /// <summary>
        /// すべての機能の表示を更新する
        /// </summary>
        /// <param name="drive">対象ドライブ</param>
        private void UpdateAllFunctions( string drive )
        {
            if( SxSFunctionsList != null )
            {
                foreach( var item in SxSFunctionsList )
                {
                    // Every loaded function gets the same drive; an empty string means no drive is
                    // selected.
                    item.UpdateControl( drive );
                }
            }
        }

        /// <summary>
        /// タブ名からタブのキャプション用メッセージのキーを取得する
        /// </summary>
        private Dictionary<string, string> GetTabTitleMessgeKeys( string[] mediaTabs )
        {
            // Pairs the i-th tab name with the i-th header key. It needs mediaTabs to have at
            // least as many entries as the header array, and a repeated tab name makes
            // Dictionary.Add throw.
            var ret = new Dictionary<string, string>();
            string[] mTabHeaderKeyArray = SxSSettingManager.GetTabHeaderArray();
            for( int i = 0; i < mTabHeaderKeyArray.Length; ++i )
            {
                ret.Add( mediaTabs[i], mTabHeaderKeyArray[i] );
            }
            return ret;
        }

        /// <summary>
        /// 機能情報を取得する
        /// </summary>
        /// <param name="tabPageTitle">機能が属するタブ名</param>
        /// <returns>機能リスト</returns>
        private List<string> GetFunctionInfo( string tabPageTitle )
        {
            // Returns one entry per function title under the tab, in settings order; missing
            // entries come back as null and CreateTabPage skips them.
            string[] functionNames = SxSSettingManager.GetFuctionTitleArray( tabPageTitle );
            List<string> ret = new List<string>();
            foreach( var item in functionNames )
            {
                string functionInfo = SxSSettingManager.GetFunctionInformation( tabPageTitle, item );
                ret.Add( functionInfo );
            }
            return ret;
        }

        /// <summary>
        /// ドライブの再チェック＆表示更新
        /// </summary>
        private void CheckDriveList()
        {
            // Rechecks all media first, then refreshes functions only if a drive is still
            // selected.
            AbstractDriveCheck.ReCheckAllMedia();

            MediaChangeListItem item = this.mediaChangeLbox.GetSelectedItem();
            if( item != null )
            {
                UpdateAllFunctions( item.Drive );
            }

        }

        /// <summary>
        /// Loads the assembly from the DLL path and creates the named class with its parameterless
        /// constructor; if the type is not found, Activator.CreateInstance gets null and throws,
        /// which CreateTabPage catches.
        /// </summary>
        private Object GetControl( string loadDllFileName, string loadClassType )
        {
            AssemblyName nm = new AssemblyName();
            nm.CodeBase = loadDllFileName;
            Assembly clModuleAssembly = Assembly.Load( nm );
            return Activator.CreateInstance( clModuleAssembly.GetType( loadClassType ) );
        }

        /// <summary>
        /// 対象ツール選択変更処理
        /// </summary>
        internal void ChangeDriveListBox( object sender, EventArgs e )
        {
            MediaChangeListItem item = this.mediaChangeLbox.GetSelectedItem();

            // With no selection, functions are cleared by passing an empty drive.
            if( item == null )
            {
                UpdateAllFunctions( string.Empty );
                return;
            }

            UpdateAllFunctions( item.Drive );
        }

        /// <summary>
        /// メディアの削除通知
        /// </summary>
        private void RemoveDriveFromList( string mediaName, string serialNumber )
        {
            // Finds the drive holding this media by its name and serial pair; if none is listed,
            // nothing is removed.
            string driveName = this.driveList.GetDriveName( new KeyValuePair<string, string>( mediaName, serialNumber ) );
            if( driveName == null )
            {
                //何もしない
                return;
            }
            RemoveDriveFromList( driveName );
        }

        public void RemoveDriveFromList( string drive )
        {
            this.driveList.Remove( drive );

            // If the removed drive was selected, selection moves to the first remaining drive, or
            // the box is disabled when none remain. Otherwise only the row is removed.
            if( mediaChangeLbox.IsSelected( drive ) )
            {
                mediaChangeLbox.Remove( drive );

                if( mediaChangeLbox.Count() != 0 )
                {
                    mediaChangeLbox.SetSelectedIndex( 0 );
                }
                else
                {
                    mediaChangeLbox.ListBoxEnabled = false;
                }
            }
            else
            {
                mediaChangeLbox.Remove( drive );
            }
        }

        /// <summary>
        /// タブが選択されたときイベント
        /// </summary>
        private void TabPage_GotFocus( object sender, RoutedEventArgs e )
        {
            // メニュー項目有効無効処理
            MainWindow.ChangeMenuItemEnabled( this.Name, true );
        }

        /// <summary>
        /// Caches the DLL-load error text and application title used by CreateTabPage.
        /// </summary>
        private void GetSatteliteMessage()
        {
            MSG_FAIL_TO_READ_DLL = SatelliteMessage.GetMessage( "ErrorMsg_01_0000_000A" );
            APPLICATION_TITLE = SatelliteMessage.GetMessage( "NormalMsg_00_0000_0000" );
        }

        public void DataBaseInitialise()
        {
            // Initialise reports the database mode back through dbcode.
            int dbcode = 0;
            if( !DataManagementLib.Initialise( ref dbcode, false ) )
            {
                // Failure throws out of the constructor, so no Main is created without a database.
                throw new Exception();
            }
            else
            {
                if( DataManagementLib.DatabaseMode.Read == (DataManagementLib.DatabaseMode)dbcode )
                {
                    // Only read mode sets loadEvent, so the update path in WindowsLoadEvent runs
                    // only in that mode.
                    this.loadEvent = WindowsLoadEvent;
                }
            }
        }

        private void IPCClientSetting()
        {
            // A failed IPC setup also aborts the constructor.
            if( !DataManagementLib.IPCClientSetting() )
            {
                throw new Exception();
            }
        }

        public bool WindowsLoadEvent()
        {
            return this.DataBaseUpdate();
        }

        /// <summary>
        /// Shows a notice, backs the database up to CSV, shows a second notice, then runs
        /// DatabaseUpdateProgress in a modal progress window. Any exception along the way makes the
        /// result false.
        /// </summary>
        public bool DataBaseUpdate()
        {
            bool IsSuccessBackUp = true;
            bool IsFinish = true;
            DatabaseUpdateProgress dbProgress = null;

            try
            {
                SxSMessageBox.Show(
                            SatelliteMessage.GetMessage( "NormalMsg_01_0000_002D" ),
                            SatelliteMessage.GetMessage( "NormalMsg_01_0000_002E" ),
                            SxSMessageBox.SxSMessageBoxButton.OK, SxSMessageBox.SxSMessageIcon.Information );


                //データベースバックアップ
                IsSuccessBackUp = MediaInfoExport.ExportCSV( MediaInfoExport.ExportData.Backup );
                // A failed backup skips the update entirely; dbProgress stays null, so the method
                // returns false.
                if( IsSuccessBackUp == false )
                {
                    throw new Exception();
                }
                SxSMessageBox.Show(
                            SatelliteMessage.GetMessage( "NormalMsg_01_0000_002D" ),
                            SatelliteMessage.GetMessage( "NormalMsg_01_0000_002F" ),
                            SxSMessageBox.SxSMessageBoxButton.OK, SxSMessageBox.SxSMessageIcon.Information );


                dbProgress = new DatabaseUpdateProgress();
                try
                {

                    // The progress window is modal over the main window, and its cancel button is
                    // collapsed.
                    ProgressiveWindow pw = new ProgressiveWindow( dbProgress );
                    pw.Owner = System.Windows.Application.Current.MainWindow;
                    pw.Title = SatelliteMessage.GetMessage( "NormalMsg_01_0000_002D" );
                    pw.CancelMessage = SatelliteMessage.GetMessage( "ErrorMsg_01_0000_000C" );
                    pw.UnknownErrorMessage = SatelliteMessage.GetMessage( "ErrorMsg_01_0000_000D" );
                    pw.CancelButtonMessage = SatelliteMessage.GetMessage( "NormalMsg_00_0000_000A" );
                    pw.CancelErrorCode = "3100";
                    pw.UnknownErrorCode = "3100";
                    pw.CancelButtonVisibility = Visibility.Collapsed;

                    pw.Start();
                    pw.ShowDialog();
                }
                catch( Exception ex )
                {
                    throw ex;
                }

                // The worker marks errors in its own flag, so a failed update is turned into an
                // exception here after the window closes.
                if( dbProgress.isErrored() )
                {
                    throw new Exception();
                }
            }
            catch( Exception )
            {
                SxSDebugLog.WriteLine( "Databesu update error", "Database update error" );
                IsFinish = false;
            }

            if( dbProgress != null )
            {
                // A run that finished without error still returns false if it was cancelled. For
                // example, no error but cancelled gives false, while no error and not cancelled
                // gives true.
                IsFinish = ( IsFinish == true ) ? !dbProgress.isCanceled() : IsFinish;
            }

            return IsFinish;


        }

        #endregion



    }

    /// <summary>
    /// Progress job for the database update. Run passes ProgressUpdate and isCanceled to the
    /// library, which reports progress and polls for cancellation through them. Cancel, isCanceled,
    /// isErrored and ProgressUpdate all lock on this instance.
    /// </summary>
    public class DatabaseUpdateProgress : IProgressive, ICancelable
    {
        public string FinishedMessage { get; set; }

        public string ErrorMessage { get; set; }

        public string RunningMessage { get; set; }

        /// <summary>
        /// Callbacks assigned by the caller; Cancel sets all three to null.
        /// </summary>
        public OnErrorCallBack OnError { get; set; }

        public OnFinishCallBack OnFinish { get; set; }

        public OnProgressCallBack OnProgress { get; set; }

        private bool _isCanceled;

        private bool _isErrored;

        public DatabaseUpdateProgress()
        {
            this.FinishedMessage = "";
            this.ErrorMessage = "";
            this.RunningMessage = "";
            this._isCanceled = false;
            this._isErrored = false;
        }

        public long GetTotalTaskSize()
        {
            // The library's task size, used as the total for progress.
            return (long)DataManagementLib.DatabseUpdateTaskSize;
        }

        public void Run()
        {
            try
            {
                DataManagementLib.DatabaseUpdateInformaion data = new DataManagementLib.DatabaseUpdateInformaion();
                data.NoDataString = Main.SatelliteMessage.GetMessage( "NormalMsg_01_FFFF_0000" );
                // Handing over the method, not its current value, lets the library check for
                // cancellation while the update runs.
                data.IsCancel = isCanceled;
                data.ProgressUpdate = ProgressUpdate;

                if( DataManagementLib.DatabaseUpdate( data ) == false )
                {
                    throw new Exception();
                }
                // A cancelled run does not report completion.
                if( isCanceled() == false )
                {
                    OnFinish( Main.SatelliteMessage.GetMessage( "NormalMsg_01_0000_0032" ) );
                }

            }
            catch( Exception )
            {
                // Any failure reports error 3100 and sets the flag that DataBaseUpdate reads after
                // the window closes.
                OnError( Main.SatelliteMessage.GetMessage( "ErrorMsg_01_0000_000D" ), "3100" );
                _isErrored = true;
            }

        }

        public void Cancel()
        {
            // Under the lock, the cancel flag and the cleared callbacks change together, so
            // ProgressUpdate never sees one without the other.
            lock( this )
            {
                _isCanceled = true;
                this.OnError = null;
                this.OnFinish = null;
                this.OnProgress = null;
            }

        }

        public bool isCanceled()
        {
            lock( this )
            {
                return _isCanceled;
            }
        }

        public bool isErrored()
        {
            lock( this )
            {
                return _isErrored;
            }
        }

        public void ProgressUpdate()
        {
            lock( this )
            {
                // Progress is reported only while a callback is set and the job is not cancelled.
                if( ( OnProgress != null ) && ( _isCanceled == false ) )
                {
                    OnProgress( Main.SatelliteMessage.GetMessage( "NormalMsg_01_0000_0031" ) );
                }
            }
        }


    }

}
