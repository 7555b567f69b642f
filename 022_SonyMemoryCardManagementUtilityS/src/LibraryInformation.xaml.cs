/*
 * A WPF user control that shows the stored record of one memory card: series, model name, last
 * update and registration dates, rewriting-life status, comment, an annotation line and a coloured
 * status signal. The constructor loads localized strings, some of them into the shared
 * StatusSignal.StatusMessages fields, and then writes the caption labels. Update(mediaName) clears
 * the view, finds the card's index by name in DataManagementLib, reads its MediaInfo, fills the
 * value labels and picks the signal colour from the lifetime status. Update and Clear marshal
 * themselves onto the UI thread through the Dispatcher. buttonEdit_Click opens an edit dialog and,
 * when it is accepted, reloads the record by serial number.
 */
using Sony.MemoryCardManagementUtility.ProUI;
using Sony.MemoryCardManagementUtility.SxS.DataManagement;
using Sony.MemoryCardManagementUtility.SxS.Main;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Sony.MemoryCardManagementUtility.SxS.Library
{
    public partial class LibraryInformation : UserControl
    {
        /// <summary>
        /// Localized texts filled once by GetSatteliteMessage; the no-support checks in
        /// IsSginalVisible and SetChart compare LifetimeStatus against STR_NO_SUPPORT by plain
        /// string equality.
        /// </summary>
        private string MSG_NO_SUPPORT_REWRITING_LIFE;
        private string STR_NO_SUPPORT;
        private string LABEL_TITLE_SERIES;
        private string LABEL_TITLE_MODELNAME;
        private string LABEL_TITLE_LASTESTMEDIA_INFO;
        private string LABEL_TITLE_LASTUPDATE;
        private string LABEL_TITLE_REGISTERED_DATE;
        private string LABEL_TITLE_REWRITING_LIFE;
        private string LABEL_TITLE_COMMENT;
        private string MSG_SXSONE_NO_SUPPORTED_REWRITING_LIFE;
        private string MSG_DIALOG_LIFETIME_OVER_LIMIT;
        private string MSG_DIALOG_LIFETIME_OVER_WARNING;

        /// <summary>
        /// Record now on screen; null before the first Update and whenever the lookup in
        /// SetMediaInformationView fails.
        /// </summary>
        private MediaInfo currentMediaInfo = null;

        private const long ERR_GET_DRIVE_FREESPACE = -1L;

        private const int DefaultRewritingLifeCaution = 0;

        #region GetSatteliteMessage

        /// <summary>
        /// Resolves every message key through Main.Main.SatelliteMessage; it must run before
        /// SetControlText, which only copies these fields, or the captions stay null.
        /// </summary>
        private void GetSatteliteMessage()
        {
            MSG_NO_SUPPORT_REWRITING_LIFE = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0006");
            STR_NO_SUPPORT = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0000");
            LABEL_TITLE_SERIES = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0002");
            LABEL_TITLE_MODELNAME = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0003");
            LABEL_TITLE_LASTESTMEDIA_INFO = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0005");
            LABEL_TITLE_LASTUPDATE = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0006");
            LABEL_TITLE_REGISTERED_DATE = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0007");
            LABEL_TITLE_COMMENT = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0009");
            LABEL_TITLE_REWRITING_LIFE = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0008");
            // The SxS-1 message reuses the generic no-support text instead of a key of its own.
            MSG_SXSONE_NO_SUPPORTED_REWRITING_LIFE = STR_NO_SUPPORT;
            MSG_DIALOG_LIFETIME_OVER_LIMIT = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0022");
            MSG_DIALOG_LIFETIME_OVER_WARNING = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0021");

            // These are StatusSignal.StatusMessages fields rather than members of this control, so
            // each LibraryInformation constructed rewrites them.
            StatusSignal.StatusMessages.MSG_LIFETIME_OVER_LIMIT = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0047");
            StatusSignal.StatusMessages.MSG_LIFETIME_OVER_WARNING = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0048");
            StatusSignal.StatusMessages.MSG_LIFETIEM_NORMAL = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0049");
            StatusSignal.StatusMessages.MSG_MEDIA_STATUS_BAD = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0045");
            StatusSignal.StatusMessages.MSG_MEDIA_STATUS_WARNING = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0044");
            StatusSignal.StatusMessages.MSG_MEDIA_STATUS_GOOD = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0043");
        }

        #endregion

        #region Control setting

        private void SetControlText()
        {
            this.labelModelName.Content = this.LABEL_TITLE_MODELNAME;
            this.labelRegistereddate.Content = this.LABEL_TITLE_REGISTERED_DATE;
            this.labelSeries.Content = this.LABEL_TITLE_SERIES;
            this.labelLastestMediaInfo.Content = this.LABEL_TITLE_LASTESTMEDIA_INFO;
            this.labelComment.Content = this.LABEL_TITLE_COMMENT;
            this.labelRewritingLife.Content = this.LABEL_TITLE_REWRITING_LIFE;
            this.MediaStatusSginal.labelContentTilte = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0046");
        }

        #endregion

        #region Public method

        /// <summary>
        /// Reports whether the chart is visible; the constructor hides it.
        /// </summary>
        public bool IsChartVisible
        {
            get
            {
                return this.mainChart.Visibility == Visibility.Visible;
            }
            set
            {
                this.mainChart.Visibility = Visibility.Hidden;
            }
        }
        public bool IsSginalVisible
        {
            get
            {
                return (this.MediaStatusSginal.Visibility == Visibility.Visible);

            }
            // False always hides the signal; true shows it only when a record is loaded and its
            // LifetimeStatus differs from STR_NO_SUPPORT, and with no record it leaves visibility
            // unchanged.
            set
            {
                if (!value)
                {
                    this.MediaStatusSginal.Visibility = Visibility.Hidden;
                    return;
                }
                if (currentMediaInfo != null)
                {
                    if (this.currentMediaInfo.Data.LifetimeStatus == this.STR_NO_SUPPORT)
                    {
                        this.MediaStatusSginal.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        this.MediaStatusSginal.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        public string CurrentMediaName
        {
            get;
            set;
        }

        /// <summary>
        /// InitializeComponent must come first so the named elements exist; strings are loaded
        /// before the captions that use them.
        /// </summary>
        public LibraryInformation()
        {
            InitializeComponent();
            this.mainChart.Visibility = Visibility.Hidden;
            this.GetSatteliteMessage();
            this.SetControlText();
        }


        /// <summary>
        /// A null name leaves the view untouched. The result is true in every case, even when the
        /// lookup fails, so callers cannot tell success from failure by it.
        /// </summary>
        public bool Update(string mediaName)
        {
            if (this.Dispatcher.CheckAccess())
            {
                if (mediaName != null)
                {
                    Clear();
                    currentMediaInfo = new MediaInfo();
                    SetMediaInformationView(mediaName);
                    // Clear disabled the control; it is re-enabled even when the lookup found
                    // nothing, leaving empty fields enabled.
                    if (!this.IsEnabled)
                        this.IsEnabled = true;
                }
            }
            else
            {
                // Invoke blocks the calling thread until the recursive call has run on the UI
                // thread, where CheckAccess then succeeds.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(()=>
                        {
                            this.Update(mediaName);
                        }
                    ));
            }

            return true;
        }


        /// <summary>
        /// Empties every value field and the annotation, hides both media images, clears chart and
        /// signal, and disables the control until the next successful Update.
        /// </summary>
        public void Clear()
        {
            if (this.Dispatcher.CheckAccess())
            {
                this.labelValueSeries.Content = string.Empty;
                this.labelValueModelName.Content = string.Empty;
                this.labelValueLastestMediaInfo.Content = string.Empty;
                this.labelValueRegistereddate.Content = string.Empty;
                this.labelValueRewritingLife.Content = string.Empty;
                this.textBoxComment.Text = string.Empty;
                this.textBlockAnnotation.Text = string.Empty;

                this.imageSxSMediaOne.Visibility = Visibility.Hidden;
                this.imageSxSMediaPro.Visibility = Visibility.Hidden;
                this.mainChart.Clear();
                this.MediaStatusSginal.Clear();
                this.IsEnabled = false;
            }
            else
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        this.Clear();
                    }
                    ));
            }

        }

        #endregion

        #region Control setting

        /// <summary>
        /// Needs a non-null currentMediaInfo; both dates are formatted through
        /// SatelliteMessage.GetDateString.
        /// </summary>
        private void SetControlContent()
        {
            this.labelValueSeries.Content = currentMediaInfo.Data.Series;
            this.labelValueModelName.Content = currentMediaInfo.Data.ModelName;
            this.labelValueLastestMediaInfo.Content = Main.Main.SatelliteMessage.GetDateString(currentMediaInfo.Data.LastUpdatedDetail);
            this.labelValueRegistereddate.Content = Main.Main.SatelliteMessage.GetDateString(currentMediaInfo.Data.RegisteredDateDetail);
            this.labelValueRewritingLife.Content = currentMediaInfo.Data.LifetimeStatus;
            this.textBoxComment.Text = currentMediaInfo.Data.Comment;
        }

        /// <summary>
        /// The name is stored before the lookup, so CurrentMediaName holds the requested name even
        /// when false is returned and the fields stay as Clear left them.
        /// </summary>
        private bool SetMediaInformationView(string mediaName)
        {
            this.CurrentMediaName = mediaName;

            this.currentMediaInfo = this.IniitializeMediaInfomationByMediaName(this.CurrentMediaName);
            if (null == currentMediaInfo)
            {
                return false;
            }

            this.SetControlContent();
            this.SetChart(this.currentMediaInfo.Data.LifetimeStatus, this.currentMediaInfo.Data.Series);
            this.imageSxSMediaSeries.Visibility = Visibility.Visible;
            return true;
        }

        /// <summary>
        /// Re-evaluates the signal for the record already loaded; does nothing when no record is
        /// loaded.
        /// </summary>
        public void UpdateChart()
        {
            if (currentMediaInfo != null)
                this.SetChart(this.currentMediaInfo.Data.LifetimeStatus, this.currentMediaInfo.Data.Series);
        }

        /// <summary>
        /// Example: status equal to STR_NO_SUPPORT with series "SxS PRO" shows
        /// MSG_NO_SUPPORT_REWRITING_LIFE and hides the signal; the same status with "SxS-1" empties
        /// the annotation and hides the signal. Any other status is classified by
        /// SxSMediaStatusLib: Bad gives Red, Warning gives Yellow, Good gives Green, and anything
        /// else hides the signal.
        /// </summary>
        private void SetChart(string LifeTimeStatus, string Series)
        {
            if (LifeTimeStatus == this.STR_NO_SUPPORT)
            {
                if (Series == "SxS PRO")
                {
                    this.textBlockAnnotation.Text = this.MSG_NO_SUPPORT_REWRITING_LIFE;
                }
                else if (Series == "SxS-1" || Series == "SxS PRO+" || Series == "SxS PRO X")
                {
                    this.textBlockAnnotation.Text = string.Empty;
                }
                // For series not listed above the annotation keeps its previous text.
                this.IsSginalVisible = false;
            }
            else
            {
                this.IsSginalVisible = true;
                this.textBlockAnnotation.Text = string.Empty;
                // Each CheckLifeTime helper returns false when the status matches its level, hence
                // the negations; Bad is tested first so it wins.
                if (!this.CheckLifeTimeLimit(this.currentMediaInfo.Data.LifetimeStatus))
                {
                    this.MediaStatusSginal.Status = StatusSignal.ShowStatus.Red;
                }
                else if (!this.CheckLifeTimeWarning(this.currentMediaInfo.Data.LifetimeStatus))
                {
                    this.MediaStatusSginal.Status = StatusSignal.ShowStatus.Yellow;
                }
                else if (!this.CheckLifeTimeNormal(this.currentMediaInfo.Data.LifetimeStatus))
                {
                    this.MediaStatusSginal.Status = StatusSignal.ShowStatus.Green;
                }
                else
                {
                    this.IsSginalVisible = false;
                }
            }
        }

        /// <summary>
        /// Returns null when Search finds no index for the name or when
        /// SxSDataManagement.IsNewRegist reports the index as newly registered; otherwise reads the
        /// record at that index.
        /// </summary>
        private MediaInfo IniitializeMediaInfomationByMediaName(string mediaName)
        {
            ushort index = 0;

            if (!DataManagementLib.Search(mediaName, ref index))
            {
                SxSDebugLog.WriteLine(this.ToString() + ".IniitializeMediaInfomation] Fail to get index.");
                return null;
            }
            if (SxSDataManagement.IsNewRegist(index))
            {
                return null;
            }
            return this.ReadMediaInformation(index);
        }

        /// <summary>
        /// Same flow as the name lookup, but the index comes from SearchEx with a serial number.
        /// </summary>
        private MediaInfo IniitializeMediaInfomationBySerialNumber(string serialNumber)
        {
            ushort index = 0;

            if (!DataManagementLib.SearchEx(serialNumber, ref index))
            {
                SxSDebugLog.WriteLine(this.ToString() + ".IniitializeMediaInfomation] Fail to get index.");
                return null;
            }
            if (SxSDataManagement.IsNewRegist(index))
            {
                return null;
            }
            return this.ReadMediaInformation(index);
        }

        /// <summary>
        /// DataManagementLib.Read fills the fresh MediaInfo through ref; a failed read is logged
        /// and returns null.
        /// </summary>
        private MediaInfo ReadMediaInformation(ushort index)
        {
            MediaInfo info = new MediaInfo();

            if (!DataManagementLib.Read(index, ref info))
            {
                SxSDebugLog.WriteLine(this.ToString() + ".ReadMediaInfornation] Fail to get media information.");
                return null;
            }
            return info;
        }


        #endregion

        #region LifeTime Check

        /// <summary>
        /// True when the status is anything other than Bad.
        /// </summary>
        private bool CheckLifeTimeLimit(string lifeTimeStatus)
        {
            return SxSMediaStatusLib.GetMediaStatus(lifeTimeStatus) != SxSMediaStatusLib.SxSMediaStatus.SxSMediaStatus_MediaStatus_Bad;
        }

        /// <summary>
        /// True when the status is anything other than Warning.
        /// </summary>
        private bool CheckLifeTimeWarning(string lifeTimeStatus)
        {
            return SxSMediaStatusLib.GetMediaStatus(lifeTimeStatus) != SxSMediaStatusLib.SxSMediaStatus.SxSMediaStatus_MediaStatus_Warning;
        }

        /// <summary>
        /// True when the status is anything other than Good.
        /// </summary>
        private bool CheckLifeTimeNormal(string lifeTimeStatus)
        {
            return SxSMediaStatusLib.GetMediaStatus(lifeTimeStatus) != SxSMediaStatusLib.SxSMediaStatus.SxSMediaStatus_MediaStatus_Good;
        }
        #endregion

        #region Menu_Click

        /// <summary>
        /// Returns null when no card is selected, when ShowDialog throws, or when the dialog ends
        /// with false or null, since GetValueOrDefault turns null into false.
        /// </summary>
        public MediaDataRow buttonEdit_Click()
        {
            if (this.CurrentMediaName == null)
            {
                return null;
            }
            var editDialog = new EditDialog(CurrentMediaName);
            bool? dialogResult;
            try
            {
                dialogResult = editDialog.ShowDialog();
            }
            catch(Exception)
            {
                return null;
            }
            if (dialogResult.GetValueOrDefault())
            {
                // The name from before the edit is kept and passed into the returned MediaDataRow
                // along with the reloaded info.
                string fallbackMediaName = CurrentMediaName;
                // The reload goes by the stored SerialNumberEx rather than by CurrentMediaName.
                currentMediaInfo = IniitializeMediaInfomationBySerialNumber(currentMediaInfo.Info.SerialNumberEx);
                CurrentMediaName = currentMediaInfo.Data.Name;
                // Only the text fields are refreshed here; the signal keeps its state until
                // UpdateChart or Update runs.
                SetControlContent();
                return new MediaDataRow(currentMediaInfo,fallbackMediaName);
            }
            return null;
        }

        #endregion
    }
}
