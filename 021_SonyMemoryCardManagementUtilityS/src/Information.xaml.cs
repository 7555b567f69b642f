/*
 * Shows the stored record for the card in a selected drive: series, model, dates, comment,
 * capacity, file system, available recording time per mode, and either a lifetime status signal or
 * an annotation explaining why no status exists. UpdateControl is the entry point: it moves to the
 * UI thread, looks the card's record up by serial number through driveList and DataManagementLib,
 * reads device state from an SxSDataManagement session, then fills the controls. currentMediaInfo,
 * needUpdate and deviceType are shared between these steps, and SetChart relies on the last two
 * having been set by GetInformationByInsertedMedia earlier in the same update. The edit button,
 * the visibility handler and the registry-change event re-read or redraw from currentMediaInfo.
 * ClearContent empties and disables everything when no record is present.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Sony.MemoryCardManagementUtility.SxS.Information
{
    /// <summary>
    /// Information.xaml の相互作用ロジック
    /// </summary>
    public partial class Information : UserControl, Sony.MemoryCardManagementUtility.SxS.Main.IFunctions
    {
        #region privateMembers
        /// <summary>
        /// Record of the card in the current drive. It is null when no drive is selected, no serial
        /// number is found, the serial is not yet registered, or the read fails. The chart refresh,
        /// the edit button and the visibility handler all test it before use.
        /// </summary>
        private DataManagement.MediaInfo currentMediaInfo = null;   // select medialinfo
        /// <summary>
        /// Copied from dm.NeedUpdate on each successful drive open, and read only by SetChart to
        /// choose the annotation shown when no status is available.
        /// </summary>
        private bool needUpdate = false;    // check for updating satellite
        /// <summary>
        /// Copied from dm.Type alongside needUpdate; SetChart uses it to pick between the
        /// driver-update and the device-update annotation.
        /// </summary>
        private SxS.SxSAccess.SxSAccessLib.DeviceType deviceType;   // check device is external or internal for error message.
        #endregion

        /// <summary>
        /// data of function
        /// </summary>
        public FunctionData functionData
        {
            get;
            set;
        }

        /// <summary>
        /// Drivelist
        /// </summary>
        public Main.DriveList driveList
        {
            get;
            set;
        }

        /// <summary>
        /// Get or set boolean of enabling or disabling in your function.
        /// </summary>
        public bool IsControlEnabled
        {
            get
            {
                return IsEnabled;
            }
            set
            {
                // Disabling also sets the UserControl's own IsEnabled, so ClearContent greys out
                // the whole panel, not only the edit button and the combo box.
                IsEnabled = value;
                buttonEdit.IsEnabled = value;
                comboboxRecMode.IsEnabled = value;
            }
        }
        #region (Localized)SatelliteMessage Member
        private String STR_NO_SUPPORT;

        private String LABEL_TITLE_SERIES;
        private String LABEL_TITLE_MODELNAME;
        private String LABEL_TITLE_CAPACITY;
        private String LABEL_TITLE_LASTESTMEDIA_INFO;
        private String LABEL_TITLE_LASTUPDATE;
        private String LABEL_TITLE_REGISTERED_DATE;
        private String LABEL_TITLE_AVAILABLE_REC_TIME;
        private String LABEL_TITLE_REC_MODE;
        private String LABEL_TITLE_REWRITING_LIFE;
        private String LABEL_TITLE_COMMENT;
        private String LABEL_TITLE_FILESYSTEM;

        #region Message
        private String MSG_SXSONE_NO_SUPPORTED_REWRITING_LIFE;
        #endregion

        private String BUTTON_TITLE_EDIT;
        private String TEXT_STATUS_MSG_NEED_TO_UPDATE_HANUMANN;
        private String TEXT_STATUS_MSG_NEED_TO_UPDATE_SXS_DRIVER;
        private String TEXT_STATUS_NO_SUPPORT_REWRITING_LIFE;
        private String TEXT_STATUS_NOT_GET_MEDIA_INFO;
        #endregion
        #region (Localized)SatelliteMessage
        /// <summary>
        /// get SatelliteMessage
        /// </summary>
        private void GetSatteliteMessage()
        {
            #region Chart
            // These three chart texts use the same message IDs as the annotation texts loaded
            // further down; both sets are needed because the chart and this control keep separate
            // copies.
            ChartRapper.ChartMessages.MSG_NEED_TO_UPDATE_HANUMANN = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0008");
            ChartRapper.ChartMessages.MSG_NEED_TO_UPDATE_SXS_DRIVER = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0009");
            ChartRapper.ChartMessages.MSG_NO_SUPPORT_REWRITING_LIFE = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0006");
            #endregion
            #region ControlLabel
            STR_NO_SUPPORT = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0000");
            LABEL_TITLE_SERIES = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0002");
            LABEL_TITLE_MODELNAME = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0003");
            LABEL_TITLE_CAPACITY = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0004");
            LABEL_TITLE_LASTESTMEDIA_INFO = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0005");
            LABEL_TITLE_LASTUPDATE = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0006");
            LABEL_TITLE_REGISTERED_DATE = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0007");
            LABEL_TITLE_AVAILABLE_REC_TIME = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0002");
            LABEL_TITLE_REC_MODE = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0003");
            LABEL_TITLE_REWRITING_LIFE = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0008");
            LABEL_TITLE_COMMENT = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0009");
            LABEL_TITLE_FILESYSTEM = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_002B");
            #endregion
            #region Message
            // Relies on STR_NO_SUPPORT having been loaded above, so this assignment must stay
            // after it.
            MSG_SXSONE_NO_SUPPORTED_REWRITING_LIFE = STR_NO_SUPPORT;
            #endregion
            #region Chart
            ChartRapper.ChartMessages.MSG_LIFETIME_OVER_LIMIT = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0022");
            ChartRapper.ChartMessages.MSG_LIFETIME_OVER_WARNING = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0021");
            #endregion
            BUTTON_TITLE_EDIT = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0100_0002");
            #region StatusSignal
            StatusSignal.StatusMessages.MSG_LIFETIME_OVER_LIMIT = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0047");
            StatusSignal.StatusMessages.MSG_LIFETIME_OVER_WARNING = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0048");
            StatusSignal.StatusMessages.MSG_LIFETIEM_NORMAL = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0049");
            StatusSignal.StatusMessages.MSG_MEDIA_STATUS_BAD = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0045");
            StatusSignal.StatusMessages.MSG_MEDIA_STATUS_WARNING = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0044");
            StatusSignal.StatusMessages.MSG_MEDIA_STATUS_GOOD = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0043");
            #endregion
            #region medialifetimestatus
            TEXT_STATUS_MSG_NEED_TO_UPDATE_HANUMANN = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0008");
            TEXT_STATUS_MSG_NEED_TO_UPDATE_SXS_DRIVER = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0009");
            TEXT_STATUS_NO_SUPPORT_REWRITING_LIFE = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0006");
            TEXT_STATUS_NOT_GET_MEDIA_INFO = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_004C");
            #endregion
        }
        #endregion

        #region SetControlText
        /// <summary>
        /// set control text
        /// </summary>
        private void SetControlText()
        {
            labelModelName.Content = LABEL_TITLE_MODELNAME;
            labelCapacity.Content = LABEL_TITLE_CAPACITY;
            labelRegistereddate.Content = LABEL_TITLE_REGISTERED_DATE;
            labelSeries.Content = LABEL_TITLE_SERIES;
            labelLastestMediaInfo.Content = LABEL_TITLE_LASTESTMEDIA_INFO;
            labelAvailableRecTime.Content = LABEL_TITLE_AVAILABLE_REC_TIME;
            labelRecMode.Content = LABEL_TITLE_REC_MODE;
            // The rewriting-life title goes to a property of the chart control rather than to a
            // label's Content.
            mainChart.labelContentRewritingLifeTime = LABEL_TITLE_REWRITING_LIFE;
            labelComment.Content = LABEL_TITLE_COMMENT;
            labelFileSystem.Content = LABEL_TITLE_FILESYSTEM;
            buttonEdit.Content = BUTTON_TITLE_EDIT;
            // The status-signal title is looked up here directly instead of being kept in a field
            // like the other labels.
            MediaStatusSginal.labelContentTilte = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0046");
        }
        #endregion
        #region constructor
        /// <summary>
        /// constructor
        /// </summary>
        public Information()
        {
            // Order matters: the named controls exist only after InitializeComponent, and
            // SetControlText reads the fields that GetSatteliteMessage fills.
            this.InitializeComponent();
            this.SetFunctionData();
            this.GetSatteliteMessage();
            this.SetControlText();
            comboboxRecMode.Initialize();
            // Any registry change raised by Main redraws the lifetime chart of the card currently
            // shown.
            Main.Main.ChangeRegistryValueEvent += new ChangeRegistryValueEventHandler(ChangeRegistryValueOfRewritingLifeTime);
        }
        #endregion

        #region UpdateControl
        /// <summary>
        /// update control
        /// </summary>
        /// <param name="drive">drive string</param>
        /// <returns></returns>
        public bool UpdateControl(string drive)
        {
            // Called from other threads too. The call is re-run synchronously on the UI thread,
            // and that path always reports true.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { UpdateControl(drive); }));
                return true;
            }

            // initialize
            if (drive != string.Empty)
            {
                // Set media information 
                this.currentMediaInfo = new SxS.DataManagement.MediaInfo();
                // Replaces the freshly created instance with the looked-up record, which is null
                // in every failure case of GetMediaInformation.
                this.currentMediaInfo = this.IniitializeMediaInfomation(drive);
                // With no record, the previous card's fields are cleared before this card's
                // capacity, file system and rec modes are read.
                if (this.currentMediaInfo == null)
                    this.ClearContent();
                // Set inforamtion of system information
                this.GetInformationByInsertedMedia(drive);
                // Set contents to controls
                this.SetAllContents(drive);
            }
            else
            {
                // An empty drive string means no selection: the record is dropped, so later chart
                // refreshes and edits do nothing.
                this.currentMediaInfo = null;
                this.ClearContent();
            }

            return true;
        }
        #endregion

        #region SetFunctionData
        /// <summary>
        /// set function data
        /// </summary>
        private void SetFunctionData()
        {
            // Fixed title and description for this function; "MEDIAINFO" is used for both.
            this.functionData = new FunctionData();
            this.functionData.title = "MEDIAINFO";
            this.functionData.description = "MEDIAINFO";
        }
        #endregion

        #region ChangeRegistryValueOfRewritingLifeTime
        /// <summary>
        /// レジストリ値が変わった際に、ライフ泣く時間チャートの目盛りを更新します。
        /// </summary>
        public void ChangeRegistryValueOfRewritingLifeTime()
        {
            // Raised through Main's event, possibly off the UI thread, so it re-enters itself
            // through the dispatcher before touching controls.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { ChangeRegistryValueOfRewritingLifeTime(); }));
                return;
            }
            // With no record shown there is nothing to redraw.
            if (currentMediaInfo != null)
            {
                this.SetChart(currentMediaInfo.Data.LifetimeStatus, currentMediaInfo.Data.Series);
            }
        }
        #endregion

        #region ClearContent
        /// <summary>
        /// clear content
        /// </summary>
        private void ClearContent()
        {
            // Resets the combo box and makes it and its label visible again, undoing the hiding
            // done for the special series in GetInformationByInsertedMedia.
            comboboxRecMode.Initialize();
            comboboxRecMode.Visibility = Visibility.Visible;
            labelRecMode.Visibility = Visibility.Visible;
            labelValueSeries.Content = string.Empty;
            labelValueModelName.Content = string.Empty;
            labelValueCapacity.Content = string.Empty;
            labelValueLastestMediaInfo.Content = string.Empty;
            labelValueRegistereddate.Content = string.Empty;
            textBoxComment.Text = string.Empty;
            labelValueAvailableRecTime.Content = string.Empty;
            this.imageSxSSeries.Visibility = Visibility.Hidden;
            labelValueFileSystem.Content = string.Empty;
            textBlockAnnotation.Text = string.Empty;
            // Disables the whole control, so the edit button cannot be used while nothing is
            // loaded.
            this.IsControlEnabled = false;
            mainChart.Clear();
            MediaStatusSginal.Clear();
        }
        #endregion

        #region SetAllContents
        /// <summary>
        /// Set contents to control
        /// </summary>
        /// <param name="drive"></param>
        /// <returns></returns>
        private bool SetAllContents(string drive)
        {
            // With no record loaded, UpdateControl has already cleared the record fields and
            // false is returned.
            if (currentMediaInfo == null)
                return false;

            // SetInfoContents dereferences currentMediaInfo, so it runs only after the null check
            // above.
            this.SetInfoContents();

            return true;
        }

        /// <summary>
        /// set info contents
        /// </summary>
        private void SetInfoContents()
        {
            // Re-enables the panel that ClearContent disabled.
            this.IsControlEnabled = true;
            labelValueSeries.Content = currentMediaInfo.Data.Series;
            labelValueModelName.Content = currentMediaInfo.Data.ModelName;
            // Both dates go through the localized formatter of SatelliteMessage rather than
            // DateTime formatting.
            labelValueLastestMediaInfo.Content = Main.Main.SatelliteMessage.GetDateString(currentMediaInfo.Data.LastUpdatedDetail);
            labelValueRegistereddate.Content = Main.Main.SatelliteMessage.GetDateString(currentMediaInfo.Data.RegisteredDateDetail);
            textBoxComment.Text = currentMediaInfo.Data.Comment;
            // Reads the combo box that GetInformationByInsertedMedia has just filled for this
            // drive, so it must come after that call.
            this.SetRecTimeContent();
            this.imageSxSSeries.Visibility = Visibility.Visible;

            // The chart reads needUpdate and deviceType, which were set earlier in the same
            // UpdateControl pass.
            this.SetChart(currentMediaInfo.Data.LifetimeStatus, currentMediaInfo.Data.Series);
        }

        /// <summary>
        /// SetChart
        /// </summary>
        /// <param name="LifeTimeStatus">media lifetime</param>
        /// <param name="Series">media series</param>
        private void SetChart(string LifeTimeStatus, string Series)
        {
            // Makes this control itself visible before any branch returns.
            this.Visibility = Visibility.Visible;

            // (get file fail or not suport or not updated)
            if (Main.SxSMediaStatusLib.GetMediaStatus(LifeTimeStatus) == Main.SxSMediaStatusLib.SxSMediaStatus.NoAnswer)
            {
                // No status could be read, so the signal is hidden and one annotation text
                // explains why. The checks run in order: the literal series name first, then the
                // update flag, then a plain read failure.
                MediaStatusSginal.Visibility = Visibility.Hidden;
                // sxs pro no suport
                if (Series == "SxS PRO")
                {
                    // This series never reports rewriting life, so the not-supported text wins
                    // even when an update is pending.
                    this.textBlockAnnotation.Text = TEXT_STATUS_NO_SUPPORT_REWRITING_LIFE;
                    return;
                }
                // media need update
                if (needUpdate)
                {
                    // internal hanumann
                    if (this.deviceType == SxS.SxSAccess.SxSAccessLib.DeviceType.Internal)
                    {
                        // An internal device needing an update gets the driver-update text. For a
                        // device type other than the three tested here, no annotation is written
                        // and the previous text stays.
                        this.textBlockAnnotation.Text = TEXT_STATUS_MSG_NEED_TO_UPDATE_SXS_DRIVER;
                        return;
                    }
                    // external hanumann and sxs one
                    else if (this.deviceType == SxS.SxSAccess.SxSAccessLib.DeviceType.External || this.deviceType == SxS.SxSAccess.SxSAccessLib.DeviceType.SxSOne)
                    {
                        // External devices and the SxSOne type share the device-update text.
                        this.textBlockAnnotation.Text = TEXT_STATUS_MSG_NEED_TO_UPDATE_HANUMANN;
                        return;
                        
                    }
                }
                else // get card info fail
                {
                    // No update is pending, so the missing status is reported as a failure to read
                    // card information.
                    this.textBlockAnnotation.Text = TEXT_STATUS_NOT_GET_MEDIA_INFO;
                    return;
                }
            }
            else
            {
                // A status was read, so any earlier annotation is cleared and the signal is shown.
                // GetMediaStatus is evaluated again for each colour test.
                this.textBlockAnnotation.Text = string.Empty;
                MediaStatusSginal.Visibility = Visibility.Visible;

                // medialife times over life limit
                if (Main.SxSMediaStatusLib.GetMediaStatus(LifeTimeStatus) == Main.SxSMediaStatusLib.SxSMediaStatus.Red)
                {
                    // The first matching colour sets the signal and returns. The order Red,
                    // Yellow, Green decides which colour wins.
                    this.MediaStatusSginal.Status = StatusSignal.ShowStatus.Red;
                    return;
                }
                // medialife time over warning
                if (Main.SxSMediaStatusLib.GetMediaStatus(LifeTimeStatus) == Main.SxSMediaStatusLib.SxSMediaStatus.Yellow)
                {
                    this.MediaStatusSginal.Status = StatusSignal.ShowStatus.Yellow;
                    return;
                }
                // medialife time is normal
                if (Main.SxSMediaStatusLib.GetMediaStatus(LifeTimeStatus) == Main.SxSMediaStatusLib.SxSMediaStatus.Green)
                {
                    this.MediaStatusSginal.Status = StatusSignal.ShowStatus.Green;
                    return;
                }
                // A status that is neither NoAnswer nor one of the three colours leaves the signal
                // hidden with no annotation.
                this.MediaStatusSginal.Visibility = Visibility.Hidden;
            }
        }
        #endregion

        #region GetInformationByInsertedMedia
        /// <summary>
        /// Get information by inserted media
        /// </summary>
        /// <param name="drive"></param>
        /// <returns></returns>
        private bool GetInformationByInsertedMedia(string drive)
        {
            // May be null when the drive string cannot be turned into a DriveInfo; it is still
            // passed to the combo box and to the capacity and format helpers.
            System.IO.DriveInfo driveinfo = this.GetDriveInfo(drive);

            // The session is disposed when the block ends, on both the early return and the normal
            // path.
            using (SxS.Main.SxSDataManagement dm = new SxS.Main.SxSDataManagement())
            {
                // On failure nothing below runs: needUpdate, deviceType, the combo box, capacity
                // and file system keep their values from the previous drive. UpdateControl ignores
                // this result.
                if (!dm.OpenSxSDrive(drive))
                    return false;

                // Stored for SetChart, which runs after this method in UpdateControl.
                needUpdate = dm.NeedUpdate;
                deviceType = dm.Type;

                // Data.Series is only read when IniitializeMediaInfomation returned a record; with
                // none, the combo is filled as for any other series.
                if (currentMediaInfo != null && currentMediaInfo.Data.Series == "HANNYU Media")
                {
                    comboboxRecMode.Initialize();
                    comboboxRecMode.Visibility = Visibility.Hidden;
                    labelRecMode.Visibility = Visibility.Hidden;
                }
                else
                {
                    // Fills the recording modes from the device's system information and the
                    // drive, which SetRecTimeContent then reads.
                    this.comboboxRecMode.SetRecTimeParam(dm.SystemInformaion, driveinfo);
                    comboboxRecMode.Visibility = Visibility.Visible;
                    labelRecMode.Visibility = Visibility.Visible;
                }
                // Capacity and file system come from the drive itself, so they are shown even when
                // the card has no stored record.
                labelValueCapacity.Content = DriveFreeSpace.GetString(driveinfo);
                labelValueFileSystem.Content = DriveFormatType.GetString(driveinfo);

                return true;
            }
        }

        /// <summary>
        /// SetRecTimeContent
        /// </summary>
        private void SetRecTimeContent()
        {
            // The string is fetched before the selection check; a null string or no selection both
            // show the not-supported text.
            String text = comboboxRecMode.GetRecTimeString();
            if (comboboxRecMode.SelectedItem == null || text == null)
            {
                labelValueAvailableRecTime.Content = STR_NO_SUPPORT;
                return;
            }

            labelValueAvailableRecTime.Content = text;
        }
        #endregion
        #region GetMediaInformation
        /// <summary>
        /// Get information by medialinfo and serial number
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <returns></returns>
        private DataManagement.MediaInfo GetMediaInformation(string serialNumber)
        {
            // Filled by Read below; on every early return this instance is discarded and null is
            // returned.
            DataManagement.MediaInfo mediaInfo = new SxS.DataManagement.MediaInfo();

            ushort index = 0;
            // Maps the serial number to the record index; failure is logged and yields null.
            if (!DataManagement.DataManagementLib.SearchEx(serialNumber, ref index))
            {
                SxSDebugLog.WriteLine(this.ToString() + ".GetMediaInfomation] Fail to get index.");
                return null;
            }
            // A card whose index counts as newly registered has no stored data yet, so null is
            // returned without a log line.
            if (Main.SxSDataManagement.IsNewRegist(index))
            {
                return null;
            }

            // Fills mediaInfo in place through the ref parameter.
            if (!DataManagement.DataManagementLib.Read(index, ref mediaInfo))
            {
                SxSDebugLog.WriteLine(this.ToString() + ".GetMediaInfomation] Fail to get media information.");
                return null;
            }

            return mediaInfo;
        }
        #endregion
        #region IniitializeMediaInfomation
        /// <summary>
        /// Initialize media inforamtion
        /// </summary>
        /// <param name="drive"></param>
        /// <returns></returns>
        private DataManagement.MediaInfo IniitializeMediaInfomation(string drive)
        {
            // driveList must be assigned by the caller before the first UpdateControl with a
            // non-empty drive, because it is used here without a check.
            string serialNumber = "";
            // A null serial number means the card cannot be identified, so no record lookup is
            // tried.
            string s0 = this.driveList.GetSerialNumber(drive);
            if (s0 != null)
            {
                serialNumber = s0;
                s0 = null;
            }
            else
            {
                SxSDebugLog.WriteLine(this.ToString() + ".GetMediaInfomation] Fail to get Serial number.");
                return null;
            }

            // Returns null in the same three cases as GetMediaInformation: no index, new
            // registration, failed read.
            return GetMediaInformation(serialNumber);
        }
        #endregion
        #region GetDriveInfo
        /// <summary>
        /// Create DriveInfo from drive string
        /// </summary>
        /// <param name="drive"></param>
        /// <returns></returns>
        private System.IO.DriveInfo GetDriveInfo(string drive)
        {
            try
            {
                // Strips the device prefix and the colon so DriveInfo receives a bare letter, for
                // example "\\.\E:" becomes "E".
                return new System.IO.DriveInfo(drive.Replace(@"\\.\", "").Replace(":", ""));
            }
            catch (Exception)
            {
                // Any failure, including a null drive string or an invalid name, gives null
                // instead of an exception.
                return null;
            }
        }
        #endregion
        #region combobox event
        /// <summary>
        /// selection changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboboxRecMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the available-time label in step with the chosen recording mode.
            SetRecTimeContent();
        }

        /// <summary>
        /// loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboboxRecMode_Loaded(object sender, RoutedEventArgs e)
        {
            // Selects the first mode when the combo box loads, which raises SelectionChanged and
            // fills the time label.
            comboboxRecMode.SelectedIndex = 0;
        }
        #endregion

        #region button event
        /// <summary>
        /// button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonEdit_Click(object sender, RoutedEventArgs e)
        {
            // The dialog edits the current record, so without one the click does nothing.
            if (currentMediaInfo == null)
            {
                return;
            }

            Main.EditDialog editDialog = new Main.EditDialog(currentMediaInfo);
            bool? result = null;
            try
            {
                // An exception while showing the dialog is swallowed and the panel is left as it
                // was.
                result = editDialog.ShowDialog();
            }
            catch (Exception)
            {
                return;
            }

            // Only a confirmed dialog (true) triggers a reload; false or null leaves the panel
            // unchanged.
            if (result == true)
            {
                if (currentMediaInfo != null)
                {
                    // Reloads by serial number so the panel shows what was saved rather than the
                    // in-memory copy the dialog received.
                    currentMediaInfo = GetMediaInformation(currentMediaInfo.Info.SerialNumberEx);

                    SetInfoContents();
                }
            }
        }

        #endregion

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs on every visibility change, hiding as well as showing, and re-reads the record
            // so edits made elsewhere appear.
            if (this.currentMediaInfo != null)
            {
                // set latest media infomation
                currentMediaInfo = GetMediaInformation(this.currentMediaInfo.Info.SerialNumberEx);
                // The card's record may have gone since it was last read; the panel is then
                // cleared and disabled.
                if (currentMediaInfo == null)
                {
                    ClearContent();
                    return;
                }

                SetInfoContents();
            }
            else
            {
                // With no record, the panel stays cleared every time visibility changes.
                ClearContent();
            }
        }
    }
}
