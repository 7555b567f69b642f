/*
 * A WPF user control that shows the stored record of the selected memory card medium (series,
 * model name, dates, comment, RAID mode, a per-series picture and a lifetime status signal), plus
 * free space and file system read live from one or two volumes. UpdateControl is the entry point:
 * it looks up the record by the drive's two serial numbers, writes the space and file-system texts
 * for the volumes in drive_all, then fills the record-based fields or clears them when no record
 * exists. currentMediaInfo is the shared state; the edit button, visibility changes and the
 * registry-change event all reread or redraw from it. Calls arriving off the UI thread are
 * re-dispatched through Dispatcher.Invoke, and every caption comes from the satellite message
 * table loaded once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.IO;
using Sony.MemoryCardManagementUtility.PSZ.DataManagement;
using Sony.MemoryCardManagementUtility.PSZ.Main;
using Sony.MemoryCardManagementUtility.PSZ.UI;
using Sony.MemoryCardManagementUtility.Common;
using Sony.MemoryCardManagementUtility.ProUI;

namespace Sony.MemoryCardManagementUtility.PSZ.Information
{
    /// <summary>
    /// Interaction logic for inforamtion.xaml
    /// </summary>
    public partial class Information : UserControl, IFunctions
    {
        #region Parameters

        /// <summary>
        /// Record of the medium now shown; null when no drive is selected, the lookup fails or the
        /// medium is newly registered, and every handler checks it before reading Data or Info.
        /// </summary>
        private DiskInformation currentMediaInfo = null;

        /// <summary>
        /// Localized texts filled by GetSatteliteMessage; the constructor runs it before
        /// SetControlText, otherwise the captions would be set to null.
        /// </summary>
        private string STR_NO_SUPPORT;
        private string LABEL_TITLE_SERIES;
        private string LABEL_TITLE_MODELNAME;
        private string LABEL_TITLE_CAPACITY;
        private string LABEL_TITLE_LASTESTMEDIA_INFO;
        private string LABEL_TITLE_LASTUPDATE;
        private string LABEL_TITLE_REGISTERED_DATE;
        private string LABEL_TITLE_AVAILABLE_REC_TIME;
        private string LABEL_TITLE_REC_MODE;
        private string LABEL_TITLE_REWRITING_LIFE;
        private string LABEL_TITLE_COMMENT;
        private string LABEL_TITLE_FILESYSTEM;
        private string LABEL_TITLE_RAID_MODE;
        /// <summary>
        /// Holds the same text as STR_NO_SUPPORT.
        /// </summary>
        private string MSG_SXSONE_NO_SUPPORTED_REWRITING_LIFE;
        private string BUTTON_TITLE_EDIT;

        /// <summary>
        /// Given a new instance with a fixed title and description by SetFunctionData in the
        /// constructor.
        /// </summary>
        public FunctionData functionData { get; set; }
        /// <summary>
        /// Has to be assigned before UpdateControl receives a non-empty drive, because
        /// IniitializeMediaInfomation calls it for both serial numbers without a null check.
        /// </summary>
        public DriveList driveList { get; set; }

        #endregion

        #region private method

        /// <summary>
        /// Get satellite message.
        /// </summary>
        private void GetSatteliteMessage()
        {
            // Loads every localized string once; the StatusSignal.StatusMessages texts below are
            // written through the StatusSignal type, not through this control's signal instance.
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
            LABEL_TITLE_RAID_MODE = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_004A");

            MSG_SXSONE_NO_SUPPORTED_REWRITING_LIFE = STR_NO_SUPPORT;
            BUTTON_TITLE_EDIT = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0100_0002");
            // The G-sense and unsafe-shutdown texts set here are overwritten for each medium by
            // SetInfoContents, and emptied there when the counters have not grown.
            StatusSignal.StatusMessages.MSG_LIFETIME_OVER_LIMIT = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0047");
            StatusSignal.StatusMessages.MSG_LIFETIME_OVER_WARNING = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0048");
            StatusSignal.StatusMessages.MSG_LIFETIEM_NORMAL = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0049");
            StatusSignal.StatusMessages.MSG_MEDIA_STATUS_BAD = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0045");
            StatusSignal.StatusMessages.MSG_MEDIA_STATUS_WARNING = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0044");
            StatusSignal.StatusMessages.MSG_MEDIA_STATUS_GOOD = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0043");
            StatusSignal.StatusMessages.MSG_G_SENSE = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_004C");
            StatusSignal.StatusMessages.MSG_UNSAFE_SHUTDOWN = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_004B");
        }

        /// <summary>
        /// Set contents text on fixed controls.
        /// </summary>
        private void SetControlText()
        {
            // Only fixed captions are set here; the value labels beside them are filled by
            // SetInfoContents and GetInformationByInsertedMedia.
            labelSeries.Content = LABEL_TITLE_SERIES;
            labelModelName.Content = LABEL_TITLE_MODELNAME;
            labelRegistrationDate.Content = LABEL_TITLE_REGISTERED_DATE;
            labelLastUpdated.Content = LABEL_TITLE_LASTESTMEDIA_INFO;
            labelFreeSpace.Content = LABEL_TITLE_CAPACITY;
            labelFileSystem.Content = LABEL_TITLE_FILESYSTEM;
            labelRaid.Content = LABEL_TITLE_RAID_MODE;

            labelComment.Content = LABEL_TITLE_COMMENT;

            buttonEdit.Content = BUTTON_TITLE_EDIT;
            MediaStatusSginal.labelContentTilte = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0012");
            // The signal starts hidden; ClearContent and the fallback case in SetChart hide it
            // again.
            MediaStatusSginal.Visibility = Visibility.Hidden;

            // Null matches no series name, so this simply hides all seven series pictures.
            SetMadiaImage(null);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Information()
        {
            // Must come first, because SetControlText writes to the controls declared in XAML.
            InitializeComponent();
            this.SetFunctionData();
            GetSatteliteMessage();
            SetControlText();

            // Subscribes to a Main.Main event so the lifetime signal is redrawn when the registry
            // value changes.
            Main.Main.ChangeRegistryValueEvent += new ChangeRegistryValueEventHandler(this.ChangeRegistryValueOfRewritingLifeTime);
        }

        /// <summary>
        /// The setter changes the edit button as well as the control; ClearContent turns both off
        /// and SetInfoContents turns both on, so Edit follows whether a record is shown.
        /// </summary>
        public bool IsControlEnabled
        {
            get
            {
                return this.IsEnabled;
            }
            set
            {
                this.IsEnabled = value;
                buttonEdit.IsEnabled = value;
            }
        }

        /// <summary>
        /// Update controls
        /// </summary>
        /// <param name="drive"></param>
        public bool UpdateControl(string drive, List<List<string>> drive_all)
        {
            // Returns true on both paths; on a non-UI thread it re-invokes itself synchronously
            // through the dispatcher with the same arguments, and that inner call does the work.
            if (this.Dispatcher.CheckAccess())
            {
                // An empty drive means no selection: the record is dropped, every field is cleared
                // and drive_all is not read at all.
                if (drive == string.Empty)
                {
                    this.currentMediaInfo = null;
                    ClearContent();
                }
                else
                {
                    // Looks up the stored record by the drive's two serial numbers; null when the
                    // search fails, the read fails or the medium is newly registered.
                    this.currentMediaInfo = IniitializeMediaInfomation(drive);
                    // With no record, the previous medium's fields are cleared before this
                    // medium's space and file system are shown.
                    if (this.currentMediaInfo == null)
                    {
                        ClearContent();
                    }
                    // Runs whether or not a record exists, so an unregistered medium still shows
                    // space and file system; it reads currentMediaInfo for the JBOD check, so the
                    // assignment above must come first.
                    GetInformationByInsertedMedia(drive, drive_all);
                    SetAllContents(drive);
                }
                return true;
            }
            else
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { UpdateControl(drive, drive_all); }));
                return true;
            }
        }

        private void SetFunctionData()
        {
            this.functionData = new FunctionData();
            this.functionData.title = "MEDIAINFO";
            this.functionData.description = "MEDIAINFO";
        }

        /// <summary>
        /// Setting a chart of rewriting life when the registry value is changed.
        /// </summary>
        public void ChangeRegistryValueOfRewritingLifeTime()
        {
            // With no record shown there is nothing to redraw; the dispatcher branch lets the
            // event be raised from any thread.
            if (this.Dispatcher.CheckAccess())
            {
                if (currentMediaInfo != null)
                {
                    SetChart(this.currentMediaInfo.Data.LifetimeStatus, currentMediaInfo.Data.Series);
                }
            }
            else
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { ChangeRegistryValueOfRewritingLifeTime(); }));
            }
        }

        /// <summary>
        ///Clear media information contents.
        /// </summary>
        private void ClearContent()
        {
            // Resets every value field, hides all seven series pictures and the status signal, and
            // disables the control and edit button; the fixed captions set by SetControlText stay.
            this.labelValueSeries.Content = string.Empty;
            this.labelValueModelName.Content = string.Empty;
            this.labelValueRegistrationDate.Content = string.Empty;
            this.labelValueLastUpdated.Content = string.Empty;
            this.labelValueFreeSpace.Content = string.Empty;
            this.labelValueRaid.Content = string.Empty;
            this.textBoxComment.Text = string.Empty;
            this.imagePSZ_S.Visibility = Visibility.Hidden;
            this.imagePSZ_SB.Visibility = Visibility.Hidden;
            this.imagePSZ_H.Visibility = Visibility.Hidden;
            this.imagePSZ_HB.Visibility = Visibility.Hidden;
            this.imagePSZ_RA.Visibility = Visibility.Hidden;
            this.imagePSZ_HC.Visibility = Visibility.Hidden;
            this.imagePSZ_SC.Visibility = Visibility.Hidden;
            this.labelValueFileSystem.Content = string.Empty;
            this.textBlockAnnotation.Text = String.Empty;
            this.IsControlEnabled = false;

            MediaStatusSginal.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Set media information
        /// </summary>
        /// <param name="drive"></param>
        /// <returns></returns>
        private bool SetAllContents(string drive)
        {
            // The free-space and file-system labels are already set by this point. With no
            // record, UpdateControl has already cleared the record-based fields.
            if (currentMediaInfo == null)
            {
                return false;
            }

            SetInfoContents();
            return true;
        }

        /// <summary>
        /// Set media information
        /// </summary>
        private void SetInfoContents()
        {
            // Callers must make sure currentMediaInfo is not null, since Data and Info are
            // dereferenced below without checks.
            this.IsControlEnabled = true;

            this.labelValueSeries.Content = currentMediaInfo.Data.Series;
            this.labelValueModelName.Content = currentMediaInfo.Data.ModelName;
            // Both dates are formatted by the satellite message helper from the record's detail
            // fields.
            this.labelValueLastUpdated.Content = Sony.MemoryCardManagementUtility.PSZ.Main.Main.SatelliteMessage.GetDateString(currentMediaInfo.Data.LastUpdatedDetail);
            this.labelValueRegistrationDate.Content = Sony.MemoryCardManagementUtility.PSZ.Main.Main.SatelliteMessage.GetDateString(currentMediaInfo.Data.RegisteredDateDetail);
            this.textBoxComment.Text = currentMediaInfo.Data.Comment;

            // When RaidIsEnable rejects the mode text, the same text is shown with a leading
            // space.
            if (StorageIdentify.RaidIsEnable(currentMediaInfo.Data.ApplicationDataRAID))
            {
                this.labelValueRaid.Content = currentMediaInfo.Data.ApplicationDataRAID;
            }
            else
            {
                this.labelValueRaid.Content = " " + currentMediaInfo.Data.ApplicationDataRAID;
            }

            // The picture is chosen by Info.pid_1 compared against the series names; a value
            // matching none leaves every picture hidden.
            SetMadiaImage(currentMediaInfo.Info.pid_1);

            // The G-sense text is shown only if either counter pair has both values and the
            // current one exceeds the old one: 5 against 3 sets the message, while 3 against 3, or
            // a missing old value, empties it.
            if ((currentMediaInfo.Info.GsenseErrorRate_1.HasValue
                        && currentMediaInfo.Info.GsenseErrorRate_1_old.HasValue
                        && currentMediaInfo.Info.GsenseErrorRate_1.Value > currentMediaInfo.Info.GsenseErrorRate_1_old.Value)
                    || (currentMediaInfo.Info.GsenseErrorRate_2.HasValue
                        && currentMediaInfo.Info.GsenseErrorRate_2_old.HasValue
                        && currentMediaInfo.Info.GsenseErrorRate_2.Value > currentMediaInfo.Info.GsenseErrorRate_2_old.Value))
            {
                StatusSignal.StatusMessages.MSG_G_SENSE = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_004C");
            }
            else
            {
                StatusSignal.StatusMessages.MSG_G_SENSE = string.Empty;
            }

            // Same rule for the unsafe-shutdown counts in either of the _1 and _2 pairs.
            if ((currentMediaInfo.Info.UnsafeShutdownCount_1.HasValue
                        && currentMediaInfo.Info.UnsafeShutdownCount_1_old.HasValue
                        && currentMediaInfo.Info.UnsafeShutdownCount_1.Value > currentMediaInfo.Info.UnsafeShutdownCount_1_old.Value)
                    || (currentMediaInfo.Info.UnsafeShutdownCount_2.HasValue
                        && currentMediaInfo.Info.UnsafeShutdownCount_2_old.HasValue
                        && currentMediaInfo.Info.UnsafeShutdownCount_2.Value > currentMediaInfo.Info.UnsafeShutdownCount_2_old.Value))
            {
                StatusSignal.StatusMessages.MSG_UNSAFE_SHUTDOWN = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_004B");
            }
            else
            {
                StatusSignal.StatusMessages.MSG_UNSAFE_SHUTDOWN = string.Empty;
            }

            // During UpdateControl the signal is drawn twice, since GetInformationByInsertedMedia
            // also calls SetChart.
            SetChart(this.currentMediaInfo.Data.LifetimeStatus, currentMediaInfo.Data.Series);
        }

        /// <summary>
        /// Set consumption life cycle by chart.
        /// </summary>
        /// <param name="LifeTimeStatus"></param>
        /// <param name="Series"></param>
        private void SetChart(string LifeTimeStatus, string Series)
        {
            // Makes the whole user control visible, then maps the parsed lifetime status to a
            // signal colour; the Series parameter is not read.
            this.Visibility = Visibility.Visible;

            // Good, Warning and Bad map to green, yellow and red; any other result hides the
            // signal instead of setting a colour.
            switch (PSZMediaStatusLib.GetMediaStatus(LifeTimeStatus))
            {
                case PSZMediaStatusLib.PSZMediaStatus.Good:
                    MediaStatusSginal.Status = StatusSignal.ShowStatus.Green;
                    break;
                case PSZMediaStatusLib.PSZMediaStatus.Warning:
                    MediaStatusSginal.Status = StatusSignal.ShowStatus.Yellow;
                    break;
                case PSZMediaStatusLib.PSZMediaStatus.Bad:
                    MediaStatusSginal.Status = StatusSignal.ShowStatus.Red;
                    break;
                default:
                    MediaStatusSginal.Visibility = Visibility.Hidden;
                    break;
            }

        }

        /// <summary>
        /// Set image according to the series of media.
        /// </summary>
        /// <param name="Series">Media series</param>
        private void SetMadiaImage(string Series)
        {
            // Everything is hidden first, so at most one picture is visible after a match and an
            // unknown or null series leaves none shown.
            this.imagePSZ_S.Visibility = Visibility.Hidden;
            this.imagePSZ_SB.Visibility = Visibility.Hidden;
            this.imagePSZ_H.Visibility = Visibility.Hidden;
            this.imagePSZ_HB.Visibility = Visibility.Hidden;
            this.imagePSZ_RA.Visibility = Visibility.Hidden;
            this.imagePSZ_HC.Visibility = Visibility.Hidden;
            this.imagePSZ_SC.Visibility = Visibility.Hidden;

            // Exact, case-sensitive string comparison; the first match returns.
            if (Series == "PSZ-S")
            {
                this.imagePSZ_S.Visibility = Visibility.Visible;
                return;
            }
            if (Series == "PSZ-SB")
            {
                this.imagePSZ_SB.Visibility = Visibility.Visible;
                return;
            }
            if (Series == "PSZ-H")
            {
                this.imagePSZ_H.Visibility = Visibility.Visible;
                return;
            }
            if (Series == "PSZ-HB")
            {
                this.imagePSZ_HB.Visibility = Visibility.Visible;
                return;
            }
            if (Series == "PSZ-RA")
            {
                this.imagePSZ_RA.Visibility = Visibility.Visible;
                return;
            }
            if (Series == "PSZ-HC")
            {
                this.imagePSZ_HC.Visibility = Visibility.Visible;
                return;
            }
            if (Series == "PSZ-SC")
            {
                this.imagePSZ_SC.Visibility = Visibility.Visible;
                return;
            }
        }

        /// <summary>
        /// Get media information
        /// </summary>
        /// <param name="drive"></param>
        /// <returns></returns>
        private bool GetInformationByInsertedMedia(string drive, List<List<string>> drive_all)
        {
            // Builds the free-space and file-system texts for the volumes in drive_all, writes
            // them to the two value labels, then redraws the signal when a record exists; it
            // returns true on every path.
            using (PSZDataManagement PSZDMI = new PSZDataManagement())
            {
                // Each volume's texts start as the same placeholder message and are replaced only
                // when its path resolves to a DriveInfo.
                string drivespace_1 = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0013");
                // Despite the names, drivespace_* receives the free-space text and freeSpace_*
                // receives the file-system text.
                string freeSpace_1 = 
                    Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0013");
                string driveletter_1 = string.Empty;

                string drivespace_2 = 
                    Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0013");
                string freeSpace_2 = 
                    Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0013");
                string driveletter_2 = string.Empty;

                DriveInfo diskinfo_01 = null;
                DriveInfo diskinfo_02 = null;

                // A null drive_all leaves both placeholders and both letters empty.
                if (drive_all != null)
                {
                    // One entry: only its first path is resolved, and the second volume keeps its
                    // placeholder.
                    if (drive_all.Count == 1)
                    {
                        diskinfo_01 = GetDriveInfo(drive_all[0][0].ToString());
                        if (diskinfo_01 != null)
                        {
                            drivespace_1 = DriveFreeSpace.GetString(diskinfo_01);
                            freeSpace_1 = DriveFormatType.GetString(diskinfo_01);
                            driveletter_1 = diskinfo_01.Name;
                        }
                    }
                    else if (drive_all.Count == 2)
                    {
                        // With two entries each sublist is resolved only when it holds exactly one
                        // path; a sublist of any other size keeps the placeholder.
                        if (drive_all[0].Count == 1)
                        {
                            diskinfo_01 = GetDriveInfo(drive_all[0][0].ToString());
                            if (diskinfo_01 != null)
                            {
                                drivespace_1 = DriveFreeSpace.GetString(diskinfo_01);
                                freeSpace_1 = DriveFormatType.GetString(diskinfo_01);
                                driveletter_1 = diskinfo_01.Name;
                            }
                        }
                        else
                        {
                            drivespace_1 = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0013");
                            freeSpace_1 = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0013");
                        }

                        if (drive_all[1].Count == 1)
                        {
                            diskinfo_02 = GetDriveInfo(drive_all[1][0].ToString());
                            if (diskinfo_02 != null)
                            {
                                drivespace_2 = DriveFreeSpace.GetString(diskinfo_02);
                                freeSpace_2 = DriveFormatType.GetString(diskinfo_02);
                                driveletter_2 = diskinfo_02.Name;
                            }
                        }
                        else
                        {
                            drivespace_2 = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0013");
                            freeSpace_2 = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0013");
                        }
                    }
                    else
                    {
                        // Three or more entries (or zero): neither volume is resolved and both
                        // keep the placeholder.
                        drivespace_2 = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0013");
                        freeSpace_2 = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0013");
                    }
                }

                // Stripping backslash and colon turns "E:\" into "E", so the bare letters can be
                // compared before being wrapped as "(E:)".
                driveletter_1 = driveletter_1.Replace(@"\", "").Replace(@":", "");
                driveletter_2 = driveletter_2.Replace(@"\", "").Replace(@":", "");

                // A result of zero or more means letter 1 sorts at or after letter 2, e.g. "F"
                // against "E"; an empty letter sorts before any letter.
                int result = driveletter_1.CompareTo(driveletter_2);
                if (driveletter_1.Length > 0)
                {
                    driveletter_1 = "(" + driveletter_1.ToString() + ":)";
                }
                if (driveletter_2.Length > 0)
                {
                    driveletter_2 = "(" + driveletter_2.ToString() + ":)";
                }
                if (driveletter_1.Length == 0)
                {
                    driveletter_1 = string.Empty;
                }
                if (driveletter_2.Length == 0)
                {
                    driveletter_2 = string.Empty;
                }

                string space = string.Empty;
                string type = string.Empty;

                // Only an exact "JBOD" record lists both volumes; otherwise only the first volume
                // is shown, e.g. "(E:) " followed by its space text.
                if (currentMediaInfo != null && currentMediaInfo.Data.ApplicationDataRAID.Equals(@"JBOD"))
                {
                    // Letters are listed in ascending order: with volume 1 on F and volume 2 on E,
                    // the text reads "(E:) ... / (F:) ...".
                    if (result == 0 || result > 0)
                    {
                        space = driveletter_2 + " " + drivespace_2 + " / " + driveletter_1 + " " + drivespace_1;
                        type = driveletter_2 + " " + freeSpace_2 + " / " + driveletter_1 + " " + freeSpace_1;
                    }
                    else
                    {
                        space = driveletter_1 + " " + drivespace_1 + " / " + driveletter_2 + " " + drivespace_2;
                        type = driveletter_1 + " " + freeSpace_1 + " / " + driveletter_2 + " " + freeSpace_2;
                    }

                    // A volume whose space text is exactly "-" is moved to the end, overriding the
                    // letter order; volume 1 is checked first.
                    if (drivespace_1 == "-")
                    {
                        space = driveletter_2 + " " + drivespace_2 + " / " + driveletter_1 + " " + drivespace_1;
                        type = driveletter_2 + " " + freeSpace_2 + " / " + driveletter_1 + " " + freeSpace_1;
                    }
                    else if (drivespace_2 == "-")
                    {
                        space = driveletter_1 + " " + drivespace_1 + " / " + driveletter_2 + " " + drivespace_2;
                        type = driveletter_1 + " " + freeSpace_1 + " / " + driveletter_2 + " " + freeSpace_2;
                    }
                }
                else
                {
                    space = driveletter_1 + " " + drivespace_1;
                    type = driveletter_1 + " " + freeSpace_1;
                }

                labelValueFreeSpace.Content = space;
                labelValueFileSystem.Content = type;

                // Without a record the labels are still set, but the signal is left alone.
                if (currentMediaInfo == null)
                {
                    return true;
                }

                SetChart(this.currentMediaInfo.Data.LifetimeStatus, currentMediaInfo.Data.Series);
            }
            return true;
        }

        /// <summary>
        /// Get media infomation.
        /// </summary>
        /// <param name="serialNumber_1"></param>
        /// <param name="serialNumber_2"></param>
        /// <returns></returns>
        private DiskInformation GetMediaInformation(string serialNumber_1, string serialNumber_2)
        {
            // Finds the database index for the serial pair, rejects a newly registered index, then
            // reads the full record; every failure returns null, and search and read failures are
            // logged.
            ushort DBIndex = 0;
            DataManagementLib.SerialNumberStructEx serialNumber = new DataManagementLib.SerialNumberStructEx();
            serialNumber.Serial_1 = serialNumber_1;
            serialNumber.Serial_2 = serialNumber_2;

            if (!DataManagementLib.SearchEx(serialNumber, ref DBIndex, true))
            {
                SxSDebugLog.WriteLine(this.ToString() + ".GetMediaInfomation] Fail to get index.");
                return null;
            }

            // A new registration yields null just like a failure, so callers show the medium as
            // having no record.
            if (PSZDataManagement.IsNewRegist(DBIndex))
            {
                return null;
            }

            DiskInformation mediaInformationData = new DiskInformation();
            if (!DataManagementLib.Read(DBIndex, ref mediaInformationData))
            {
                SxSDebugLog.WriteLine(this.ToString() + ".GetMediaInfomation] Fail to get media information.");
                return null;
            }

            return mediaInformationData;
        }

        /// <summary>
        /// Initialize media information.
        /// </summary>
        /// <param name="drive"></param>
        /// <returns></returns>
        private DiskInformation IniitializeMediaInfomation(string drive)
        {
            // A missing serial number is logged and replaced by an empty string, so the search
            // still runs with whatever half was found.
            string serialNumber_11 = "";
            string serialNumber_22 = "";

            string serialNumber_1 = driveList.GetSerialNumber_1(drive);
            if (serialNumber_1 != null)
            {
                serialNumber_11 = serialNumber_1;
                serialNumber_1 = null;
            }
            else
            {
                SxSDebugLog.WriteLine(this.ToString() + ".GetMediaInfomation] Fail to get Serial number_1.");
            }

            string serialNumber_2 = driveList.GetSerialNumber_2(drive);
            if (serialNumber_2 != null)
            {
                serialNumber_22 = serialNumber_2;
                serialNumber_2 = null;
            }
            else
            {
                SxSDebugLog.WriteLine(this.ToString() + ".GetMediaInfomation] Fail to get Serial number_2.");

            }
            return GetMediaInformation(serialNumber_11, serialNumber_22);
        }

        private DriveInfo GetDriveInfo(string drive)
        {
            try
            {
                // Turns a device path such as "\\.\E:" into "E"; a physical-drive path yields null
                // before DriveInfo is built, and any exception from DriveInfo also yields null.
                string driveletter = drive.Replace(@"\\.\", "").Replace(@":", "");
                if (driveletter.IndexOf(@"PHYSICALDRIVE") != -1)
                {
                    return null;
                }
                else
                {
                    return new DriveInfo(driveletter);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        #region event handler


        /// <summary>
        /// EditButton Click event. 
        /// Show the edit dialog.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonEdit_Click(object sender, RoutedEventArgs e)
        {
            // Nothing to edit without a record.
            if (currentMediaInfo == null)
            {
                return;
            }
            // The dialog receives the current record; an exception while showing it abandons the
            // edit with no message.
            EditDialog dialog = new EditDialog(currentMediaInfo);
            bool result;
            try
            {
                // A dialog closed with false or null counts as not confirmed and leaves the shown
                // record as it was.
                result = dialog.ShowDialog().GetValueOrDefault();
            }
            catch (Exception)
            {
                return;
            }

            // After a confirmed edit the record is reread from the database by its stored serial
            // numbers and redrawn.
            if (result && currentMediaInfo != null)
            {
                currentMediaInfo = GetMediaInformation(currentMediaInfo.Info.SerialNumberEx_1, currentMediaInfo.Info.SerialNumberEx_2);
                SetInfoContents();
            }
        }

        /// <summary>
        /// IsVisibleChanged event.
        /// Reload or clear contents.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs on both showing and hiding; each time the record is reread by its serial
            // numbers, and a record that no longer reads back clears the view.
            if (currentMediaInfo != null)
            {
                currentMediaInfo = GetMediaInformation(currentMediaInfo.Info.SerialNumberEx_1, currentMediaInfo.Info.SerialNumberEx_2);
                if (currentMediaInfo == null)
                {
                    ClearContent();
                }
                else
                {
                    SetInfoContents();
                }
            }
            else
            {
                // No record: every field is cleared and the control stays disabled.
                ClearContent();
            }
        }

        #endregion
    }
}
