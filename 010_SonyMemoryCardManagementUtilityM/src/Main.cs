/*
 * Builds the media management frame. The constructor sets up the drive list box and drive checker
 * and restores the saved visibility. Initialize reads tab names, header keys and per-tab function
 * records from MSSettingManager, loads each function's UserControl by reflection from a DLL and
 * class name, and places the controls in single- or multi-pane panels. Controls that implement
 * IFunctions and carry functionData are kept in MSFunctionList. These controls receive the shared
 * drive list and are told of drive changes through UpdateControl, with an empty string meaning no
 * drive.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Sony.MemoryCardManagementUtility.Common;
using Sony.MemoryCardManagementUtility.ProUI;
using Sony.MemoryCardManagementUtility.MSZ.Main.Dialog;
using System.ComponentModel;
using System.Reflection;


namespace Sony.MemoryCardManagementUtility.MSZ.Main
{
    /// <summary>
    /// PESmain
    /// メディア管理
    /// 各画面の呼び出し（DLL版なら必要だが、今回は必要ない）
    /// </summary>
	/*
	 * Sony_Pro_Mem_SDK_PG_Document_MSZ_SMS_Ver1_0.pdf
	 * ３．３．１．メインフレーム
	 */
	public class Main : IMainFrame
    {
        public const string STR_NO_SUPPORT = "-";
        /// <summary>
        /// Starts false, so a first assignment of true counts as a change and is saved, while a
        /// first assignment of false writes nothing.
        /// </summary>
        private bool _isVisible = false;

        public AppFunctionEquipmentState EquipmentState { get; set; }
        public string Name { get; set; }
 
        public string FunctionTitle { get; set; } //global function title name
        /// <summary>
        /// Writes the setting only on change: assigning true twice stores it once.
        /// </summary>
        public bool IsVisible { get{ return _isVisible; } set { if (_isVisible != value) { MSSettingManager.SetMediaVisibleState(value); } _isVisible = value; } }
        public bool IsInitialized { get; set; }

        /// <summary>
        /// Filled by GetAllFunctionsFunctionInfo in MSFunctionList order.
        /// </summary>
        public List<FunctionData> functionDataList { get; set; }
        public AbstractDriveCheck DriveCheckInstance { get; set; }
        /// <summary>
        /// Holds menu pairs from loaded functions whose MenuItem is not null, in load order.
        /// </summary>
        public List<KeyValuePair<int, MenuItem>> mediaMainMenuList { get; set; }

        /// <summary>
        /// Static, so handlers are shared by every Main instance. The raiser passes one
        /// CancelEventArgs to all handlers, so any Cancel value they set is visible to the sender
        /// after the call.
        /// </summary>
        public static event System.ComponentModel.CancelEventHandler OnDriveListSelectChanging
        {
            add { _OnDriveListSelectChanging += value; }
            remove { _OnDriveListSelectChanging -= value; }
        }
        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        internal static void RaiseOnDriveListSelectChanging(object sender, CancelEventArgs e)
        {
            if (_OnDriveListSelectChanging != null)
                _OnDriveListSelectChanging(sender, e);
        }
        private static event System.ComponentModel.CancelEventHandler _OnDriveListSelectChanging = null;

        public static event System.ComponentModel.CancelEventHandler OnFunctionViewChanging
        {
            add { _OnFunctionViewChanging += value; }
            remove { _OnFunctionViewChanging -= value; }
        }
        internal static void RaiseOnFunctionViewChanging(object sender, CancelEventArgs e)
        {
            if (_OnFunctionViewChanging != null)
                _OnFunctionViewChanging(sender, e);
        }
        private static event System.ComponentModel.CancelEventHandler _OnFunctionViewChanging = null;

        /// <summary>
        /// Nothing is stored here: handlers go straight to Application.Current.SessionEnding, which
        /// requires a running Application.
        /// </summary>
        public static event System.Windows.SessionEndingCancelEventHandler OnApplicationShutdown
        {
            add { System.Windows.Application.Current.SessionEnding += value; }
            remove { System.Windows.Application.Current.SessionEnding -= value; }
        }

        #region --- Public ---

        public LoadEventFunction loadEvent { get; set; }

        /// <summary>
        /// The list box is created before DriveChecker.Initialize receives this object.
        /// EquipmentState then takes the same DriveChecker.Instance as DriveCheckInstance.
        /// </summary>
        public Main()
        {
            loadEvent = null;

            IsInitialized = false;
            functionDataList = new List<FunctionData>();
            MSFunctionList = new List<IFunctions>();
            mediaMainMenuList = new List<KeyValuePair<int, MenuItem>>();
            mediaChangeLbox = new MediaChangeListBox(this);
            // Gives the list box's item source a reference back to the list box itself.
            mediaChangeLbox.ItemSource.SetParentControl(mediaChangeLbox);
            DriveChecker.Initialize(this);
            this.DriveCheckInstance = DriveChecker.Instance;

            EquipmentState = new AppFunctionEquipmentState();
            EquipmentState.IsResident = false;
            EquipmentState.ShowNotifyIcon = false;
            EquipmentState.DriveCheckInstance = (AbstractDriveCheck)DriveChecker.Instance;

            FunctionTitle = Main.SatelliteMessage.GetMessage("NormalMsg_02_FFFF_0014");

            bool? visible = MSSettingManager.GetMediaVisibleState();
            if (visible == null || ((bool)visible))
            {
                // Because _isVisible starts false, this assignment writes true to the settings, so
                // a missing value becomes stored.
                IsVisible = true; //表示設定値がなければ表示する。
            }
            else
            {
                // False equals the initial field value, so nothing is written here.
                IsVisible = false; //表示設定値があり、非表示なら非表示とする。
            }
      }

        /* ● Main処理
         * メディア情報の初期化を行う
         *  引数：MediaName＝メディア名
         */
        public void Initialize(string MediaName)
        {
            // Only the tab list is replaced. MSFunctionList, functionDataList and
            // mediaMainMenuList are not reset, so a second call appends functions again.
            tabItemList = new List<TabItemHeight30NoBackgroundVariableWith>();

            // Name must be set before CreateTabPage, which copies it into each page's Tag.
            this.Name = MediaName;

            //タブページの情報を入手
            string[] titlelist = MSSettingManager.GetMediaTabList();
            Dictionary<string, string> titleMsgKeyPair = GetTabTitleMessgeKeys(titlelist);

            foreach (string tabtitle in titlelist)
            {
                // The header is the localized message for the tab's key, and Name keeps the raw
                // tab name used to look up functions. A tab with no paired key makes the indexer
                // throw KeyNotFoundException.
                TabItemHeight30NoBackgroundVariableWith tab = new TabItemHeight30NoBackgroundVariableWith() { Header = Main.SatelliteMessage.GetMessage(titleMsgKeyPair[tabtitle]), Name = tabtitle };
                CreateTabPage(tab);
                tabItemList.Add(tab);
            }

            // Both steps run after every tab is built, because CreateTabPage is what fills
            // MSFunctionList.
            GetAllFunctionsFunctionInfo();
            SetAllFunctionsReferenceToDriveList();
            // From here on, GetTabItemList returns the list instead of null.
            IsInitialized = true;
        }

        /* ● GetTabItemList
         * タブアイテムのリストを応答
         *  引数：なし
         *  応答：List＜TabItemHeight30NoBackgroundVariableWith＞＝タブアイテムのリスト or null＝初期化されていない
         */
        public List<TabItemHeight30NoBackgroundVariableWith> GetTabItemList()
        {
            if (IsInitialized)
            {
                return tabItemList;
            }
            return null;
        }

        /* ● Clear
         * カードの情報を抹消する
         * フォーマットした際に実施する。
         *  引数：なし
         *  応答：なし
         */
        public void Clear()
        {
            // Selection-change handling is turned off while each function gets an empty drive
            // string, the drive list is emptied and the selection is set to -1. It is turned back
            // on at the end.
            mediaChangeLbox.IsHandleSelectedChange = false;
            UpdateAllFunctions(String.Empty);
            // If DataContext is not a DriveList, only the functions and the selection are reset.
            DriveList drives = mediaChangeLbox.DataContext as DriveList;
            if (drives != null)
                drives.Clear();

            mediaChangeLbox.SetSelectedIndex(-1);
            mediaChangeLbox.IsHandleSelectedChange = true;
        }

        #endregion

        #region --- Private ---
        /// <summary>
        /// Created in the constructor. Its ItemSource is the drive list object handed to every
        /// function.
        /// </summary>
        internal Sony.MemoryCardManagementUtility.MSZ.Main.MediaChangeListBox mediaChangeLbox;

        /// <summary>
        /// Holds only controls that implement IFunctions with non-null functionData, ordered by tab
        /// and then by record.
        /// </summary>
        private System.Collections.Generic.List<IFunctions> MSFunctionList;
        List<TabItemHeight30NoBackgroundVariableWith> tabItemList = new List<TabItemHeight30NoBackgroundVariableWith>();

        /// <summary>
        /// Static, so the constructor and the dialogs can get messages before any instance is set
        /// up.
        /// </summary>
        public static SatelliteLibrary SatelliteMessage = new SatelliteLibrary(MSZ.SatelliteResource.MSSatelliteResource.ResourceManager);// リソースの呼び出し


        /// <summary>
        /// Each record is split into fields: "10001,X.dll,X.Y" gives id 10001, DLL X.dll and class
        /// X.Y. itemsMap is a SortedDictionary, so it enumerates by ascending id rather than record
        /// order.
        /// </summary>
        private void CreateTabPage(TabItemHeight30NoBackgroundVariableWith page)
        {
            page.Tag = Name;

            System.Collections.Generic.List<string> FuncInfoList = GetFunctionInfo(page.Name);

            SortedDictionary<int, UserControl> itemsMap = new SortedDictionary<int, UserControl>();

            bool isBorderIDOrgreater = false;
            foreach (string funcInfo in FuncInfoList)
            {
                // GetFunctionInfo keeps null records, and they are skipped here.
                if (funcInfo == null)
                {
                    continue;
                }
                string[] func_info = funcInfo.Split(Sony.MemoryCardManagementUtility.MSZ.Main.Properties.Settings.Default.SeperateChar);
                UserControl item;
                int funcId;
                // Any failure skips only this record after showing an error box and logging.
                // Failures include a non-numeric id, a missing DLL or type, a failed cast to
                // UserControl, or a duplicate id in itemsMap.Add.
                try
                {
                    funcId = int.Parse(func_info[Sony.MemoryCardManagementUtility.MSZ.Main.Properties.Settings.Default.IndexFunctionName]);
                    // The check uses ">": with the default border of 10000, id 10000 keeps the tab
                    // single-pane while id 10001 switches it to multi-pane.
                    if (funcId > Sony.MemoryCardManagementUtility.MSZ.Main.Properties.Settings.Default.IdFuctionBorderNum)
                    {
                        isBorderIDOrgreater = true;
                    }
                    item = (UserControl)GetControl(func_info[Sony.MemoryCardManagementUtility.MSZ.Main.Properties.Settings.Default.IndexFunctionDLLName],
                                             func_info[Sony.MemoryCardManagementUtility.MSZ.Main.Properties.Settings.Default.IndexFunctionClass]);
                    itemsMap.Add(funcId, item);
                }
                catch (Exception exception) //例外は飲んで次に進む
                {
                    Sony.MemoryCardManagementUtility.SxSErrorMessageBox.Show(null,
                        Main.SatelliteMessage.GetMessage("NormalMsg_00_0000_0000"), Main.SatelliteMessage.GetMessage("ErrorMsg_02_0000_0000"), "9002");
                    Sony.MemoryCardManagementUtility.SxSDebugLog.WriteLine(ToString() + ".CreateTabPage]Fail to load Dll's registory info : " + funcInfo, exception.GetType().ToString());
                    Sony.MemoryCardManagementUtility.SxSDebugLog.WriteLine(exception.ToString(), exception.GetType().ToString());
                    continue;
                }


                //IFunctionを実装したControlのみ機能として動作させる
                IFunctions func = item as IFunctions;
                // A control without IFunctions or without functionData is removed from itemsMap
                // again, so it is not passed to the panel.
                if (func != null && func.functionData != null)
                {
                    MSFunctionList.Add(func);
                    if(func.functionData.menu.Value != null) mediaMainMenuList.Add(func.functionData.menu);
                }
                else
                {
                    itemsMap.Remove(funcId);
                }
            }

            // The flag is set before the control loads, so a record above the border still selects
            // the multi-pane panel even when its control fails or is removed.
            if (isBorderIDOrgreater)
            {
                // Only the multi-pane panel also receives the drive list box.
                MultiPainBasePanel mPanel = new MultiPainBasePanel();
                mPanel.SetTabItem(page, itemsMap, this.mediaChangeLbox);
            }
            else
            {
                SinglePainBasePanel sPanel = new SinglePainBasePanel();
                sPanel.SetTabItem(page, itemsMap);
            }

            // Focusing any page passes this media's Name and true to
            // MainWindow.ChangeMenuItemEnabled.
            page.GotFocus += TabPage_GotFocus;

        }

        /// <summary>
        /// Copies functionData in MSFunctionList order, and repeated calls append the entries
        /// again.
        /// </summary>
        private void GetAllFunctionsFunctionInfo()
        {
            if (MSFunctionList != null)
            {
                foreach (IFunctions func in MSFunctionList)
                {
                    this.functionDataList.Add(func.functionData);
                }
            }
        }
        /// <summary>
        /// Items that are not UserControls are skipped. Each control is updated directly when
        /// CheckAccess is true, and otherwise through a blocking Dispatcher.Invoke on its own
        /// thread.
        /// </summary>
        private void UpdateAllFunctions(String drive)
        {
            if (MSFunctionList != null)
            {
                foreach (IFunctions func in MSFunctionList)
                {
                    UserControl control = func as UserControl; //Controlの更新確認
                    if (control != null)
                    {
                        if (control.CheckAccess())
                        {
                            func.UpdateControl(drive);
                        }
                        else
                        {
                            control.Dispatcher.Invoke(() => { func.UpdateControl(drive); });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Every function gets the same ItemSource object, so a later change to the drive list is
        /// seen by all of them.
        /// </summary>
        private void SetAllFunctionsReferenceToDriveList()
        {
            if (MSFunctionList != null)
            {
                foreach (IFunctions func in MSFunctionList)
                {
                    func.driveList = this.mediaChangeLbox.ItemSource;
                }
            }
        }

        /// <summary>
        /// Pairs tabs and keys by index: tabs [A,B] with keys [k1,k2] give A→k1 and B→k2. The loop
        /// follows the header array, so extra header keys throw IndexOutOfRangeException, and a
        /// repeated tab name makes Add throw.
        /// </summary>
        private Dictionary<string, string> GetTabTitleMessgeKeys(string[] mediaTabs)
        {
            Dictionary<string, string> keys = new Dictionary<string, string>();
            string[] titleMessageNames = MSSettingManager.GetTabHeaderArray();
            for (int i = 0; i < titleMessageNames.Length; ++i)
            {
                keys.Add(mediaTabs[i], titleMessageNames[i]);
            }
            return keys;
        }

        /// <summary>
        /// Keeps one entry per title, including null results, in title order.
        /// </summary>
        private System.Collections.Generic.List<string> GetFunctionInfo(string tabPageTitle)
        {
            string[] funcTitles = MSSettingManager.GetFuctionTitleArray(tabPageTitle);
            System.Collections.Generic.List<string> funcInfos = new System.Collections.Generic.List<string>();

            foreach (string funcTitle in funcTitles)
            {
                string funcInfo = MSSettingManager.GetFunctionInformation(tabPageTitle, funcTitle);
                    funcInfos.Add(funcInfo);
            }
            return funcInfos;
        }
        /// <summary>
        /// Loads the assembly from the path given as CodeBase and creates the named type with its
        /// parameterless constructor. If the class is not found, GetType returns null and
        /// CreateInstance throws ArgumentNullException, which CreateTabPage catches.
        /// </summary>
        private Object GetControl(string loadDllFileName, String loadClassType)
        {
            AssemblyName asmName = new AssemblyName();
            asmName.CodeBase = loadDllFileName;
            return System.Activator.CreateInstance(System.Reflection.Assembly.Load(asmName).GetType(loadClassType));
        }

        private void TabPage_GotFocus(object sender, RoutedEventArgs e)
        {
            MainWindow.ChangeMenuItemEnabled(this.Name, true);
        }

        // Media が変更された時、各機能コントロールに Listbox の選択項目を伝える。
        internal void ReflectItemToFunction(MediaChecker MediaCheckerInstance)
        {
            // A null checker or a failed unlock sends an empty drive string to every function. A
            // successful unlock, or a medium that is not locked, sends the target drive, stores
            // the item as LastSelectedListItem and applies its volume label.
            if (MediaCheckerInstance != null)
            {
                if (MediaCheckerInstance.IsLocked)
                {
                    if (MediaCheckerInstance.Unlock()) //ロック解除成功
                    {
                        UpdateAllFunctions(MediaCheckerInstance.TargetDriveListItem.Drive);
                        MediaChangeListBox.LastSelectedListItem = MediaCheckerInstance.TargetDriveListItem;
                        // Unlock したディスクのボリュームラベルが ODF の場合、ODF => SxS へ強制変更する
                        this.mediaChangeLbox.ChangeVolumeLabel(MediaCheckerInstance.TargetDriveListItem.Drive, MediaCheckerInstance.TargetDriveListItem.VolumeLabel);
                        // Set again after ChangeVolumeLabel, so the target item is the stored
                        // value whatever that call does.
                        MediaChangeListBox.LastSelectedListItem = MediaCheckerInstance.TargetDriveListItem;
                    }
                    else
                    {
                        // LastSelectedListItem keeps its previous value when unlocking fails.
                        UpdateAllFunctions(String.Empty);
                    }
                }
                else
                {
                    UpdateAllFunctions(MediaCheckerInstance.TargetDriveListItem.Drive);
                    MediaChangeListBox.LastSelectedListItem = MediaCheckerInstance.TargetDriveListItem;
                    // Unlock したディスクのボリュームラベルが ODF の場合、ODF => SxS へ強制変更する
                    this.mediaChangeLbox.ChangeVolumeLabel(MediaCheckerInstance.TargetDriveListItem.Drive, MediaCheckerInstance.TargetDriveListItem.VolumeLabel);
                }
            }
            else
            {
                UpdateAllFunctions(String.Empty);
            }
            
        }
        #endregion
    }
}
