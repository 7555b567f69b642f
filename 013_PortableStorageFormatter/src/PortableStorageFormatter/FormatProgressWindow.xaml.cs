/*
 * Runs one drive format on a BackgroundWorker behind a small progress window, and closes the
 * window when the work ends. The constructor reads the target drive, label, mode, file system and
 * type from Application.Current.Properties. It then chains one to three DoWork handlers: the PSF
 * wrapper format (FormatFAT32), a wait for the drive to reappear (DeviceReflesh), and FMIFS
 * FormatEx (FormatNTFS or the two-pass FormatType2). All handlers get the same DoWorkEventArgs, so
 * an e.Cancel set early makes FormatNTFS and FormatType2 skip their work. They also share
 * m_result, psfErrorCode and fat32progress, the offset that lets two stages fill one progress bar.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Management;
using Sony.PSFUtilWrapper;
using Sony.MemoryCardManagementUtility;
using PortableStorageFormatter.Common;

namespace PortableStorageFormatter
{
    /// <summary>
    /// FormatProgressWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class FormatProgressWindow : Window
    {
        /// <summary>
        /// FormatFAT32 casts the wrapper's getPSFErrorNo straight into this enum, so the numbers
        /// must match it. INIT means no result yet; the DONE failure branch treats it like
        /// ERR_FMT_OK when deciding whether to overwrite.
        /// </summary>
        public enum FormatResult
        {
            INIT = -1,
            ERR_FMT_OK = 0,
            ERR_FMT_DRIVE_ON_OVER_2TB_DISK = 1,
            ERR_FMT_NOT_MBR = 3,
            ERR_FMT_OVER_2TB_DISK = 4,
            ERR_FMT_INCLUDE_UNKNOWN_AREA_WIN = 5,
            ERR_FMT_NOT_SUPPORT_DISK_WIN = 7,
            ERR_FMT_CANCELED = 9,
            ERR_FMT_OPEN_DISK_FAILED = 10,
            ERR_FMT_GET_DISK_INFO_FAILED = 20,
            ERR_FMT_READ_WRITE_DISK_FAILED = 30,
            ERR_FMT_UNMOUNT_VOLUME_FAILED = 40,
            ERR_FMT_OPEN_VOLUME_FAILED = 50,
            ERR_FMT_READ_WRITE_VOLUME_FAILED = 60,
            ERR_FMT_INTERNAL_ERROR = 90
        };

        /// <summary>
        /// Static and replaced each time a window is built; FormatNTFS and FormatType2 read it for
        /// the file system name passed to FormatEx.
        /// </summary>
        public static SatelliteLibrary SatelliteMessage;

        private string driveLetter;
        private string volumeLabel;
        private FormatMode format;
        private FileSystemTypes fileSystem;
        private string driveIndex;  // 0から始まる物理ドライブインデックス.
        private FormatTypes formatType;
        /// <summary>
        /// Progress already shown on the bar. It is both where FormatCallBack(int) resumes counting
        /// and the offset the FormatEx callback adds to its own percentage.
        /// </summary>
        private int fat32progress = 0;
        private BackgroundWorker bw = null;
        /// <summary>
        /// Guards m_cancelFlag, which the UI thread writes on Cancel and the worker thread reads
        /// inside the format callbacks.
        /// </summary>
        private object thisLock = new object();
        private bool m_cancelFlag = false;
        /// <summary>
        /// Upper bound of the bar: 100 for one format stage, 200 when two stages run back to back.
        /// </summary>
        private int progressMaximum = 100;

        /// <summary>
        /// Drive letter used by FormatType2. Window_Closing unlocks this volume when it is not
        /// empty.
        /// </summary>
        public string DriveLetterType2 { get; private set; }
        private int ClusterSize { get; set; }

        /// <summary>
        /// Outcome of the whole run, written from the worker thread by the handlers and both
        /// callbacks.
        /// </summary>
        public FormatResult m_result = FormatResult.INIT;
        /// <summary>
        /// Four-digit error text set beside m_result: converted from the PSF wrapper in
        /// FormatFAT32, or fixed as "6030", "6040" or "6060" elsewhere.
        /// </summary>
        public string psfErrorCode = "";

        private string WINDOW_TITLE;
        private string LABEL_WORKING;
        private string BUTTON_CANCEL;


        /// <summary>
        /// Command codes FormatEx passes to its callback. Only PROGRESS, DONE, INSUFFICIENTRIGHTS,
        /// DISKLOCKEDFORACCESS and OUTPUT change state or log; the rest fall to default or are
        /// ignored.
        /// </summary>
        private enum CallbackCommand
        {
            PROGRESS = 0,
            DONEWITHSTRUCTURE = 1,
            UNKNOWN2 = 2,
            UNKNOWN3 = 3,
            UNKNOWN4 = 4,
            UNKNOWN5 = 5,
            INSUFFICIENTRIGHTS = 6,
            UNKNOWN7 = 7,
            DISKLOCKEDFORACCESS = 8,
            UNKNOWN9 = 9,
            UNKNOWNA = 10,
            DONE = 11,
            UNKNOWNC = 12,
            UNKNOWND = 13,
            OUTPUT = 14,
            STRUCTUREPROGRESS = 15,
        }
        
        /// <summary>
        /// The int return goes back to FormatEx: the callback returns 0 only when cancel is
        /// requested during PROGRESS, 1 otherwise.
        /// </summary>
        private delegate int FormatCallBackDelegate(CallbackCommand callBackCommand, int subActionCommand, IntPtr action);

        private const ulong DriveSize3TBT = (ulong)3 * 1000 * 1000 * 1000 * 1000;
        private const int ClusterSize128KB = 1024 * 128;
        private const int ClusterSize256KB = 1024 * 256;
        private const int ClusterSize1MB = 1024 * 1024;
        /// <summary>
        /// Pass counter for FormatType2. It starts at 0 and becomes 1 after the first FormatEx, so
        /// the second registered FormatType2 takes the retry branch.
        /// </summary>
        private uint FormatStep = 0;

        // Windows標準のフォーマットが use to exFAT formatting windows 10 version 2211
        // 遅いので move to the original function which uses FormatEx.
        [DllImport( "FMIFS.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern void FormatEx(string driveLetter, int mediaFlag, string fsType, string label, int quickFormat, int clusterSize, FormatCallBackDelegate callBackDelegate);

        /// <summary>
        /// DeviceReflesh calls this on the UI thread to write the exFAT label after the wrapper
        /// formatted with an empty one; the root path needs a trailing backslash.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool SetVolumeLabel(string lpRootPathName, string lpVolumeName);

        public FormatProgressWindow()
        {
            InitializeComponent();
            // Routes DebugLib warning and debug output into this window's SxSDebugLog writers.
            DebugLib.WriteLogActionW = WriteLineW;
            DebugLib.WriteLogActionD = WriteLineD;

            // Get Satellite Message.
            GetSatteliteMessage();
            // Set Control Context.
            SetControlContext();

            // Set Owner
            if (Application.Current.MainWindow.Dispatcher.CheckAccess())
            {
                this.Owner = Application.Current.MainWindow;
            }
            else
            {
                // When MainWindow belongs to another dispatcher, the Owner assignment is
                // marshalled there with a synchronous Invoke, so Owner is set before its
                // FlowDirection is read below.
                Application.Current.MainWindow.Dispatcher.Invoke(new Action(() =>
                {
                    this.Owner = Application.Current.MainWindow;
                }));
            }
            if (Owner.FlowDirection.Equals(FlowDirection.RightToLeft))
            {
                FlowDirection = FlowDirection.RightToLeft;
            }

            // Each key must already be set; a missing key makes ToString or the unboxing cast
            // throw, and the window is never built.
            driveLetter = Application.Current.Properties["DriveLetter"].ToString();
            volumeLabel = Application.Current.Properties["VolumeLabel"].ToString();
            format = (FormatMode)Application.Current.Properties["Format"];
            fileSystem = (FileSystemTypes)Application.Current.Properties["FileSystem"];
            driveIndex = Application.Current.Properties["DriveIndex"].ToString();
            formatType = (FormatTypes)Application.Current.Properties["FormatType"];

            progress.Minimum = 0.0;
            progress.Maximum = 100.0;
            progress.Value = 0.0;

            bw = new BackgroundWorker();
            // Required because both callbacks call ReportProgress, which throws when progress
            // reporting is off.
            bw.WorkerReportsProgress = true;

            // isSD is true when CheckUtil.isSelectedDisk returns false. FormatFAT32 and
            // FormatType2 repeat this test to choose between the whole physical drive and a single
            // volume.
            bool isSD = !CheckUtil.isSelectedDisk(driveLetter);
            if (!isSD && formatType == FormatTypes.Type2)
            {
                if (format == FormatMode.Full)
                {
                    // A full disk format fills 0..100 during partitioning (fat32progress 10, then
                    // 100), and FormatEx adds 0..100 on top, so 200. A quick one never moves
                    // fat32progress, so 100.
                    progressMaximum = 2 * 100;
                }
                else
                {
                    progressMaximum = 100;
                }
                bw.WorkerSupportsCancellation = true;
                FormatStep = 0;
                // Added twice so it runs twice in a row. The first pass (FormatStep 0) partitions
                // and formats; the second (FormatStep 1) formats again only if m_result is not
                // ERR_FMT_OK.
                bw.DoWork += new DoWorkEventHandler(FormatType2);
                bw.DoWork += new DoWorkEventHandler(FormatType2);
            }
            else if (isSD && formatType == FormatTypes.Type2)
            {
                progressMaximum = 100;
                FormatStep = 0;
                bw.WorkerSupportsCancellation = true;
                // Volume-only Type2 format runs a single pass with fat32progress left at 0.
                bw.DoWork += new DoWorkEventHandler(FormatType2);
            }
            else if (isSD && fileSystem == FileSystemTypes.NTFS) // exFAT will be returned earlier line of a condition of formatType == FormatTypes.Type2
            {
                // Single FormatEx call with cancellation off, so FormatNTFS does not look at
                // e.Cancel.
                bw.DoWork += new DoWorkEventHandler(FormatNTFS);
            }
            else if (!isSD && fileSystem == FileSystemTypes.NTFS)
            {
                // FormatFAT32's callback carries the bar to 100 and leaves fat32progress there;
                // FormatEx PROGRESS values are then added on top, e.g. 40 read gives 140.
                progressMaximum = 2 * 100;

                // WorkerSupportsCancellation doubles as a mode flag. FormatFAT32 reads it to force
                // a full format with an empty label, and DeviceReflesh and FormatNTFS read it to
                // honour e.Cancel.
                bw.WorkerSupportsCancellation = true;

                bw.DoWork += new DoWorkEventHandler(FormatFAT32);
                bw.DoWork += new DoWorkEventHandler(DeviceReflesh);
                bw.DoWork += new DoWorkEventHandler(FormatNTFS);
            }
            else
            {
                // Remaining cases: wrapper format with the chosen quick mode and label, then a
                // wait for the drive to reappear; no FormatEx call.
                bw.DoWork += new DoWorkEventHandler(FormatFAT32);
                bw.DoWork += new DoWorkEventHandler(DeviceReflesh);
            }
            // Set after the branch above, so the bar matches the number of stages chosen.
            progress.Maximum = progressMaximum;

            if (!isSD)
            {
                // Marks the physical drive as being formatted. FormatFAT32, DeviceReflesh and
                // FormatCallBack(int) clear it with null on failure, timeout or cancel.
                PSZFormatWrapper.SetFormattingPhysicalDrive(driveIndex);
            }
            // イベント登録.
            bw.ProgressChanged += new ProgressChangedEventHandler(SetProgressBar);
            // All handlers are attached before RunWorkerAsync, so no progress or completion event
            // is missed.
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(EndFormat);
            // フォーマット開始
            bw.RunWorkerAsync();
        }

        private void GetSatteliteMessage()
        {
            // メッセージ取得
            SatelliteMessage = new SatelliteLibrary(SatelliteResource.PSFSatelliteResource.ResourceManager, null);

            WINDOW_TITLE = SatelliteMessage.GetMessage("title_Format");
            LABEL_WORKING = SatelliteMessage.GetMessage("lblFormating");
            BUTTON_CANCEL = SatelliteMessage.GetMessage("btn_Cancel");
        }

        private void SetControlContext()
        {
            // コントロールのContextの設定
            this.DataContext = WINDOW_TITLE;

            labelWorking.Content = LABEL_WORKING;
            cancelButton.Content = BUTTON_CANCEL;
        }

        /// <summary>
        /// 進捗ウィンドウキャンセルボタン処理.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Only raises the flag; work stops when a callback next polls it, not through
            // BackgroundWorker.CancelAsync.
            SetCancelFlag(true);
        }

        /// <summary>
        /// フォーマット進捗ウィンドウが閉じられていた時の処理.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Releases the volume FormatType2 worked on; the other handlers leave DriveLetterType2
            // unset, so nothing is unlocked for them.
            if (DriveLetterType2 != null && DriveLetterType2 != string.Empty)
            {
                DiskController.UnLockVolume(DriveLetterType2);
            }
            // Set on every close, whatever m_result holds.
            DialogResult = true;
        }

        /// <summary>
        /// フォーマット進捗ウィンドウドラッグ処理.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void FormatFAT32(object sender, DoWorkEventArgs e)
        {
            // Still 0 when tested below, so the wrapper's last error is read after every format,
            // success included.
            int temporaryInt = 0;

            bool quickFlag;
            string volumeLabelForFormat = volumeLabel;
            // When the worker supports cancellation this is the first stage before NTFS, so it
            // runs full with no label; otherwise the user's mode decides.
            if (bw.WorkerSupportsCancellation)
            {
                quickFlag = false;
                volumeLabelForFormat = "";
            }
            else
            {
                quickFlag = FormatMode.Quick == format;
            }

            var psfFormat = new PSFFormatWrapper();
            // The wrapper reports progress through FormatCallBack(int); a false return from it
            // signals cancel.
            ProgressCallbackDelegate callback = FormatCallBack;
            psfFormat.setCallback(callback);
            // A whole disk is formatted through its device object with the chosen FAT32 or exFAT
            // type; otherwise the wrapper formats the "X:" volume.
            if (CheckUtil.isSelectedDisk(driveLetter))
            {
                string fsType = "FAT32";
                if (FileSystemTypes.exFAT == fileSystem)
                {
                    fsType = "exFAT";
                }
                string deviceObj = "PHYSICALDRIVE" + driveIndex;
                psfFormat.doFormatDisk(deviceObj, quickFlag, volumeLabelForFormat, fsType);
            }
            else // Is SD
            {
                string drive = driveLetter + ":";
                psfFormat.doFormatVolume(drive, quickFlag, volumeLabel);
            }
            if (0 == temporaryInt)
            {
                // Converts the wrapper's code into psfErrorCode, and its error number into
                // m_result via the FormatResult cast.
                psfErrorCode = PSZFormatErrorCode.ConvertCode(psfFormat.getLastError().getPSFErrorCode());
                psfFormat.getLastError().getWhat();
                psfFormat.getLastError().getCode();
                temporaryInt = (int)psfFormat.getLastError().getPSFErrorNo();
                m_result = (FormatResult)temporaryInt;
            }

            // フォーマットに失敗したら進捗ウィンドウを表示したままで終了しても良いが、
            // その場合は別スレッドによるアンマウント/マウントまで終了できません。
            if (FormatResult.ERR_FMT_OK != m_result)
            {
                // SetFormattingPhysicalDrive is invoked on the UI thread.
                Dispatcher.Invoke(new Action(() =>
                {
                    PSZFormatWrapper.SetFormattingPhysicalDrive(null);
                }));
            }
        }

        private void FormatNTFS(object sender, DoWorkEventArgs e)
        {
            // Skips FormatEx when DeviceReflesh cancelled after a failed or timed-out first stage;
            // this only applies when cancellation is enabled.
            if (bw.WorkerSupportsCancellation && e.Cancel)
            {
                return;
            }

            // The file system name is the localized combo text from the satellite resources.
            string fs = fileSystem == FileSystemTypes.FAT32
                ? SatelliteMessage.GetMessage("cmb_FAT32") : SatelliteMessage.GetMessage("cmb_NTFS");
            FormatCallBackDelegate callBack = new FormatCallBackDelegate(FormatCallBack);
            // driveLetter may be the new letter DeviceReflesh stored after the first stage.
            // Results arrive through the FormatEx callback, which writes m_result.
            FormatEx(driveLetter + ":", 0x0C, fs, volumeLabel, IsQuick(), 0, callBack);
        }

        // ドライブレターのリフレッシュ
        private void DeviceReflesh(object sender, DoWorkEventArgs e)
        {
            // Empties the wrapper's device list before it is refilled below.
            PSZFormatWrapper.ListClean();
            string afterDriveLetter = string.Empty;

            // 途中ウィンドウキャンセルは無し.
            if (formatType == default(FormatTypes))
            {
                // Only with the default FormatTypes is the new first drive looked up on the
                // physical drive; otherwise afterDriveLetter stays empty and the list below is fed
                // an empty name.
                PSFFormatWrapper psfDiskInfo = new PSFFormatWrapper();
                afterDriveLetter = psfDiskInfo.findFirstDrive("PHYSICALDRIVE" + driveIndex);

                if (bw.WorkerSupportsCancellation)
                {
                    if (FormatResult.ERR_FMT_OK == m_result)
                    {
                        // Later handlers such as FormatNTFS then format the letter the drive came
                        // back with, without the colon.
                        driveLetter = afterDriveLetter.Replace(":", "");
                    }
                    else
                    {
                        // Skips the wait when the first stage already failed, and marks e.Cancel
                        // so FormatNTFS returns.
                        e.Cancel = true;
                        return;
                    }
                }
            }

            bool isFound = false;
            // True until the exFAT label has been written once, so the label is applied on only
            // one retry.
            bool skip = true;

            // 試行リトライ
            for (int cnt = 1; 20 >= cnt; ++cnt)
            {
                // Up to 20 tries, about one second apart. Each try reloads the device list under
                // the wrapper's sync object on the UI thread, then checks whether the disk is
                // listed again.
                Dispatcher.Invoke(new Action(() =>
                {
                    // Device list Reread
                    lock (PSZFormatWrapper.GetSyncObject())
                    {
                        PSZFormatWrapper.SetDeviceListDataSrc(new List<string> { afterDriveLetter.Replace(":", "") });
                    }
                }));

                Dispatcher.Invoke(new Action(() =>
                {
                    if (PSZFormatWrapper.ExistDiskInfoData(driveIndex))
                    {
                        // ボリューム名の個別設定は最初の1回だけ行う.
                        if (FileSystemTypes.exFAT == fileSystem && string.Empty != volumeLabel)
                        {
                            if (skip)
                            {
                                // Failure keeps isFound false, so later tries repeat the label
                                // write until the loop runs out.
                                if (false == SetVolumeLabel(PSZFormatWrapper.GetFirstDriveFromDeviceListData() + @":\", volumeLabel))
                                {
                                    m_result = FormatResult.ERR_FMT_READ_WRITE_VOLUME_FAILED;
                                    psfErrorCode = "6060";
                                    return;
                                }
                                skip = false;
                                // Leaves without setting isFound, so the drive is only reported
                                // found on the next try, one second after the label write.
                                return;
                            }
                        }
                        isFound = true;
                    }
                }));

                if (isFound)
                {
                    break;
                }

                System.Threading.Thread.Sleep(1000);

                // The device list is reread a second time on the fifth try.
                if (5 == cnt)
                {
                    // Device list Reread
                    Dispatcher.Invoke(new Action(() =>
                    {
                        lock (PSZFormatWrapper.GetSyncObject())
                        {
                            PSZFormatWrapper.SetDeviceListDataSrc(new List<string> { afterDriveLetter.Replace(":", "") });
                        }
                    }));
                }
            }

            // After about 20 seconds with no device and no cancel request, the run is marked
            // failed with 6030. e.Cancel stops FormatNTFS.
            if (false == isFound && GetCancelFlag() == false)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    PSZFormatWrapper.SetFormattingPhysicalDrive(null);
                }));

                WriteLineW("Remount time out.");
                m_result = FormatResult.ERR_FMT_READ_WRITE_DISK_FAILED;
                psfErrorCode = "6030";
                e.Cancel = true;
                return;
            }
        }

        // FAT32フォーマットコールバック関数. 
        private bool FormatCallBack(int value)
        {
            // Reports each step between the last value and the new one with a 2 ms pause, e.g.
            // fat32progress 10 and value 13 report 11, 12 and 13. A value at or below
            // fat32progress reports nothing.
            int add = fat32progress +1;
            for (int i = add; i <= value; i++)
            {
                System.Threading.Thread.Sleep(2); // この間隔で表示の増減が変わってくる。
                bw.ReportProgress(i, FormatMode.Quick);
            }
            // Kept even on cancel, so a later FormatEx stage adds its progress on top of it.
            fat32progress = value;

            // workerがキャンセルしたかどうか調べます。 
            if (GetCancelFlag())
            {
                // Cancel is noticed only when the wrapper calls back, so it takes effect at the
                // next progress report.
                m_result = FormatResult.ERR_FMT_CANCELED;
                Dispatcher.Invoke(new Action(() =>
                {
                    PSZFormatWrapper.SetFormattingPhysicalDrive(null);
                }));
                return false;
            }
            return true;
        }

        // FormatEx内で利用されるメソッド.
        private int FormatCallBack(CallbackCommand callBackCommand, int subActionCommand, IntPtr action)
        {
            try
            {
                switch (callBackCommand)
                {
                    // Result and code set here survive DONE failure; the DONE branch does not
                    // overwrite them.
                    case CallbackCommand.DISKLOCKEDFORACCESS:
                        WriteLineW("Format call back:Disk locked for access.");
                        m_result = FormatResult.ERR_FMT_UNMOUNT_VOLUME_FAILED;
                        psfErrorCode = "6040";
                        break;

                    case CallbackCommand.DONE:
                        // A null action pointer leaves m_result as it was.
                        if (action != IntPtr.Zero)
                        {
                            // The byte at action is the outcome flag; 0x01 is success and any
                            // other value falls to the failure branch.
                            if (Marshal.ReadByte(action) == 0x01)
                            {
                                m_result = FormatResult.ERR_FMT_OK;
                                if (FormatMode.Full == format)
                                {
                                    // フルフォーマットならクリックサイズの算出で必要な時間を試算して
                                    // プログレスバーに時間をかけて反映.
                                    for (int cnt = 1; cnt <= progressMaximum; ++cnt)
                                    {
                                        System.Threading.Thread.Sleep(2);
                                        bw.ReportProgress(cnt + fat32progress, FormatMode.Full);
                                    }
                                }
                            }
                            else
                            {
                                // A failure keeps any more specific result already set by an
                                // earlier callback, such as DISKLOCKEDFORACCESS. Only a result
                                // still at INIT or ERR_FMT_OK becomes an internal error.
                                if (FormatResult.INIT == m_result || FormatResult.ERR_FMT_OK == m_result)
                                {
                                    m_result = FormatResult.ERR_FMT_INTERNAL_ERROR;
                                    psfErrorCode = "6060";
                                }
                                WriteLineW("Format call back:Failed");
                            }
                        }
                        break;

                    case CallbackCommand.INSUFFICIENTRIGHTS:
                        WriteLineW("Format call back:Insufficient Rights");
                        m_result = FormatResult.ERR_FMT_READ_WRITE_DISK_FAILED;
                        psfErrorCode = "6030";
                        break;

                    case CallbackCommand.OUTPUT:
                        WriteLineW("Format call back:Output");
                        break;

                    case CallbackCommand.PROGRESS:
                        // action points to a 32-bit percentage, shifted by fat32progress so a
                        // second stage continues the bar; e.g. fat32progress 100 and 40 read give
                        // 140.
                        bw.ReportProgress(Marshal.ReadInt32(action) + fat32progress, FormatMode.Quick);

                        // キャンセルが指示されたら0を返す.
                        if (GetCancelFlag())
                        {
                            m_result = FormatResult.ERR_FMT_CANCELED;
                            return 0;
                        }
                        break;

                    case CallbackCommand.DONEWITHSTRUCTURE:
                        break;

                    case CallbackCommand.STRUCTUREPROGRESS:
                        break;

                    default:
                        WriteLineW("Format call back:-");
                        break;
                }
            }
            catch
            {
            }
            // Exceptions in the switch are swallowed and the format continues; only the cancel
            // path returns 0.
            return 1;
         }

        // プログレスバー反映.
        private void SetProgressBar(object sender, ProgressChangedEventArgs e)
        {
            // BackgroundWorker raises this on the thread that started the worker, so the bar can
            // be set directly.
            progress.Value = e.ProgressPercentage;
        }

        // フォーマット終了処理.
        private void EndFormat(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after every DoWork handler has returned, whatever the result; the close goes
            // through Window_Closing.
            Close();
        }

        /// <summary>
        /// フォーマットキャンセルフラグセット処理.
        /// </summary>
        private void SetCancelFlag(bool cancelFlag)
        {
            // Setter and getter lock the same object, so the worker thread sees the latest value.
            lock (thisLock)
            {
                m_cancelFlag = cancelFlag;
            }
        }
        /// <summary>
        /// フォーマットキャンセルフラグ取得処理.
        /// </summary>
        private bool GetCancelFlag()
        {
            lock (thisLock)
            {
                return m_cancelFlag;
            }
        }

        // Drive Formatシーケンス実行.
        private void FormatType2(object sender, DoWorkEventArgs e)
        {
            bool isOk = false;
            // When step 0 ended early, FormatStep is still 0 on the second pass, so
            // DriveLetterType2 is cleared again before the e.Cancel check returns.
            if (FormatStep == 0)
            {
                DriveLetterType2 = string.Empty;
            }

            // A cancel from the first pass makes the second pass return here without touching the
            // disk.
            if (bw.WorkerSupportsCancellation && e.Cancel)
            {
                return;
            }

            if (FormatStep == 0)
            {
                // This is "Disk" format sequence.
                if (CheckUtil.isSelectedDisk(driveLetter))
                {
                    // Disk Format Sequence (Using DriveLayoutEx)
                    // ① Dismount -> ② Safe Clear -> ③ Create GPT -> ④ Create Partion -> ⑤ Refresh drive latter -> ⑥ Format

                    // ① Drive Dismount.
                    string deviceID = @"\\.\PHYSICALDRIVE" + driveIndex;
                    // Lists every volume letter currently on the physical drive, so all of them
                    // can be dismounted before the layout is rewritten.
                    List<string> drivelatter = null;
                    drivelatter = GetDriveLatterString(deviceID);

                    // Dismount logical volume
                    if (drivelatter != null && drivelatter.Count > 0)
                    {
                        // A failed dismount is only logged; the sequence goes on to rewrite the
                        // layout.
                        var ret = DiskController.DismountVolume(drivelatter.ToArray());
                        if (!ret)
                        {
                            WriteLineW("Dismount failed."+ drivelatter.ToString()); ;
                        }
                    }

                    // ② セキュアのための一応の0書き込みは見送り.
                    if (format == FormatMode.Full)
                    {
                        // A full format shows 10 of its 200 steps once the volumes are dismounted.
                        fat32progress = 10;
                        bw.ReportProgress(fat32progress, FormatMode.Quick);
                    }
                    drivelatter = null;
                    // ③ Create GPT and ④ Create Partition.
                    ulong sizeCheck = 0;
                    // A return of 0 means the GPT layout was not written; any other value is
                    // treated as the disk size and used for the cluster size below.
                    sizeCheck = DiskController.SetDriveLayoutExForGPT(deviceID);
                    if (0 == sizeCheck)
                    {
                        isOk = false;
                    }
                    else
                    {
                        isOk = true;
                    }

                    // ⑤ Drive Letter Get. Wait for Timeout period. (Timeout : 30sec)
                    if (isOk)
                    {
                        isOk = false;
                        // Polls for up to 30 seconds until Windows assigns a letter to the new
                        // partition.
                        for (int loop = 0; 30 > loop; ++loop)
                        {
                            System.Threading.Thread.Sleep(1000);
                            drivelatter = GetDriveLatterString(deviceID);
                            if (drivelatter != null && drivelatter.Count > 0)
                            {
                                isOk = true;
                                break;
                            }
                        }
                    }
                    // No letter within the timeout fails the run with 6030; e.Cancel stops the
                    // second pass.
                    if (false == isOk || drivelatter == null || 0 == drivelatter.Count)
                    {
                        WriteLineW("New partition not found.");
                        m_result = FormatResult.ERR_FMT_READ_WRITE_DISK_FAILED;
                        psfErrorCode = "6030";
                        e.Cancel = true;
                        return;
                    }
                    // Cancel is checked here, after repartitioning and before formatting.
                    if (GetCancelFlag())
                    {
                        m_result = FormatResult.ERR_FMT_CANCELED;
                        e.Cancel = true;
                        return;
                    }
                    // Only the first letter found on the drive is formatted.
                    DriveLetterType2 = drivelatter[0];

                    // ⑥ Drive Information Check.
                    for (int loop = 0; 10 > loop; ++loop)
                    {
                        // Up to 10 tries, with a one-second pause after each exception. The first
                        // DriveInfo built without an exception is logged and ends the loop,
                        // whether or not the drive is ready.
                        try
                        {
                            DriveInfo check = new DriveInfo(DriveLetterType2);
                            if (null != check)
                            {
                                WriteLineW("Target information." + DriveLetterType2 + "/" + check.IsReady.ToString() + "/" + ((null != check.DriveFormat) ? check.DriveFormat : "Unknown"));
                                break;
                            }
                            else
                            {
                                WriteLineW("Drive info unknown. Go retry." + DriveLetterType2);
                            }
                        }
                        catch
                        {
                            WriteLineW("Drive info exception. Go retry." + DriveLetterType2);
                            System.Threading.Thread.Sleep(1000);
                            continue;
                        }
                    }

                    // ⑦ Format.
                    if (format == FormatMode.Full)
                    {
                        // Partitioning counts as the first 100 of 200 steps; FormatEx progress is
                        // added on top.
                        fat32progress = 100;
                        bw.ReportProgress(fat32progress, FormatMode.Quick);
                    }

                    // Get Cluster size.
                    ClusterSize = GetClusterSize(sizeCheck);
                    // ClusterSize always comes from GetClusterSize here, so it is 1 MB until the
                    // NTFS branch below resets it.
                    WriteLineW("Disk format." + ((null != DriveLetterType2) ? DriveLetterType2 : "Unknown") + "/" + ClusterSize.ToString());
                }
                else
                {
                    // Format Sequence of SD or USB disk is top priority this application.
                    // And also, if same sequence (How to Drive Format and create exFAT and NTFS file system) has ISSUE,
                    // the release schedule will be DELAY.

                    // So, we must check for done format sequence at both isSD (SD / USB Disk) and isHD (SSD / HDD).
                    // So, this sequence is Drive Format.

                    // Get Drive letter.
                    DriveLetterType2 = driveLetter + @":";
                    try
                    {
                        // TotalSize throws when the volume is not ready; that fails the run with
                        // 6030 before FormatEx is called.
                        DriveInfo check = new DriveInfo(DriveLetterType2);
                        ClusterSize = GetClusterSize((ulong)check.TotalSize);
                    }
                    catch
                    {
                        WriteLineW("Drive format parametor create failed.");
                        m_result = FormatResult.ERR_FMT_READ_WRITE_DISK_FAILED;
                        psfErrorCode = "6030";
                        e.Cancel = true;
                        return;
                    }
                    WriteLineW("Drive format."+ DriveLetterType2 + "/" + ClusterSize.ToString());
                }
            }
            else if (FormatStep == 1)
            {
                // Second pass: nothing to do when the first FormatEx succeeded.
                if (FormatResult.ERR_FMT_OK == m_result)
                {
                    return;
                }

                // Empty when the first pass stopped before a letter was known, so there is nothing
                // to retry.
                if (DriveLetterType2 == string.Empty)
                {
                    return;
                }

                WriteLineW("Drive format retry." + DriveLetterType2);
                // Puts the bar back to 100 so the retry's FormatEx progress fills 100..200 again.
                if (format == FormatMode.Full)
                {
                    fat32progress = 100;
                    bw.ReportProgress(fat32progress, FormatMode.Quick);
                }
            }

            if (bw.WorkerSupportsCancellation && e.Cancel)
            {
                return;
            }

            //Drive Format
            string fs = string.Empty;
            // NTFS gets cluster size 0 and exFAT keeps the 1 MB value; any other file system ends
            // the pass with e.Cancel and no format.
            if (fileSystem == FileSystemTypes.NTFS)
            {
                fs = SatelliteMessage.GetMessage("cmb_NTFS");
                ClusterSize = 0; // 変更移行はデフォルト設定.当面この対応で期待する機能・用途は満たせる.
            }
            else if (fileSystem == FileSystemTypes.exFAT)
            {
                fs = SatelliteMessage.GetMessage("cmb_exFAT");
            }
            else
            {
                // この流れできた場合はFAT32ということなのでそのまま終了する.
                e.Cancel = true;
                // FormatStep is not advanced here, so the second pass restarts at step 0 and
                // returns at the e.Cancel check.
                return;
            }

            // callbackの本質化
            FormatCallBackDelegate callBack = new FormatCallBackDelegate(FormatCallBack);
            // The callback writes m_result while FormatEx runs. FormatStep is advanced afterwards
            // whatever the outcome, so the second registered handler runs the retry branch.
            FormatEx(DriveLetterType2, 0x0C, fs, volumeLabel, IsQuick(), ClusterSize, callBack);

            // Sequence Progress.
            FormatStep += 1;

            return;
        }

        // ドライブレター取得 string型.
        private List<string> GetDriveLatterString(string deviceID)
        {
            // Two WMI ASSOCIATORS queries: physical drive to partitions, then each partition to
            // its logical disks, whose DeviceID is a letter such as "E:".
            ManagementObjectSearcher mosDiskDrives = new ManagementObjectSearcher();
            ManagementObjectCollection moc = null;
            ManagementObjectSearcher mosDiskPartitions = new ManagementObjectSearcher();
            List<string> retValue = new List<string>();

            // ドライブレターを取得
            mosDiskDrives.Query.QueryString = @"ASSOCIATORS OF {Win32_DiskDrive.DeviceID='" + deviceID + @"'} WHERE AssocClass = Win32_DiskDriveToDiskPartition";

            // 接続されているドライブ一覧を取得
            moc = mosDiskDrives.Get();

            // Only the enumeration is inside the try; an error from the first Get propagates to
            // the caller.
            try
            {
                // ドライブ毎にループ
                foreach (ManagementObject drive in moc)
                {
                    // The property value is prefixed and then stripped again below, which leaves
                    // the plain partition DeviceID for the second query.
                    string subDeviceID = @"DeviceID" + "  " + ((drive["DeviceID"] != null) ? drive["DeviceID"].ToString() : "Unknown");
                    // サブ処理
                    if (subDeviceID != "Unknown")
                    {
                        subDeviceID = subDeviceID.Replace("DeviceID  ", "");

                        mosDiskPartitions.Query.QueryString = "ASSOCIATORS OF {Win32_DiskPartition.DeviceID='" + subDeviceID + "'} WHERE AssocClass = Win32_LogicalDiskToPartition";

                        foreach (ManagementObject partition in mosDiskPartitions.Get())
                        {
                            // ドライブレター取得
                            string driveLetter = partition["DeviceID"] != null ? partition["DeviceID"].ToString() : string.Empty;
                            // A logical disk without a DeviceID adds an empty string; callers use
                            // element 0 or only check Count.
                            retValue.Add(driveLetter);
                        }
                    }
                }
            }
            catch (ManagementException ex)
            {
                WriteLineW("ManagementException! Get drive latter from device id." + ex.ToString());
                // A WMI error gives an empty list, which callers treat as no letter yet.
                retValue.Clear();
            }
            catch (Exception)
            {
                // Any other exception is rethrown unchanged.
                throw;
            }

            return retValue;
        }

        // FormatExに渡すフォーマット指定値取得.
        private int IsQuick()
        {
            // Quick maps to 1 and every other mode to 0, as the quickFormat argument of FormatEx.
            if (FormatMode.Quick == format)
            {
                return 1;
            }

            return 0;
        }

        // Size Constract Cluster Size
        // ドライブサイズに応じたクラスター数取得.
        private int GetClusterSize(ulong size)
        {
            // Every size maps to ClusterSize1MB, 1,048,576 bytes, so both callers get 1 MB
            // clusters; the NTFS branch of FormatType2 later overrides it with 0.
            return ClusterSize1MB;
        }

        private void WriteLine(string debugMessage, string releaseMessage = "")
        {
            // Passes separate debug and release texts; with the default the release text is empty.
            SxSDebugLog.WriteLine(debugMessage, releaseMessage);
        }
        private void WriteLineW(string message)
        {
            // Sends the same text as both the debug and the release message; DebugLib warnings are
            // routed here.
            SxSDebugLog.WriteLine(message, message);
        }
        private void WriteLineD(string message)
        {
            // Debug text only; DebugLib debug output is routed here.
            SxSDebugLog.WriteLine(message);
        }

    }
}
