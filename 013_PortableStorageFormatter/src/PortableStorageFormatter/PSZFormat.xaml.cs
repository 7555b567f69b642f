/*
 * Lists removable disks and their drive letters from WMI in a combo box, checks the chosen file
 * system and volume label against each disk's recorded properties, asks the user to confirm, and
 * then runs the format through a progress window. Two DataTables hold the shared state. deviceList
 * backs the combo with one header row per physical disk followed by one row per drive letter on
 * that disk. diskInfo keeps one row per disk index with the size, partition manager and exchange
 * values that the checks read. SetDeviceListDataSrc or SetupTBox must fill both tables before
 * BtnExecute_Click runs, because that handler reads rows by the combo's selected index. After a
 * successful format, a worker thread rereads the formatted disk under syncObject.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Sony.MemoryCardManagementUtility;
using Sony.MemoryCardManagementUtility.Common;
using Sony.MemoryCardManagementUtility.PSZ.Format;
using Sony.MemoryCardManagementUtility.PSZ.Main;
using static Sony.MemoryCardManagementUtility.SxSMessageBox;
using Sony.PSFUtilWrapper;
using PortableStorageFormatter.Common;
using SatelliteLibrary = PortableStorageFormatter.Common.SatelliteLibrary;
using Application = System.Windows.Application;
using ComboBox = System.Windows.Controls.ComboBox;
using Format = Sony.MemoryCardManagementUtility.PSZ.Main.IFunctions;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;

namespace PortableStorageFormatter
{
    /// <summary>
    /// PSZFormat.xaml の相互作用ロジック
    /// </summary>
    public partial class PSZFormat : UserControl
    {
        //For Satellite Resource
        public static SatelliteLibrary SatelliteMessage;

        /// <summary>
        /// Backing field for TopName. SetDeviceListDataSrc and SetupTBox use this text as the
        /// DisplayText of each physical disk's header row.
        /// </summary>
        private string _TopName = string.Empty;
        /// <summary>
        /// Disk index to reselect on the next list rebuild. When a rebuild meets this index, it
        /// selects the matching header row and sets the field back to null, so the selection
        /// happens only once.
        /// </summary>
        public string formattingPhysicalDrive;

        /// <summary>
        /// Holds the confirmation dialog only while BtnExecute_Click shows it. Both the cancel path
        /// and the accept path set it back to null.
        /// </summary>
        private CustomMessageBox confirmMsgBox;

        public string TopName
        {
            get { return _TopName; }
            set { _TopName = value; }
        }

        /// <summary>
        /// Lock taken by UpdDeviceListDataSrc, so that two background refreshes started by
        /// consecutive formats do not interleave their table updates.
        /// </summary>
        public object syncObject = new object();

        /// <summary>
        /// Chooses between the Type1 checks and the shorter check set, is passed to
        /// GetNoMountPartition, and is published with the format parameters. Only Type2 can request
        /// a drive-list update after the format.
        /// </summary>
        public FormatTypes FormatType { get; set; }

        /// <summary>
        /// Set by SetDeviceListDataSrc and SetupTBox. After a Type2 format of an unpartitioned
        /// physical drive, its driveList supplies the left/right status for the list update.
        /// </summary>
        public Format FormatObj { get; private set; }

        /// <summary>
        /// One row per disk index: size, partition manager, no-mount flag, exchange values and the
        /// NoPartition flag. MainWindow defines the columns, and rows are added positionally in
        /// that column order.
        /// </summary>
        private DataTable diskInfo = new DataTable("DiskInfo");
        /// <summary>
        /// Display rows for cmbDiskDrive. BtnExecute_Click, the checks and GetConfirmMessage index
        /// Rows by cmbDiskDrive.SelectedIndex, so rows must stay in the order the combo shows them.
        /// They are only ever appended or cleared, never sorted or removed one by one.
        /// </summary>
        private DataTable deviceList = new DataTable("DeviceList");


        /// <summary>
        /// InitializeComponent must run first so the named controls exist. MainWindow then loads
        /// the messages, adds the file-system items and defines the table columns before Setting
        /// selects items from the stored settings.
        /// </summary>
        public PSZFormat()
        {
            InitializeComponent();
            PSZFormatWrapper.SetPSZFormat(this);
            MainWindow();
            Setting();
            IsEnabledChanged += IsEnabledChangedEventHandler;
        }

        /// <summary>
        /// Takes the DriveChecker lock before the checks start. Every return path in
        /// BtnExecute_Click after this call goes through FormatEndNortify, which releases the lock
        /// again.
        /// </summary>
        private void FormatStartNotiry()
        {
            Locked = true;
        }

        /// <summary>
        /// Restores the last choices. A stored FormatType of 0 selects full format and anything
        /// else selects quick, with quick as the default (1). The stored FileSystem value is used
        /// directly as the combo index, defaulting to 2, the third item that MainWindow adds
        /// (exFAT). A value at or past the item count falls back to index 0.
        /// </summary>
        private void Setting()
        {
            if (SettingManager.GetValueDefault(Registry.FormatType, 1) == 0)
            {
                rdoFull.IsChecked = true;
            }
            else
            {
                rdoQuick.IsChecked = true;
            }
            int selectedIndex = SettingManager.GetValueDefault(Registry.FileSystem, 2);
            if (cmbFileSystem.Items.Count > selectedIndex)
            {
                cmbFileSystem.SelectedIndex = selectedIndex;
            }
            else
            {
                cmbFileSystem.SelectedIndex = 0;
            }
            cmbDiskDrive.SelectedIndex = 0;
        }

        /// <summary>
        /// Persists the radio and file-system choices, releases the lock, and passes the event id
        /// and parameter on to Main. With the defaults (NotUsed, null), no drive-list update is
        /// requested.
        /// </summary>
        private void FormatEndNortify(Main.ReCheckDriveListEventID id = Main.ReCheckDriveListEventID.NotUsed, object param = null)
        {
            // Stores 0 only when Full is checked and 1 otherwise, which is the mapping Setting
            // reads back.
            SettingManager.SetValue(Registry.FormatType, rdoFull.IsChecked != true ? 1 : 0);
            // Stores the selected item's FileSystemTypes value cast to int. SelectedItem must not
            // be null here, or the cast and member access throw.
            SettingManager.SetValue(Registry.FileSystem, (int)((FileSystemItem)cmbFileSystem.SelectedItem).FSType);
            Locked = false;
            ReCheckAllDriveList(id, param);
        }

        /// <summary>
        /// Thin forwarder, so that FormatEndNortify depends only on this one call into Main.
        /// </summary>
        private void ReCheckAllDriveList(Main.ReCheckDriveListEventID id, object param)
        {
            Main.ReCheckAllDriveList(id, param);
        }

        /// <summary>
        /// Runs on the UI thread through Dispatcher.Invoke, so callers on any thread can use it.
        /// Both tables are emptied and the combo is rebound. DisplayText is what the user sees, and
        /// VolumeName becomes SelectedValue, which the selection handler copies into the label box.
        /// </summary>
        public void ListClean()
        {
            Dispatcher.Invoke(
            new System.Action(
            delegate ()
            {
                diskInfo.Rows.Clear();
                deviceList.Rows.Clear();
                this.cmbDiskDrive.ItemsSource = ((IListSource)deviceList).GetList();
                this.cmbDiskDrive.DisplayMemberPath = "DisplayText";
                this.cmbDiskDrive.SelectedValuePath = "VolumeName";
            }));
        }
        //https://msdn.microsoft.com/en-us/library/windows/desktop/aa363215(v=vs.85).aspx
        struct DEV_BROADCAST_VOLUME
        {
            /// <summary>
            /// Field layout of the volume broadcast record that WM_DEVICECHANGE carries.
            /// dbcv_unitmask has one bit per drive letter, bit 0 for A.
            /// </summary>
            public UInt32 dbcv_size;
            public UInt32 dbcv_devicetype;
            public UInt32 dbcv_reserved;
            public UInt32 dbcv_unitmask;
            public DEV_BROADCAST_VOLUME(UInt32 size, UInt32 deviceType, UInt32 reserved, UInt32 unitMask)
            {
                dbcv_size = size;
                dbcv_devicetype = deviceType;
                dbcv_reserved = reserved;
                dbcv_unitmask = unitMask;
            }
        }

        /// <summary>
        /// wParam event codes of WM_DEVICECHANGE.
        /// </summary>
        enum DBT : int
        {
            /// <summary>
            /// A device has been inserted and is now available.This message is sent by Windows.There are no parameters.
            /// </summary>
            DBT_DEVICEARRIVAL = 0x8000,
            /// <summary>
            /// Permission is requested to remove a device or piece of media.Any application can deny this request and cancel the removal.
            /// </summary>
            DBT_DEVICEQUERYREMOVE = 0x8001,
            /// <summary>
            /// The request to remove a device or piece of media has been canceled.
            /// </summary>
            DBT_DEVICEQUERYREMOVEFAILED = 0x8002,
            /// <summary>
            /// A device or piece of media is about to be removed.Cleanup can be performed.
            /// </summary>
            DBT_DEVICEREMOVEPENDING = 0x8003,
            /// <summary>
            /// A device or piece of media has been removed.
            /// </summary>
            DBT_DEVICEREMOVECOMPLETE = 0x8004
        }

        /// <summary>
        /// dbch_devicetype values of the broadcast header, which say which record layout follows
        /// it.
        /// </summary>
        enum DBT_DEVTP : int
        {
            /// <summary>
            /// OEM- or IHV-defined device type.This structure is a DEV_BROADCAST_OEM structure.
            /// </summary>
            DBT_DEVTYP_OEM = 0X00000000,
            /// <summary>
            /// Devnode number.This structure is a DEV_BROADCAST_DEVNODE structure.
            /// </summary>
            DBT_DEVTYP_DEVNODE = 0X00000001,
            /// <summary>
            /// Logical volume.This structure is a DEV_BROADCAST_VOLUME structure.
            /// </summary>
            DBT_DEVTYP_VOLUME = 0X00000002,
            /// <summary>
            /// Serial, parallel, and other I/O interface port devices.This structure is a DEV_BROADCAST_PORT structure.
            /// </summary>
            DBT_DEVTYP_PORT = 0X00000003,
            /// <summary>
            /// Network resource devices.This structure is a DEV_BROADCAST_NET structure.
            /// </summary>
            DBT_DEVTYP_NET = 0X00000004,
            /// <summary>
            /// A device class that is not listed as supported by DEV_BROADCAST_HDR.
            /// </summary>
            DBT_DEVTYP_DEVICEINTERFACE = 0X00000005,
            /// <summary>
            /// File system handle devices.This structure is a DEV_BROADCAST_HANDLE structure.
            /// </summary>
            DBT_DEVTYP_HANDLE = 0X00000006
        }

        /// <summary>
        /// Message number of WM_DEVICECHANGE.
        /// </summary>
        enum WM : uint
        {
            WM_DEVICECHANGE = 0X0219
        }
        
        /// <summary>
        /// Push the lock flag (Will not work without Windows Message Device Change Notification)
        /// </summary>
        bool Locked
        {
            get
            {
                // The flag lives in DriveChecker, not in this control, so every reader of
                // DriveChecker.Locked sees the value set here.
                return DriveChecker.Locked;
            }
            set
            {
                DriveChecker.Locked = value;
            }
        }

        /// <summary>
        /// The item order FAT32, NTFS, exFAT matters. Setting treats the stored number as an index
        /// into this list, and ChangeShowFileSystem shifts indexes on the assumption that FAT32
        /// comes first. Execute stays disabled until a combo selection enables it.
        /// </summary>
        public void MainWindow()
        {
            SatelliteMessage = new SatelliteLibrary(global::PortableStorageFormatter.SatelliteResource.PSFSatelliteResource.ResourceManager, null);
            SetMessages();
            this.Height = 366;
            this.cmbFileSystem.Items.Add(new FileSystemItem(SatelliteMessage.GetMessage("cmb_FAT32"), FileSystemTypes.FAT32));
            this.cmbFileSystem.Items.Add(new FileSystemItem(SatelliteMessage.GetMessage("cmb_NTFS"), FileSystemTypes.NTFS));
            this.cmbFileSystem.Items.Add(new FileSystemItem(SatelliteMessage.GetMessage("cmb_exFAT"), FileSystemTypes.exFAT));
            txtVolumeLabel.Text = "";

            this.btnExecute.IsEnabled = false;

            //Disk info source
            this.diskInfo.Columns.Add("DriveIndex", typeof(string));
            // PartitionMgr and NoMountPartition are unboxed with (UInt16) casts in the checks, and
            // DiskSize with (UInt64). Changing these column types would make those casts throw
            // InvalidCastException.
            this.diskInfo.Columns.Add("DiskSize", typeof(UInt64));
            this.diskInfo.Columns.Add("PartitionMgr", typeof(UInt16));
            this.diskInfo.Columns.Add("NoMountPartition", typeof(UInt16));
            this.diskInfo.Columns.Add("NeedShowExchange", typeof(UInt16));
            this.diskInfo.Columns.Add("ExchangeIndication", typeof(UInt16));
            // True only for disks that SetupTBox adds from a physical-drive path. BtnExecute_Click
            // reads it after a Type2 format to decide whether the drive list needs updating.
            this.diskInfo.Columns.Add("NoPartition", typeof(bool));

            //Device list Data source
            this.deviceList.Columns.Add("DisplayText", typeof(string));
            // For a header row, Value holds the disk index, equal to DriveIndex. For a volume row,
            // it holds the drive letter without the colon. The lookup helpers use the pair (Value,
            // DriveIndex) as the row key, so a header row is the one where both are the same
            // index.
            this.deviceList.Columns.Add("Value", typeof(string));
            this.deviceList.Columns.Add("VolumeName", typeof(string));
            this.deviceList.Columns.Add("DriveIndex", typeof(string));
            // DataTable implements IListSource, and GetList returns its default view. The combo
            // therefore shows the rows in table order.
            this.cmbDiskDrive.ItemsSource = ((IListSource)deviceList).GetList();
            this.cmbDiskDrive.DisplayMemberPath = "DisplayText";
            this.cmbDiskDrive.SelectedValuePath = "VolumeName";
        }

        /// <summary>
        /// Rebuilds both tables. With driveLetters null, it scans every disk and keeps those that
        /// IsTargetDevice accepts. Otherwise, each letter is resolved through its logical disk and
        /// partition to a physical disk. ChangeShowFileSystem(true) offers FAT32 in this mode.
        /// </summary>
        public void SetDeviceListDataSrc(object driveLetters, Format formatObj)
        {
            List<ManagementObject> lstDiskDrive = new List<ManagementObject>();
            ManagementObjectSearcher searcher = null;
            try
            {
                FormatObj = formatObj;
                this.ListClean();

                this.ChangeShowFileSystem(true);

                StringBuilder strbld = new StringBuilder();

                // For a list, the filter is one DeviceID test per letter joined with OR; for
                // example, ["E","F"] gives DeviceID='E:' OR DeviceID='F:'. driveLetters must be a
                // List<string>, or the cast throws InvalidCastException, which the
                // ManagementException catch below does not handle.
                if (driveLetters == null)
                {
                    //Target All Device
                    strbld.Append("(InterfaceType = 'USB' or InterfaceType = '1394' or InterfaceType = 'SCSI') and MediaType like '%hard disk%'");
                }
                else
                {
                    foreach (string driveLetter in (List<string>)driveLetters)
                    {
                        if (strbld.Length != 0)
                        {
                            strbld.Append(" OR ");
                        }
                        strbld.Append("DeviceID='" + EscapeWqlValue(driveLetter) + ":'");
                    }
                }

                if (driveLetters == null)
                {
                    // The all-disk query already limits interface and media type. IsTargetDevice
                    // then narrows the result per disk.
                    searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive WHERE " + strbld.ToString());
                    foreach (ManagementObject diskDrive in searcher.Get())
                    {
                        //Check Target Device
                        if (IsTargetDevice(diskDrive))
                        {
                            lstDiskDrive.Add(diskDrive);
                        }
                    }
                }
                else
                {
                    //LogicalDisk
                    searcher = new ManagementObjectSearcher("SELECT DeviceID FROM Win32_LogicalDisk WHERE " + strbld.ToString());
                    // Only DeviceID is selected, because GetRelated follows the WMI associations
                    // from the logical disk to its partition and then to its disk.
                    foreach (ManagementObject logicalDisk in searcher.Get())
                    {
                        // The breaks stop after the first partition of each logical disk and the
                        // first disk of that partition. A disk already collected through another
                        // letter is skipped by Contains, which relies on ManagementObject
                        // equality.
                        foreach (ManagementObject diskPartition in logicalDisk.GetRelated("Win32_DiskPartition"))
                        {
                            foreach (ManagementObject diskDrive in diskPartition.GetRelated("Win32_DiskDrive"))
                            {
                                if (lstDiskDrive.Contains(diskDrive))
                                {
                                    break;
                                }
                                if (IsTargetDevice(diskDrive))
                                {
                                    lstDiskDrive.Add(diskDrive);
                                    break;
                                }
                                break;
                            }
                            break;
                        }
                    }
                }


                // Every collected disk gets a header row, then one row per drive letter, then one
                // diskInfo row. All steps skip entries that already exist, so running the loop
                // twice does not duplicate rows.
                foreach (ManagementObject diskDrive in lstDiskDrive)
                {
                    //Caption
                    diskDrive["Caption"].ToString();
                    //DiskIndex
                    string diskIndex = diskDrive["Index"].ToString();
                    //Partition Count
                    int partitonCount = int.Parse(diskDrive["Partitions"].ToString());

                    //Only Physical Drive
                    if (partitonCount != 0)
                    {
                        // Disks that report zero partitions are skipped entirely (see the check
                        // above). They get neither list rows nor a diskInfo row. The header row is
                        // keyed by (diskIndex, diskIndex).
                        if (!ExistDeviceListData(diskIndex, diskIndex))
                        {
                            //Main Title
                            this.Dispatcher.Invoke(
                            new System.Action(
                            delegate ()
                            {
                                deviceList.Rows.Add(new object[] { TopName, diskIndex, "", diskIndex });
                            }));
                        }


                        foreach (ManagementObject diskPartition in diskDrive.GetRelated("Win32_DiskPartition"))
                        {
                            //Sub Title
                            foreach (ManagementObject logicalDisk in diskPartition.GetRelated("Win32_LogicalDisk"))
                            {
                                // DeviceID comes as "E:", and the stored letter is "E". The
                                // lookups and GetDisplayText use the form without the colon.
                                string driveLetter = logicalDisk["DeviceID"].ToString().Replace(":", "");
                                string volumeName = "";
                                // VolumeName is null for a volume without a label. In that case
                                // volumeName stays empty instead of throwing on ToString.
                                if (logicalDisk["VolumeName"] != null)
                                {
                                    volumeName = logicalDisk["VolumeName"].ToString();
                                }
                                // Keyed by letter and disk together, so the same letter is added
                                // only once per disk.
                                if (!ExistDeviceListData(driveLetter, diskIndex))
                                {
                                    this.Dispatcher.Invoke(
                                    new System.Action(
                                    delegate ()
                                    {
                                        string displayText = GetDisplayText(driveLetter, volumeName);
                                        //デバイスリストにドライブ文字を追加登録
                                        deviceList.Rows.Add(new object[] { displayText, driveLetter, volumeName, diskIndex });
                                    }));

                                    // A disk with exactly one partition and a labeled volume
                                    // copies that label onto its header row. Selecting the whole
                                    // disk then fills in, for example, "CARD" as the label. With
                                    // more than one partition, the header label is cleared
                                    // instead.
                                    if (partitonCount == 1 && !string.IsNullOrEmpty(volumeName))
                                    {
                                        //第1Indexのボリューム名登録対応
                                        SetVolumeLabelOfDeviceList(diskIndex, volumeName);
                                    }
                                    else if (partitonCount > 1)
                                    {

                                        SetVolumeLabelOfDeviceList(diskIndex, "");
                                    }

                                }

                            }
                        }

                        // Added with NoPartition false. A disk already recorded, for example one
                        // that SetupTBox added, keeps its existing row.
                        if (!ExistDiskInfoData(diskIndex))
                        {
                            SetDiskInfoDataTable(diskDrive, false, "ADD");
                        }

                        // Reselects the disk that was being formatted once its header row exists
                        // again. The handler is called directly with a null e, which it does not
                        // read, to refill the label box and enable Execute.
                        if ((formattingPhysicalDrive != null) && (formattingPhysicalDrive.Equals(diskIndex)))
                        {
                            this.Dispatcher.Invoke(
                            new System.Action(
                            delegate ()
                            {
                                this.cmbDiskDrive.SelectedIndex = GetIndexOfDeviceListData(diskIndex, diskIndex);
                                CmbDiskDrive_SelectionChanged(cmbDiskDrive, null);
                                formattingPhysicalDrive = null;
                            }));
                        }
                    }
                }
            }
            catch (ManagementException e)
            {
                //エラーはないはず
            }
            finally
            {
                // Disposes only the last searcher assigned. In the letter path, that is the
                // Win32_LogicalDisk query.
                if (searcher != null)
                {
                    searcher.Dispose();
                }
            }
            //Exchange Indication updateDisplay.
            try
            {
                // If no row is selected and rows exist, the first row (a header row) is selected.
                // Items.Refresh redraws the combo after row edits made through the bound table.
                this.Dispatcher.Invoke(
                new System.Action(
                delegate ()
                {
                    //Selectインデックス番号の確定
                    if (this.cmbDiskDrive.SelectedIndex == -1 && cmbDiskDrive.Items.Count != 0)
                    {
                        this.cmbDiskDrive.SelectedIndex = 0;
                    }
                    //コンボボックス更新
                    cmbDiskDrive.Items.Refresh();
                }));
            }
            catch
            {
                SxSDebugLog.WriteLine("Fromat target setting error");
            }

            // Dumps every row of both tables to the debug log after each rebuild.
            SxSDebugLog.WriteLine("+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-");
            foreach (DataRow diskInfoData in diskInfo.Rows)
            {
                SxSDebugLog.WriteLine("DriveIndex        :" + diskInfoData["DriveIndex"].ToString());
                SxSDebugLog.WriteLine("DiskSize          :" + diskInfoData["DiskSize"].ToString());
                SxSDebugLog.WriteLine("PartitionMgr      :" + diskInfoData["PartitionMgr"].ToString());
                SxSDebugLog.WriteLine("NoMountPartition  :" + diskInfoData["NoMountPartition"].ToString());
                SxSDebugLog.WriteLine("NeedShowExchange  :" + diskInfoData["NeedShowExchange"].ToString());
                SxSDebugLog.WriteLine("ExchangeIndication:" + diskInfoData["ExchangeIndication"].ToString());
                SxSDebugLog.WriteLine("NoPartition       :" + diskInfoData["NoPartition"].ToString());
            }
            SxSDebugLog.WriteLine("+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-");
            foreach (DataRow deviceListData in deviceList.Rows)
            {
                SxSDebugLog.WriteLine("DisplayText :" + deviceListData["DisplayText"].ToString());
                SxSDebugLog.WriteLine("Value       :" + deviceListData["Value"].ToString());
                SxSDebugLog.WriteLine("VolumeName  :" + deviceListData["VolumeName"].ToString());
                SxSDebugLog.WriteLine("DriveIndex  :" + deviceListData["DriveIndex"].ToString());
            }
        }

        /// <summary>
        /// driveLsits must hold one or two lists, or a plain Exception is thrown and caught below,
        /// which logs "error0" and then "error1". Each inner list is either a physical-drive path
        /// as its first entry or a set of drive letters. This mode hides FAT32 through
        /// ChangeShowFileSystem(false).
        /// </summary>
        public void SetupTBox(List<List<string>> driveLsits, Format formatObj)
        {
            try
            {
                FormatObj = formatObj;
                if (driveLsits == null || driveLsits.Count < 1 || driveLsits.Count > 2)
                {
                    SxSDebugLog.WriteLine("Fromat target setting error0");
                    throw new Exception();
                }
                this.ListClean();

                this.ChangeShowFileSystem(false);

                // i numbers the lists by position. The suffix is added only when both lists are
                // non-empty, so two filled lists give the headers TopName-1 and TopName-2, while a
                // single filled list gives TopName with no suffix.
                int i = 1;
                foreach (List<string> _driveList in driveLsits)
                {
                    string suffixString = string.Empty;
                    if (driveLsits.Count > 1)
                    {
                        suffixString = (driveLsits[0] != null && driveLsits[0].Count > 0 && driveLsits[1] != null && driveLsits[1].Count > 0) ? ("-" + i.ToString()) : string.Empty;
                    }
                    i++;
                    // i has already advanced, so an empty first list still leaves the second list
                    // numbered 2, although the suffix is then empty anyway.
                    if (_driveList == null || _driveList.Count == 0)
                    {
                        continue;
                    }

                    //物理ドライブ指定である場合
                    if (_driveList[0].StartsWith(@"\\.\PHYSICALDRIVE"))
                    {
                        //メイン見出し
                        deviceList.Rows.Add(new object[] {   TopName + suffixString,                   //DisplayText
                                                            _driveList[0].Replace(@"\\.\PHYSICALDRIVE",string.Empty),  						  //Value
                                                            "",														                                    //VolumeName
                                                            _driveList[0].Replace(@"\\.\PHYSICALDRIVE",string.Empty)}  							  //ドライブインデックス番号
                                                            );
                        // For a path such as \\.\PHYSICALDRIVE3, the header row above stores "3"
                        // as both Value and DriveIndex, and no drive-letter rows are added.
                        // EscapeWqlValue doubles each backslash so the path survives inside the
                        // WQL string literal. Only the first match is recorded, with NoPartition
                        // true.
                        ManagementObjectSearcher searcher = new ManagementObjectSearcher();
                        searcher.Query.QueryString = "SELECT * FROM Win32_DiskDrive WHERE DeviceID='" + EscapeWqlValue(_driveList[0]) + @"'";
                        foreach (ManagementObject diskDrive in searcher.Get())
                        {
                            SetDiskInfoDataTable(diskDrive, true, "ADD");
                            break;
                        }
                    }
                    else
                    {

                        // Same letter-to-disk walk as in SetDeviceListDataSrc, but without the
                        // IsTargetDevice filter and without skipping disks that report zero
                        // partitions.
                        List<ManagementObject> lstDiskDrive = new List<ManagementObject>();

                        StringBuilder strbld = new StringBuilder();
                        foreach (string driveLetter in _driveList)
                        {
                            if (strbld.Length != 0)
                            {
                                strbld.Append(" OR ");
                            }
                            strbld.Append("DeviceID='" + EscapeWqlValue(driveLetter) + ":'");
                        }
                        ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT DeviceID FROM Win32_LogicalDisk WHERE " + strbld.ToString());
                        foreach (ManagementObject logicalDisk in searcher.Get())
                        {
                            foreach (ManagementObject diskPartition in logicalDisk.GetRelated("Win32_DiskPartition"))
                            {
                                foreach (ManagementObject diskDrive in diskPartition.GetRelated("Win32_DiskDrive"))
                                {
                                    // The first disk of the first partition is kept unless it is
                                    // already collected. Either way, the breaks end both inner
                                    // loops.
                                    if (lstDiskDrive.Contains(diskDrive))
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        lstDiskDrive.Add(diskDrive);
                                    }
                                    break;
                                }
                                break;
                            }
                        }

                        foreach (ManagementObject diskDrive in lstDiskDrive)
                        {
                            //Caption
                            diskDrive["Caption"].ToString();
                            //DiskIndex
                            string diskIndex = diskDrive["Index"].ToString();
                            //Partition Count
                            int partitonCount = int.Parse(diskDrive["Partitions"].ToString());

                            // Header row keyed by (diskIndex, diskIndex). Its text carries the
                            // suffix chosen for this list.
                            if (!ExistDeviceListData(diskIndex, diskIndex))
                            {
                                //Main Title
                                this.Dispatcher.Invoke(
                                new System.Action(
                                delegate ()
                                {
                                    deviceList.Rows.Add(new object[] { TopName + suffixString,      //DisplayText
                                        diskIndex,     //Value
                                        "",								      //VolumeName
                                        diskIndex}                            //ドライブインデックス番号
                                                            );
                                }));
                            }

                            foreach (ManagementObject diskPartition in diskDrive.GetRelated("Win32_DiskPartition"))
                            {
                                foreach (ManagementObject logicalDisk in diskPartition.GetRelated("Win32_LogicalDisk"))
                                {
                                    // "G:" becomes "G", the same form used by the lookups and
                                    // GetDisplayText.
                                    string driveLetter = logicalDisk["DeviceID"].ToString().Replace(":", "");
                                    string volumeName = "";
                                    if (logicalDisk["VolumeName"] != null)
                                    {
                                        volumeName = logicalDisk["VolumeName"].ToString();
                                    }
                                    if (!ExistDeviceListData(driveLetter, diskIndex))
                                    {
                                        this.Dispatcher.Invoke(
                                        new System.Action(
                                        delegate ()
                                        {
                                            string displayText = GetDisplayText(driveLetter, volumeName);
                                            //デバイスリストにドライブ文字を追加登録
                                            deviceList.Rows.Add(new object[] { displayText,             //DisplayText（ドライブレター：ボリューム名） 
                                                driveLetter,                  //ドライブレター)
                                                volumeName,                   //ボリューム名
                                                diskIndex}                    //ドライブインデックス番号
                                                            );
                                        }));
                                        // Same header-label rule as in SetDeviceListDataSrc. The
                                        // label is copied only when there is a single partition
                                        // with a labeled volume, and cleared when there are
                                        // several partitions.
                                        if (partitonCount == 1 && !string.IsNullOrEmpty(volumeName))
                                        {
                                            //第1Indexのボリューム名登録対応
                                            SetVolumeLabelOfDeviceList(diskIndex, volumeName);
                                        }
                                        else if (partitonCount > 1)
                                        {

                                            SetVolumeLabelOfDeviceList(diskIndex, "");
                                        }
                                    }

                                }
                            }
                            // A disk already added by the physical-drive branch keeps its row,
                            // including NoPartition true.
                            if (!ExistDiskInfoData(diskIndex))
                            {
                                SetDiskInfoDataTable(diskDrive, false, "ADD");
                            }

                            // Reselects the formatted disk once, then clears
                            // formattingPhysicalDrive.
                            if ((formattingPhysicalDrive != null) && (formattingPhysicalDrive.Equals(diskIndex)))
                            {
                                this.Dispatcher.Invoke(
                                new System.Action(
                                delegate ()
                                {
                                    this.cmbDiskDrive.SelectedIndex = GetIndexOfDeviceListData(diskIndex, diskIndex);
                                    CmbDiskDrive_SelectionChanged(cmbDiskDrive, null);
                                    formattingPhysicalDrive = null;
                                }));
                            }
                        }
                    }
                }
            }
            catch
            {
                // Catches every failure of the rebuild, including the argument check above. Rows
                // added before the failure stay in the tables.
                SxSDebugLog.WriteLine("Fromat target setting error1");
            }
            //Exchange Indication updateDisplay.
            try
            {
                // Same selection fallback and refresh as after SetDeviceListDataSrc.
                this.Dispatcher.Invoke(
                new System.Action(
                delegate ()
                {
                    //Selectインデックス番号の確定
                    if (this.cmbDiskDrive.SelectedIndex == -1 && cmbDiskDrive.Items.Count != 0)
                    {
                        this.cmbDiskDrive.SelectedIndex = 0;
                    }
                    //コンボボックス更新
                    cmbDiskDrive.Items.Refresh();
                }));
            }
            catch
            {
                SxSDebugLog.WriteLine("Fromat target setting error2");
            }

            SxSDebugLog.WriteLine("+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-");
            foreach (DataRow diskInfoData in diskInfo.Rows)
            {
                SxSDebugLog.WriteLine("DriveIndex        :" + diskInfoData["DriveIndex"].ToString());
                SxSDebugLog.WriteLine("DiskSize          :" + diskInfoData["DiskSize"].ToString());
                SxSDebugLog.WriteLine("PartitionMgr      :" + diskInfoData["PartitionMgr"].ToString());
                SxSDebugLog.WriteLine("NoMountPartition  :" + diskInfoData["NoMountPartition"].ToString());
                SxSDebugLog.WriteLine("NeedShowExchange  :" + diskInfoData["NeedShowExchange"].ToString());
                SxSDebugLog.WriteLine("ExchangeIndication:" + diskInfoData["ExchangeIndication"].ToString());
                SxSDebugLog.WriteLine("NoPartition       :" + diskInfoData["NoPartition"].ToString());
            }
            SxSDebugLog.WriteLine("+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-");
            foreach (DataRow deviceListData in deviceList.Rows)
            {
                SxSDebugLog.WriteLine("DisplayText :" + deviceListData["DisplayText"].ToString());
                SxSDebugLog.WriteLine("Value       :" + deviceListData["Value"].ToString());
                SxSDebugLog.WriteLine("VolumeName  :" + deviceListData["VolumeName"].ToString());
                SxSDebugLog.WriteLine("DriveIndex  :" + deviceListData["DriveIndex"].ToString());
            }
        }
        
        /// <summary>
        /// Reads the disk index from the WMI object and asks DiskInfoUtil for the values to record.
        /// mode "ADD" appends a new row. Any other string updates the existing row through
        /// UpdDiskInfoData, which does nothing if the row is missing. AcceptChanges commits either
        /// change.
        /// </summary>
        public void SetDiskInfoDataTable(ManagementObject diskDrive, bool partition, string mode)
        {
            string diskIndex = diskDrive["Index"].ToString();
            DiskInfoUtil diskInfoUtil = new DiskInfoUtil(diskIndex);

            //Get Disk Size
            ulong DiskSize = diskInfoUtil.GetDiskSize();

            //Get Partition Manager
            UInt16 partitionMgr = diskInfoUtil.GetPartitionMgr();

            // The no-mount check is passed true for every format type except Type1.
            UInt16 noMountPartition = diskInfoUtil.GetNoMountPartition(diskDrive, FormatType != FormatTypes.Type1);

            // GetNeedShowExchange must run first, because its out string is the input to
            // GetExchangeIndication.
            string AreaCodeOrExcgStr;
            UInt16 needShowExchange = diskInfoUtil.GetNeedShowExchange(out AreaCodeOrExcgStr);

            UInt16? exchangeIndication = diskInfoUtil.GetExchangeIndication(AreaCodeOrExcgStr);

            // Exact, case-sensitive match. The callers pass "ADD" from the rebuilds and "UPD" from
            // UpdDeviceListDataSrc.
            if ("ADD".Equals(mode))
            {
                diskInfo.Rows.Add(new object[] {  diskIndex,
                                          DiskSize,
                                          partitionMgr,
                                          noMountPartition,
                                          needShowExchange,
                                          exchangeIndication,
                                          partition});
            }
            else
            {
                UpdDiskInfoData(diskIndex,
                                DiskSize,
                                partitionMgr,
                                noMountPartition,
                                needShowExchange,
                                exchangeIndication,
                                partition);
            }
            diskInfo.AcceptChanges();
        }
        
        /// <summary>
        /// USB and SCSI disks are accepted only when PSFFormatWrapper.checkVID accepts their PNP
        /// device ID. 1394 disks are accepted only when the caption contains a fixed vendor name,
        /// ignoring case. Every other interface type is rejected.
        /// </summary>
        public bool IsTargetDevice(ManagementObject diskDrive)
        {
            bool IsTarget = false;
            //InterfaceDeviceTypeString取得
            string InterfaceDeviceTypeString = diskDrive["InterfaceType"].ToString().Trim();
            // InterfaceType is trimmed before the exact comparisons, so padded values still match.
            if ("USB".Equals(InterfaceDeviceTypeString) || "SCSI".Equals(InterfaceDeviceTypeString))
            {
                //PNPデバイスID取得
                string PNPDeviceID = diskDrive["PNPDeviceID"].ToString().Trim();

                // A new wrapper is created for each disk checked.
                if (new PSFFormatWrapper().checkVID(PNPDeviceID))
                {
                    IsTarget = true;
                }
            }
            else if ("1394".Equals(InterfaceDeviceTypeString) &&
                diskDrive["Caption"].ToString().IndexOf("Sony", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                //1394の場合はインターフェース種別だけで判定
                IsTarget = true;
            }
            else
            {
                //対象外
                IsTarget = false;
            }

            return IsTarget;
        }

        /// <summary>
        /// ボリュームリスト【ドライブ】コンボボックスの選択変更イベントハンドラ<br/>
        /// AdaptPSZ対応メモ：DiskDriveのテキストボックス化対応を行うには、本イベントの処理を呼び出し元に手動で行わせるようにする必要がある
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void CmbDiskDrive_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //未選択状態は-1
            if (this.cmbDiskDrive.SelectedIndex != -1)
            {
                //Targetドライブの取得
                string selectedDisk = cmbDiskDrive.SelectedValue.ToString();
                //ボリュームラベルの設定
                txtVolumeLabel.Text = selectedDisk.Trim();
                //Execボタンを有効とする
                btnExecute.IsEnabled = true;
            }
        }

        /// <summary>
        /// Removes leading and trailing spaces from the label when the user leaves the box, before
        /// any check reads it.
        /// </summary>
        private void TxtVolumeLabel_LostFocus(object sender, RoutedEventArgs args)
        {
            this.txtVolumeLabel.Text = this.txtVolumeLabel.Text.Trim();
        }

        /// <summary>
        /// Order of steps: lock, validate, confirm, uppercase the FAT32 label, publish the
        /// parameters, run the progress window, optionally start a refresh and show the result,
        /// then unlock. The validation runs before the confirmation, so invalid input never reaches
        /// the dialog.
        /// </summary>
        private void BtnExecute_Click(object sender, RoutedEventArgs e)
        {
            if (cmbDiskDrive.SelectedIndex == -1)
            {
                return;
            }

            FormatStartNotiry();

            //フォーマット前の警告メッセージ判定
            string errMsg;
            if (!CheckBeforeFormat(out errMsg))
            {
                SxSMessageBox.Show(SatelliteMessage.GetMessage("title_Format"), errMsg, SxSMessageBoxButton.OK, SxSMessageIcon.Error);
                FormatEndNortify();
                return;
            }

            // 確認メッセージ作成
            string ConfirmMsg = GetConfirmMessage();
            // 確認メッセージ表示
            confirmMsgBox = SxSMessageBox.NewCustomMessageBox(SatelliteMessage.GetMessage("title_Format"), ConfirmMsg, SxSMessageBoxButton.OKCancel, SxSMessageIcon.Warning);
            // If no dialog could be created, the format goes ahead without confirmation. Only an
            // explicit false from ShowDialog cancels; a null result continues.
            if (confirmMsgBox != null)
            {
                if (confirmMsgBox.ShowDialog() == false)
                {
                    confirmMsgBox = null;
                    FormatEndNortify();
                    return;
                }
                else
                {
                    confirmMsgBox = null;
                }
            }

            if (((FileSystemItem)cmbFileSystem.SelectedItem).FSType == FileSystemTypes.FAT32)
            {
                // FAT32 labels are uppercased after the checks have passed, so the checks saw the
                // label as typed.
                txtVolumeLabel.Text = txtVolumeLabel.Text.ToUpper();
            }

            //Application inter operate variable Set
            Application.Current.Properties["DriveLetter"] = deviceList.Rows[cmbDiskDrive.SelectedIndex]["Value"].ToString();
            // These entries are written to Application.Current.Properties before the progress
            // window is created. DriveLetter holds the selected row's Value, which is the disk
            // index for a header row or the letter for a drive row.
            Application.Current.Properties["VolumeLabel"] = txtVolumeLabel.Text;
            Application.Current.Properties["Format"] = (rdoQuick.IsChecked.Value ? FormatMode.Quick : FormatMode.Full);
            // FAT32 maps to 0 and NTFS to 1. Everything else, which here can only be exFAT, maps
            // to 2.
            Application.Current.Properties["FileSystem"] = (((FileSystemItem)cmbFileSystem.SelectedItem).FSType == FileSystemTypes.FAT32) ? 0 :
                                                           ((((FileSystemItem)cmbFileSystem.SelectedItem).FSType == FileSystemTypes.NTFS) ? 1 : 2);
            // DriveIndex always holds the physical disk index, whichever kind of row is selected.
            // The refresh thread below receives it.
            Application.Current.Properties["DriveIndex"] = deviceList.Rows[cmbDiskDrive.SelectedIndex]["DriveIndex"].ToString();

            //フォーマットツールモード（物理ドライブ指定フォーマットやドライブ文字指定フォーマット）
            Application.Current.Properties["FormatType"] = FormatType;

            //フォーマット完了後に ドライブの取得状態の更新 が必要・不要の判定
            object paramFormatEnd = null;
            // Defaults for FormatEndNortify. They change only for a successful Type2 format of a
            // disk marked NoPartition.
            Main.ReCheckDriveListEventID reCheckEvIDFormatEnd = Main.ReCheckDriveListEventID.NotUsed;

            //フォーマット進捗プログレスバーを表示
            FormatProgressWindow myWindow = new FormatProgressWindow();
            // Everything in the block below runs only when the dialog returns true. A false or
            // null result goes straight to FormatEndNortify with the defaults.
            bool? res = myWindow.ShowDialog();
            if (res == true)
            {//フォーマットおよび、フォーマット内設定変更が正常終了した場合

                //物理ドライブ指定フォーマットで、リネームの必要性がある場合、パラメータを再設定する
                if (FormatType == FormatTypes.Type2)
                {
                    // For Type2 with NoPartition true, a selected Value of "3" gives the path
                    // \\.\PHYSICALDRIVE3. That path, the window's new volume path and the disk's
                    // left/right status from FormatObj.driveList form the update parameter.
                    DataRow diskIndexRow = SelectDiskIndexRow(deviceList.Rows[cmbDiskDrive.SelectedIndex]["DriveIndex"].ToString());
                    if (diskIndexRow != null && diskIndexRow["NoPartition"] != null && (bool)diskIndexRow["NoPartition"])
                    {
                        //フォーマい完了後にドライブリストの更新・作成が必要とする
                        reCheckEvIDFormatEnd = Main.ReCheckDriveListEventID.DriveListUpdate;

                        string physicalDriveLetter = @"\\.\PHYSICALDRIVE" + deviceList.Rows[cmbDiskDrive.SelectedIndex]["Value"].ToString();
                        string volumeLetter = @"\\.\" + myWindow.DriveLetterType2;
                        DeviceInfoSerial.T_BOX_LEFT_RIGHT lrbox = FormatObj.driveList.GetLRstatus(physicalDriveLetter);

                        paramFormatEnd = new Main.DriveListUpdateInfo(physicalDriveLetter, volumeLetter, lrbox);
                    }
                }


                //非同期ドライブ取得用スレッド
                Thread UpdDeviceListDataSrcTh = new Thread(this.UpdDeviceListDataSrc);
                // The worker rereads the formatted disk by its index while the result message is
                // on screen. It takes syncObject, so a second format's refresh waits for the
                // first.
                UpdDeviceListDataSrcTh.Start(Application.Current.Properties["DriveIndex"]);
                ShowResultMessage(myWindow.m_result, myWindow.psfErrorCode);
            }
            // Releases the lock and passes the optional update request on, after the result
            // message has been closed.
            FormatEndNortify(reCheckEvIDFormatEnd, paramFormatEnd);
        }

        /// <summary>
        /// errMsg is null when the result is true. Otherwise it holds the text shown in the error
        /// box.
        /// </summary>
        private bool CheckBeforeFormat(out string errMsg)
        {
            // Type1 applies the full set of label, partition, file-system and 2TB checks. Every
            // other type checks only the label, a no-mount area on a whole disk and an unknown
            // partition manager.
            if (FormatType == FormatTypes.Type1)
            {
                return CheckBeforeFormatTypte1(out errMsg);
            }
            else
            {
                return CheckBeforeFormatTypte2(out errMsg);
            }
        }

        /// <summary>
        /// The checks run in a fixed order, and the first failure returns its message. Coded
        /// failures use the msg_Err_ErrorCode template with the code in {0}, then a blank line,
        /// then the specific text. NTFS labels skip the character check, while the length check
        /// applies to all three file systems.
        /// </summary>
        private bool CheckBeforeFormatTypte1(out string errMsg)
        {
            errMsg = null;

            //FAT32でサポートされていない文字列が入力された時、アラートを出して、縮退
            if (((FileSystemItem)cmbFileSystem.SelectedItem).FSType == FileSystemTypes.FAT32 &&
                CheckUtil.CheckContainsChar(txtVolumeLabel.Text) == false)
            {
                errMsg = SatelliteMessage.GetMessage("msg_Err_IllegalChar");
                return false;
            }

            //exFATでサポートされていない文字列が入力された時、アラートを出して、縮退
            if (((FileSystemItem)cmbFileSystem.SelectedItem).FSType == FileSystemTypes.exFAT &&
                CheckUtil.CheckContainsChar(txtVolumeLabel.Text) == false)
            {
                errMsg = SatelliteMessage.GetMessage("msg_Err_IllegalChar");
                return false;
            }

            //ボリュームラベルの長さチェック
            if (CheckUtil.CheckLengthChar(((FileSystemItem)cmbFileSystem.SelectedItem).FSType, txtVolumeLabel.Text) == false)
            {
                errMsg = SatelliteMessage.GetMessage("msg_Err_VolimuTooLong");
                return false;
            }

            //ファイルシステム、ドライブレター、ドライブ容量ごとのチェック
            DataRow diskIndexRow = SelectDiskIndexRow(deviceList.Rows[cmbDiskDrive.SelectedIndex]["DriveIndex"].ToString());

            // The row comes from diskInfo by the selected row's DriveIndex. A missing row fails
            // here before any (UInt16) cast can hit it.
            if (diskIndexRow == null)
            {
                errMsg = SatelliteMessage.GetMessage("msg_Err_ErrorCode").Replace("{0}", "6070") + Environment.NewLine + Environment.NewLine + SatelliteMessage.GetMessage("msg_Err_SelectDiskIndexRowFailed");
                return false;
            }
            //Disk Formatで、かつEXfatNoMoutであるばあい
            if (CheckUtil.isSelectedDisk(deviceList.Rows[cmbDiskDrive.SelectedIndex]["Value"].ToString()) &&
                (UInt16)diskIndexRow["NoMountPartition"] == 1)
            {
                // isSelectedDisk receives the Value column, which holds the disk index for header
                // rows and a letter for drive rows. A NoMountPartition of 1 rejects only the
                // whole-disk case.
                errMsg = SatelliteMessage.GetMessage("msg_Err_ErrorCode").Replace("{0}", "6005") + Environment.NewLine + Environment.NewLine + SatelliteMessage.GetMessage("msg_Err_NoMountArea");
                return false;
            }

            //exFATでdriveformatteの場合
            if (((FileSystemItem)cmbFileSystem.SelectedItem).FSType == FileSystemTypes.exFAT &&
                !CheckUtil.isSelectedDisk(deviceList.Rows[cmbDiskDrive.SelectedIndex]["Value"].ToString()))
            {
                // exFAT passes this check only when isSelectedDisk accepts the Value. A drive-row
                // selection fails here.
                errMsg = SatelliteMessage.GetMessage("msg_Err_ErrorCode").Replace("{0}", "6080") + Environment.NewLine + Environment.NewLine + SatelliteMessage.GetMessage("msg_Err_SelectDriveWithExFAT");
                return false;
            }

            // When the partition manager is 0, every remaining case fails. A whole disk fails
            // first, and a drive row can by now only be FAT32 or NTFS, because exFAT drive rows
            // were rejected above.
            if ((UInt16)diskIndexRow["PartitionMgr"] == 0)
            {
                if (CheckUtil.isSelectedDisk(deviceList.Rows[cmbDiskDrive.SelectedIndex]["Value"].ToString()))
                {//Diskformatだった場合・・・
                    errMsg = SatelliteMessage.GetMessage("msg_Err_ErrorCode").Replace("{0}", "6007") + Environment.NewLine + Environment.NewLine + SatelliteMessage.GetMessage("msg_Err_NotSupportDisk");
                    return false;
                }
                if (((FileSystemItem)cmbFileSystem.SelectedItem).FSType == FileSystemTypes.FAT32)
                {
                    errMsg = SatelliteMessage.GetMessage("msg_Err_ErrorCode").Replace("{0}", "6007") + Environment.NewLine + Environment.NewLine + SatelliteMessage.GetMessage("msg_Err_NotSupportDriveFat32");
                    return false;
                }
                if (((FileSystemItem)cmbFileSystem.SelectedItem).FSType == FileSystemTypes.NTFS)
                {
                    errMsg = SatelliteMessage.GetMessage("msg_Err_ErrorCode").Replace("{0}", "6007") + Environment.NewLine + Environment.NewLine + SatelliteMessage.GetMessage("msg_Err_NotSupportDriveNTFS");
                    return false;
                }

            }


            //Check DriveSize is available?（Limit 2TB!!)
            if (((FileSystemItem)cmbFileSystem.SelectedItem).FSType == FileSystemTypes.FAT32 &&
                CheckUtil.CheckDiskSize((UInt64)diskIndexRow["DiskSize"]) == false)
            {
                //Disk formatの場合はdisk単位のメッセージ
                if (CheckUtil.isSelectedDisk(deviceList.Rows[cmbDiskDrive.SelectedIndex]["Value"].ToString()))
                {
                    // The size limit always uses DiskSize of the whole disk, even when a single
                    // drive is selected. The message varies only by disk or drive.
                    errMsg = SatelliteMessage.GetMessage("msg_Err_ErrorCode").Replace("{0}", "6004") + Environment.NewLine + Environment.NewLine + SatelliteMessage.GetMessage("msg_Err_2TB_ForDisk");
                }
                else
                {
                    errMsg = SatelliteMessage.GetMessage("msg_Err_ErrorCode").Replace("{0}", "6001") + Environment.NewLine + Environment.NewLine + SatelliteMessage.GetMessage("msg_Err_2TB_ForDrive");
                }
                return false;
            }
            //Check DriveSize is available?（Limit 2TB!!)
            if (CheckUtil.isSelectedDisk(deviceList.Rows[cmbDiskDrive.SelectedIndex]["Value"].ToString()) &&
                ((FileSystemItem)cmbFileSystem.SelectedItem).FSType == FileSystemTypes.NTFS &&
                CheckUtil.CheckDiskSize((UInt64)diskIndexRow["DiskSize"]) == false)
            {
                    // NTFS is size-checked only when isSelectedDisk accepts the Value. NTFS on a
                    // drive row skips this check.
                    errMsg = SatelliteMessage.GetMessage("msg_Err_ErrorCode").Replace("{0}", "6009") + Environment.NewLine + Environment.NewLine + SatelliteMessage.GetMessage("msg_Err_2TB_ForNTFS");
                return false;
            }
            //Check DriveSize is available?（Limit 2TB!!)
            if (((FileSystemItem)cmbFileSystem.SelectedItem).FSType == FileSystemTypes.exFAT &&
                CheckUtil.CheckDiskSize((UInt64)diskIndexRow["DiskSize"]) == false)
            {
                // exFAT reaching this point was accepted by isSelectedDisk, so this applies the
                // whole-disk size limit.
                errMsg = SatelliteMessage.GetMessage("msg_Err_ErrorCode").Replace("{0}", "6004") + Environment.NewLine + Environment.NewLine + SatelliteMessage.GetMessage("msg_Err_2TB_ForExFAT");
                return false;
            }
            return true;

        }

        /// <summary>
        /// Type2 repeats the label checks, the row lookup and the no-mount check. After that, it
        /// only rejects a partition manager of 0, and it has no exFAT-drive rule and no size limit.
        /// </summary>
        private bool CheckBeforeFormatTypte2(out string errMsg)
        {
            errMsg = null;

            //FAT32でサポートされていない文字列が入力された時、アラートを出して、縮退
            if (((FileSystemItem)cmbFileSystem.SelectedItem).FSType == FileSystemTypes.FAT32 &&
                CheckUtil.CheckContainsChar(txtVolumeLabel.Text) == false)
            {
                errMsg = SatelliteMessage.GetMessage("msg_Err_IllegalChar");
                return false;
            }

            //exFATでサポートされていない文字列が入力された時、アラートを出して、縮退
            if (((FileSystemItem)cmbFileSystem.SelectedItem).FSType == FileSystemTypes.exFAT &&
                CheckUtil.CheckContainsChar(txtVolumeLabel.Text) == false)
            {
                errMsg = SatelliteMessage.GetMessage("msg_Err_IllegalChar");
                return false;
            }

            //ボリュームラベルの長さチェック
            if (CheckUtil.CheckLengthChar(((FileSystemItem)cmbFileSystem.SelectedItem).FSType, txtVolumeLabel.Text) == false)
            {
                errMsg = SatelliteMessage.GetMessage("msg_Err_VolimuTooLong");
                return false;
            }

            //ファイルシステム、ドライブレター、ドライブ容量ごとのチェック
            DataRow diskIndexRow = SelectDiskIndexRow(deviceList.Rows[cmbDiskDrive.SelectedIndex]["DriveIndex"].ToString());

            if (diskIndexRow == null)
            {
                errMsg = SatelliteMessage.GetMessage("msg_Err_ErrorCode").Replace("{0}", "6070") + Environment.NewLine + Environment.NewLine + SatelliteMessage.GetMessage("msg_Err_SelectDiskIndexRowFailed");
                return false;
            }
            //Disk Formatで、かつEXfatNoMoutであるばあい
            if (CheckUtil.isSelectedDisk(deviceList.Rows[cmbDiskDrive.SelectedIndex]["Value"].ToString()) &&
                (UInt16)diskIndexRow["NoMountPartition"] == 1)
            {
                errMsg = SatelliteMessage.GetMessage("msg_Err_ErrorCode").Replace("{0}", "6005") + Environment.NewLine + Environment.NewLine + SatelliteMessage.GetMessage("msg_Err_NoMountArea");
                return false;
            }

            if ((UInt16)diskIndexRow["PartitionMgr"] == 0)
            {
                errMsg = SatelliteMessage.GetMessage("msg_Err_ErrorCode").Replace("{0}", "6007") + Environment.NewLine + Environment.NewLine + SatelliteMessage.GetMessage("msg_Err_UnknownPartitionTable");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Update Device List Data
        /// Volume Name Update
        /// </summary>
        /// <param name="driveIndexObject">Drive index</param>
        public void UpdDeviceListDataSrc(object driveIndexObject)
        {
            // Runs on the worker started by BtnExecute_Click, with the disk index boxed as an
            // object. Holding syncObject for the whole refresh serializes consecutive refreshes.
            lock (syncObject)
            {
                string driveIndex = driveIndexObject.ToString();
                ManagementObjectSearcher searcher = null;
                try
                {
                    StringBuilder strbld = new StringBuilder();
                    // Index is compared as a quoted literal, for example Index = '2'.
                    strbld.Append("Index = '" + EscapeWqlValue(driveIndex) + "'");
                    searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive WHERE " + strbld.ToString());
                    foreach (ManagementObject diskDrive in searcher.Get())
                    {
                        string volumeName = "";
                        //Caption
                        diskDrive["Caption"].ToString();
                        //Partition Count
                        int partitonCount = int.Parse(diskDrive["Partitions"].ToString());

                        foreach (ManagementObject diskPartition in diskDrive.GetRelated("Win32_DiskPartition"))
                        {
                            //Sub Title
                            foreach (ManagementObject logicalDisk in diskPartition.GetRelated("Win32_LogicalDisk"))
                            {
                                string driveLetter = logicalDisk["DeviceID"].ToString().Replace(":", "");
                                if (logicalDisk["VolumeName"] != null)
                                {
                                    volumeName = logicalDisk["VolumeName"].ToString();
                                }

                                // Each drive letter row of this disk gets new display text and
                                // volume name. Rows that were not already in deviceList are not
                                // added here.
                                UpdDeviceListData(driveLetter, driveIndex, volumeName);
                            }
                        }
                        //ボリューム名登録
                        if (partitonCount != 1)
                        {
                            // The header keeps a label only when the disk has exactly one
                            // partition. In that case the label is the last one read above.
                            volumeName = "";
                        }

                        SetVolumeLabelOfDeviceList(driveIndex, volumeName);
                        // "UPD" rewrites the existing diskInfo row with fresh values. If the disk
                        // has no row, nothing is recorded.
                        SetDiskInfoDataTable(diskDrive, false, "UPD");
                    }

                    return;

                }
                catch (ManagementException)
                {
                    // A WMI failure ends the refresh early. The finally block still disposes the
                    // searcher, and the lock is released when the lock block exits.
                    return;
                }
                finally
                {
                    if (searcher != null)
                    {
                        searcher.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Show Result Message
        /// </summary>
        /// <param name="m_result">Result No.</param>
        private void ShowResultMessage(FormatProgressWindow.FormatResult m_result, string psfErrorCode)
        {
            // Success gives an information icon, cancel a warning, and every other result an
            // error. Errors combine the code template filled with psfErrorCode, a blank line, and
            // the text for the result. Results without their own case use the generic msg_Error
            // text.
            string message;
            SxSMessageIcon ic;

            switch (m_result)
            {
                case FormatProgressWindow.FormatResult.ERR_FMT_OK:
                    message = SatelliteMessage.GetMessage("msg_Info_Done");
                    ic = SxSMessageIcon.Information;
                    break;
                case FormatProgressWindow.FormatResult.ERR_FMT_CANCELED:
                    message = SatelliteMessage.GetMessage("msg_Info_Cancel");
                    ic = SxSMessageIcon.Warning;
                    break;
                case FormatProgressWindow.FormatResult.ERR_FMT_OPEN_DISK_FAILED:
                    message = SatelliteMessage.GetMessage("msg_Err_ErrorCode").Replace("{0}", psfErrorCode) + Environment.NewLine + Environment.NewLine + SatelliteMessage.GetMessage("msg_Err_OpenDiskFailed");
                    ic = SxSMessageIcon.Error;
                    break;
                case FormatProgressWindow.FormatResult.ERR_FMT_GET_DISK_INFO_FAILED:
                    message = SatelliteMessage.GetMessage("msg_Err_ErrorCode").Replace("{0}", psfErrorCode) + Environment.NewLine + Environment.NewLine + SatelliteMessage.GetMessage("msg_Err_GetDiskInfoFailed");
                    ic = SxSMessageIcon.Error;
                    break;
                case FormatProgressWindow.FormatResult.ERR_FMT_READ_WRITE_DISK_FAILED:
                    message = SatelliteMessage.GetMessage("msg_Err_ErrorCode").Replace("{0}", psfErrorCode) + Environment.NewLine + Environment.NewLine + SatelliteMessage.GetMessage("msg_Err_ReadWriteDiskFailed");
                    ic = SxSMessageIcon.Error;
                    break;
                case FormatProgressWindow.FormatResult.ERR_FMT_UNMOUNT_VOLUME_FAILED:
                    message = SatelliteMessage.GetMessage("msg_Err_ErrorCode").Replace("{0}", psfErrorCode) + Environment.NewLine + Environment.NewLine + SatelliteMessage.GetMessage("msg_Err_UnmountVolumeFailed");
                    ic = SxSMessageIcon.Error;
                    break;
                case FormatProgressWindow.FormatResult.ERR_FMT_OPEN_VOLUME_FAILED:
                    message = SatelliteMessage.GetMessage("msg_Err_ErrorCode").Replace("{0}", psfErrorCode) + Environment.NewLine + Environment.NewLine + SatelliteMessage.GetMessage("msg_Err_OpenVolumeFailed");
                    ic = SxSMessageIcon.Error;
                    break;
                case FormatProgressWindow.FormatResult.ERR_FMT_READ_WRITE_VOLUME_FAILED:
                    message = SatelliteMessage.GetMessage("msg_Err_ErrorCode").Replace("{0}", psfErrorCode) + Environment.NewLine + Environment.NewLine + SatelliteMessage.GetMessage("msg_Err_ReadWriteVolumeFailed");
                    ic = SxSMessageIcon.Error;
                    break;
                case FormatProgressWindow.FormatResult.ERR_FMT_INTERNAL_ERROR:
                    message = SatelliteMessage.GetMessage("msg_Err_ErrorCode").Replace("{0}", psfErrorCode) + Environment.NewLine + Environment.NewLine + SatelliteMessage.GetMessage("msg_Err_FailedFormat");
                    ic = SxSMessageIcon.Error;
                    break;
                default:
                    message = SatelliteMessage.GetMessage("msg_Err_ErrorCode").Replace("{0}", psfErrorCode) + Environment.NewLine + Environment.NewLine + SatelliteMessage.GetMessage("msg_Error");
                    ic = SxSMessageIcon.Error;
                    break;
            }
            SxSMessageBox.Show(SatelliteMessage.GetMessage("title_Format"), message, SxSMessageBoxButton.OK, ic);

        }

        private string GetDisplayText(string driveLetter, string volumeName)
        {
            // The template receives the letter in {0} and the volume name in {1}. An empty name
            // leaves only the template's fixed text around the letter.
            return SatelliteMessage.GetMessage("tbl_DisplayText").Replace("{0}", driveLetter).Replace("{1}", volumeName);
        }

        private static string EscapeWqlValue(string value)
        {
            // Backslashes are doubled before quotes are escaped, so the backslash added before
            // each quote is not doubled again. For example, O'Neil becomes O\'Neil. A null input
            // stays null and adds nothing when concatenated.
            return value == null ? value : value.Replace(@"\", @"\\").Replace("'", @"\'");
        }

        private static string EscapeFilterValue(string value)
        {
            // DataTable.Select expressions escape a quote by doubling it, so a'b becomes a''b.
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Targets the disk's header row, where Value and DriveIndex are both the index. Only
        /// VolumeName changes, so the header still shows TopName while its SelectedValue becomes
        /// the label. If no row matches, nothing happens.
        /// </summary>
        private void SetVolumeLabelOfDeviceList(string driveIndex, string volumeLabel)
        {
            StringBuilder strbld = new StringBuilder();
            strbld.Append("Value='" + EscapeFilterValue(driveIndex) + "'");
            strbld.Append(" AND ");
            strbld.Append("DriveIndex='" + EscapeFilterValue(driveIndex) + "'");
            DataRow[] deviceListData = deviceList.Select(strbld.ToString());

            if (deviceListData.Length != 0)
            {
                deviceListData[0]["VolumeName"] = volumeLabel;
            }
        }

        /// <summary>
        /// Returns the row's position in Rows, which is used directly as the combo index, or -1
        /// when no row matches.
        /// </summary>
        private int GetIndexOfDeviceListData(string value, string driveIndex)
        {
            int index = -1;
            StringBuilder strbld = new StringBuilder();
            strbld.Append("Value='" + EscapeFilterValue(value) + "'");
            strbld.Append(" AND ");
            strbld.Append("DriveIndex='" + EscapeFilterValue(driveIndex) + "'");
            DataRow[] deviceListData = deviceList.Select(strbld.ToString());

            if (deviceListData.Length != 0)
            {
                index = deviceList.Rows.IndexOf(deviceListData[0]);
            }
            return index;
        }

        /// <summary>
        /// True when a row with this (Value, DriveIndex) pair exists. The rebuilds use it to skip
        /// duplicate headers and letters.
        /// </summary>
        private bool ExistDeviceListData(string value, string driveIndex)
        {
            bool ret = false;
            StringBuilder strbld = new StringBuilder();
            strbld.Append("Value='" + EscapeFilterValue(value) + "'");
            strbld.Append(" AND ");
            strbld.Append("DriveIndex='" + EscapeFilterValue(driveIndex) + "'");
            DataRow[] resultDeviceListData = deviceList.Select(strbld.ToString());

            if (resultDeviceListData.Length != 0)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Updates only an existing drive-letter row. DisplayText is rebuilt from the same template
        /// so that it matches the new label.
        /// </summary>
        private void UpdDeviceListData(string driveLetter, string driveIndex, string volumeLabel)
        {
            StringBuilder strbld = new StringBuilder();
            strbld.Append("Value='" + EscapeFilterValue(driveLetter) + "'");
            strbld.Append(" AND ");
            strbld.Append("DriveIndex='" + EscapeFilterValue(driveIndex) + "'");
            DataRow[] deviceListData = deviceList.Select(strbld.ToString());

            if (deviceListData.Length != 0)
            {
                deviceListData[0]["DisplayText"] = GetDisplayText(driveLetter, volumeLabel);
                deviceListData[0]["VolumeName"] = volumeLabel;
            }
        }

        /// <summary>
        /// Returns the Value of the second row only when the table has exactly two rows, a header
        /// followed by one drive-letter row. Any other count, or any error, returns an empty
        /// string.
        /// </summary>
        public string GetFirstDriveFromDeviceListData()
        {
            string firstDrive = string.Empty;
            try
            {
                if (deviceList.Rows.Count == 2)
                {
                    firstDrive = deviceList.Rows[1]["Value"].ToString();
                }
            }
            catch
            {
            }
            return firstDrive;
        }

        /// <summary>
        /// Public check of whether diskInfo already has a row for this index.
        /// </summary>
        public bool ExistDiskInfoData(string driveIndex)
        {
            bool ret = false;
            StringBuilder strbld = new StringBuilder();
            strbld.Append("DriveIndex='" + EscapeFilterValue(driveIndex) + "'");
            DataRow[] resultDiskInfoData = diskInfo.Select(strbld.ToString());

            if (resultDiskInfoData.Length != 0)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// A null exchangeIndication is stored as DBNull.Value, because a nullable with no value
        /// cannot be assigned to the column directly. A missing row leaves the table unchanged.
        /// </summary>
        private void UpdDiskInfoData(string driveIndex, UInt64 diskSize, UInt16 partitionMgr, UInt16 noMountPartition,
            UInt16 needShowExchange, UInt16? exchangeIndication, bool partition)
        {
            StringBuilder strbld = new StringBuilder();
            strbld.Append("DriveIndex='" + EscapeFilterValue(driveIndex) + "'");
            DataRow[] diskInfoData = diskInfo.Select(strbld.ToString());

            if (diskInfoData.Length != 0)
            {
                diskInfoData[0]["DiskSize"] = diskSize;
                diskInfoData[0]["PartitionMgr"] = partitionMgr;
                diskInfoData[0]["NoMountPartition"] = noMountPartition;
                diskInfoData[0]["NeedShowExchange"] = needShowExchange;
                if (exchangeIndication == null)
                {
                    diskInfoData[0]["ExchangeIndication"] = DBNull.Value;
                }
                else
                {
                    diskInfoData[0]["ExchangeIndication"] = exchangeIndication;
                }
                diskInfoData[0]["NoPartition"] = partition;
            }
        }

        /// <summary>
        /// Returns the first row with this index. When there is no row, or Select throws, it
        /// returns null, which the checks report as code 6070.
        /// </summary>
        private DataRow SelectDiskIndexRow(string driveIndex)
        {
            try
            {
                StringBuilder strbld = new StringBuilder();
                strbld.Append("DriveIndex='" + EscapeFilterValue(driveIndex) + "'");
                DataRow[] diskInfoData = diskInfo.Select(strbld.ToString());
                if (diskInfoData.Length != 0)
                {
                    return diskInfoData[0];
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Set Messages 
        /// </summary>
        private void SetMessages()
        {
            //Set each Message
            lblDiskDrive.Content = SatelliteMessage.GetMessage("lbl_Disk_Drive");
            lblQuickFormatDesc.Content = SatelliteMessage.GetMessage("lbl_QuickFormatDescribe");
            lblFullFormatDesc.Content = SatelliteMessage.GetMessage("lbl_FullFormatDescribe");
            lblFileSystem.Content = SatelliteMessage.GetMessage("lbl_FileSystem");
            lblVolumeLabel.Content = SatelliteMessage.GetMessage("lbl_VolumeLabel");

            // Radio and button captions are also loaded from the satellite resources.
            rdoQuick.Content = SatelliteMessage.GetMessage("rdo_QuickFormat");
            rdoFull.Content = SatelliteMessage.GetMessage("rdo_FullFormat");

            btnExecute.Content = SatelliteMessage.GetMessage("btn_execFormat");
        }

        /// <summary>
        /// Picks one of four message keys from whole disk versus drive and full versus quick, then
        /// puts the localized file-system name into {0}. The data-loss, notice and access-error
        /// texts are always appended, each after a blank line.
        /// </summary>
        private string GetConfirmMessage()
        {
            bool isDisk = CheckUtil.isSelectedDisk(deviceList.Rows[cmbDiskDrive.SelectedIndex]["Value"].ToString());
            FormatMode selectedFormat = (rdoQuick.IsChecked.Value ? FormatMode.Quick : FormatMode.Full);
            // FAT32 and NTFS are named explicitly. Any other type is named exFAT.
            string fsName = ((FileSystemItem)cmbFileSystem.SelectedItem).FSType == FileSystemTypes.FAT32 ? SatelliteMessage.GetMessage("cmb_FAT32") : ((((FileSystemItem)cmbFileSystem.SelectedItem).FSType == FileSystemTypes.NTFS) ? SatelliteMessage.GetMessage("cmb_NTFS") : SatelliteMessage.GetMessage("cmb_exFAT"));

            string message = "";
            if (isDisk && selectedFormat == FormatMode.Full)
            {
                message = "msg_Confirm_Disk_Full";
            }
            else if (isDisk && selectedFormat == FormatMode.Quick)
            {
                message = "msg_Confirm_Disk_Quick";
            }
            else if (!isDisk && selectedFormat == FormatMode.Full)
            {
                message = "msg_Confirm_Drive_Full";
            }
            else if (!isDisk && selectedFormat == FormatMode.Quick)
            {
                message = "msg_Confirm_Drive_Quick";
            }

            string formatConfirmMsg = SatelliteMessage.GetMessage(message).Replace("{0}", fsName);
            string removeAllDataMsg = SatelliteMessage.GetMessage("msg_Confirm_AllDataRemove");
            string attentionMsg = SatelliteMessage.GetMessage("msg_Confirm_Notice");
            string accessErrorMsg = SatelliteMessage.GetMessage("msg_Confirm_AccessError");

            string result = formatConfirmMsg +
                   Environment.NewLine + Environment.NewLine +
                   removeAllDataMsg +
                   Environment.NewLine + Environment.NewLine +
                   attentionMsg +
                   Environment.NewLine + Environment.NewLine +
                   accessErrorMsg;

            return result;
        }

        /// <summary>
        /// mode is not read. The method only sets Height to the value MainWindow uses.
        /// </summary>
        private void SetExchangeIndicationGrid(string mode)
        {
            this.Height = 366;
        }

        /// <summary>
        /// Rebuilds the file-system list with or without FAT32 and tries to keep the same file
        /// system selected. Going from three items to two, NTFS moves from 1 to 0 and exFAT from 2
        /// to 1, while FAT32 at 0 stays at 0 and so becomes NTFS. Going from two to three, each
        /// index moves up by one. No previous selection gives 0.
        /// </summary>
        private void ChangeShowFileSystem(bool FAT32_ON = true)
        {
            this.Dispatcher.Invoke(
            new System.Action(
            delegate ()
            {
                int selectedIndex = this.cmbFileSystem.SelectedIndex;
                int itemCnt = this.cmbFileSystem.Items.Count;

                this.cmbFileSystem.Items.Clear();

                if (FAT32_ON)
                {
                    this.cmbFileSystem.Items.Add(new FileSystemItem(SatelliteMessage.GetMessage("cmb_FAT32"), FileSystemTypes.FAT32));
                    this.cmbFileSystem.Items.Add(new FileSystemItem(SatelliteMessage.GetMessage("cmb_NTFS"), FileSystemTypes.NTFS));
                    this.cmbFileSystem.Items.Add(new FileSystemItem(SatelliteMessage.GetMessage("cmb_exFAT"), FileSystemTypes.exFAT));
                }
                else
                {
                    this.cmbFileSystem.Items.Add(new FileSystemItem(SatelliteMessage.GetMessage("cmb_NTFS"), FileSystemTypes.NTFS));
                    this.cmbFileSystem.Items.Add(new FileSystemItem(SatelliteMessage.GetMessage("cmb_exFAT"), FileSystemTypes.exFAT));
                }

                if (selectedIndex == -1)
                {
                    this.cmbFileSystem.SelectedIndex = 0;
                }
                else if (cmbFileSystem.Items.Count == itemCnt)
                {
                    this.cmbFileSystem.SelectedIndex = selectedIndex;
                }
                else if (cmbFileSystem.Items.Count < itemCnt)
                {
                    if (selectedIndex == 0)
                    {
                        this.cmbFileSystem.SelectedIndex = selectedIndex;
                    }
                    else
                    {
                        this.cmbFileSystem.SelectedIndex = selectedIndex - 1;
                    }
                }
                else
                {
                    this.cmbFileSystem.SelectedIndex = selectedIndex + 1;
                }
            }));
        }

        /// <summary>
        /// When the control is disabled, both tables are emptied, so stale disks are not shown when
        /// it is enabled again.
        /// </summary>
        public void IsEnabledChangedEventHandler(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsEnabled == false)
            {
                ListClean();
            }
        }

        private bool IsAccessErrorMsgShow()
        {
            // Returns true only when Environment.OSVersion reports version 10.0.
            OperatingSystem os = Environment.OSVersion;
            if (os.Version.Major == 10 && os.Version.Minor == 0)// Windows 10
            {
                return true;
            }
            else //Windows 8.1 or 7
            {
                return false;
            }
        }

        private childControl FindVisualChild<childControl>(System.Windows.DependencyObject obj)
                   where childControl : System.Windows.DependencyObject
        {
            // Depth-first search. Each child is tested before its own descendants, and the first
            // match wins. A null start returns null.
            if (obj == null)
                return null;

            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                System.Windows.DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(obj, i);

                if (child != null && child is childControl)
                    return (childControl)child;
                else
                {
                    childControl childOfChild = FindVisualChild<childControl>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }

            return null;
        }

        private void cmbDiskDrive_LayoutUpdated(object sender, EventArgs e)
        {
            // Runs on every layout pass of the combo. It finds the first ContentPresenter and the
            // first TextBlock inside it, which shows the selected item's text.
            System.Windows.Controls.ContentPresenter cont = FindVisualChild<System.Windows.Controls.ContentPresenter>(this.cmbDiskDrive);

            if (cont != null)
            {
                // target is the child within the ComboBox’s ControlTemplate  
                System.Windows.Controls.TextBlock text = FindVisualChild<System.Windows.Controls.TextBlock>(cont);

                if (text != null)
                {
                    // the text will be repeatedly truncated with the ellipse as the  
                    // window is resized narrower, and repeatedly replaced at the  
                    // original length when the window is resized wider again.  
                    text.TextTrimming = System.Windows.TextTrimming.CharacterEllipsis;

                    // Add a tool tip with the full text to aid the user in  
                    // cases where the displayed text is truncated.  
                    this.cmbDiskDrive.ToolTip = text.Text;
                }
            }
        }
    }
}
