/*
 * Detail panel for one library media. On selection, Update(mediaName) clears the panel, looks up
 * the record index by name, reads its DiskInformation, and fills the labels, comment, RAID text, a
 * lifetime status signal and one of seven media images. currentMediaInfo is the state all display
 * methods read, and it becomes null when the lookup or read fails. Localized strings are loaded
 * once in the constructor, including the static StatusSignal messages. buttonEdit_Click opens
 * EditDialog for the shown media, re-reads the record by serial number and returns a MediaDataRow
 * built with the old name, matching how the list locates rows by BeforeMediaName.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using Sony.MemoryCardManagementUtility.PSZ.Main;
using Sony.MemoryCardManagementUtility.PSZ.DataManagement;
using Sony.MemoryCardManagementUtility.PSZ.UI;
using static Sony.MemoryCardManagementUtility.PSZ.DataManagement.DataManagementLib;
using static Sony.MemoryCardManagementUtility.PSZ.Main.PSZMediaStatusLib;

namespace Sony.MemoryCardManagementUtility.PSZ.Library
{
    /// <summary>
    /// LibraryInformation.xaml の相互作用ロジック
    /// </summary>
    public partial class LibraryInformation : UserControl
    {
        #region メッセージ
        ///<summary>「--」の文字を表示する</summary>
        private string MSG_NO_SUPPORT_REWRITING_LIFE;

        /// <summary>「---」を表示する</summary>
        private string STR_NO_SUPPORT;

        /// <summary>シリーズ</summary>
        private string LABEL_TITLE_SERIES;

        /// <summary>モデル名</summary>
        private string LABEL_TITLE_MODELNAME;

        /// <summary>最新メディア情報</summary>
        private string LABEL_TITLE_LASTESTMEDIA_INFO;

        /// <summary>最終更新日</summary>
        private string LABEL_TITLE_LASTUPDATE;

        /// <summary>登録日</summary>
        private string LABEL_TITLE_REGISTERED_DATE;

        /// <summary>RAID情報</summary>
        private string LABEL_TITLE_RAID;

        /// <summary>書換え残量</summary>
        private string LABEL_TITLE_REWRITING_LIFE;

        /// <summary>コメント</summary>
        private string LABEL_TITLE_COMMENT;

        /// <summary>ダイアグラムの下にあるギャランティ残量状況を表示します</summary>
        private string MSG_SXSONE_NO_SUPPORTED_REWRITING_LIFE;

        /// <summary>ライフタイム上限到達時に表示するダイアログメッセージ</summary>
        private string MSG_DIALOG_LIFETIME_OVER_LIMIT;

        /// <summary>ライフタイム警告時に表示するダイアログメッセージ</summary>
        private string MSG_DIALOG_LIFETIME_OVER_WARNING;
        #endregion

        #region Variable
        /// <summary>
        /// エラー発生時GetDriveFreeSpaceによって書き込まれる値
        /// </summary>
        private const long ERR_GET_DRIVE_FREESPACE = -1L;

        /// <summary>リサイズしたときにダイアグラムが何もないと消えて見えるのを防止するための値</summary>
        private const int DefaultRewritingLifeCaution = 0;

        /// <summary>メディアの基本情報</summary>
        private DiskInformation currentMediaInfo;

        /// <summary>残書換え回数サーキットグラフ</summary>
        private DataTable currentChartSource;
        #endregion

        /// <summary>
        /// Setting false always hides the signal. Setting true shows it only when currentMediaInfo
        /// is set and its LifetimeStatus differs from the no-support text; with no media loaded,
        /// true leaves the visibility unchanged.
        /// </summary>
        public bool IsSginalVisible {
            get {
                return (this.MediaStatusSginal.Visibility == Visibility.Visible);
            }
            set {
                if (!value) {
                    this.MediaStatusSginal.Visibility = Visibility.Hidden;
                }
                else {
                    if(this.currentMediaInfo != null) {
                        if (this.currentMediaInfo.Data.LifetimeStatus == this.STR_NO_SUPPORT) {
                            this.MediaStatusSginal.Visibility = Visibility.Hidden;
                        }
                        else {
                            this.MediaStatusSginal.Visibility = Visibility.Visible;
                        }
                    }                                             
                }
            }
        }

        /// <summary>
        /// 表示しているメディア名
        /// </summary>
        public string CurrentMediaName { get; set; } = null;

        /// <summary>コンストラクタ</summary>
        public LibraryInformation()
        {
            // InitializeComponent must run first because both calls touch named controls, and the
            // strings must be loaded before SetControlText assigns them.
            InitializeComponent();

            GetSatteliteMessage();
            SetControlText();
        }

        #region Methods

        /// <summary>
        /// 表示する文字列をサテライトメッセージから取得する
        /// </summary>
        private void GetSatteliteMessage()
        {
            // Each key is looked up in the satellite message resources once; the values then stay
            // fixed for the control's lifetime.
            MSG_NO_SUPPORT_REWRITING_LIFE = PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0006");
            STR_NO_SUPPORT = PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0000");
            LABEL_TITLE_SERIES = PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0002");
            LABEL_TITLE_MODELNAME = PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0003");
            LABEL_TITLE_LASTESTMEDIA_INFO = PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0005");
            LABEL_TITLE_LASTUPDATE = PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0006");
            LABEL_TITLE_REGISTERED_DATE = PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0007");
            LABEL_TITLE_RAID = PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0100_000C");
            LABEL_TITLE_COMMENT = PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0009");
            LABEL_TITLE_REWRITING_LIFE = PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0008");
            // Reuses the no-support text instead of a separate resource key.
            MSG_SXSONE_NO_SUPPORTED_REWRITING_LIFE = STR_NO_SUPPORT;
            MSG_DIALOG_LIFETIME_OVER_LIMIT = PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0022");
            MSG_DIALOG_LIFETIME_OVER_WARNING = PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0021");

            // Assigned through the StatusSignal type, so these texts are shared by all status
            // signals and are reassigned by each new LibraryInformation.
            StatusSignal.StatusMessages.MSG_LIFETIME_OVER_LIMIT = PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0047");
            StatusSignal.StatusMessages.MSG_LIFETIME_OVER_WARNING = PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0048");
            StatusSignal.StatusMessages.MSG_LIFETIEM_NORMAL = PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0049");
            StatusSignal.StatusMessages.MSG_MEDIA_STATUS_BAD = PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0045");
            StatusSignal.StatusMessages.MSG_MEDIA_STATUS_WARNING = PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0044");
            StatusSignal.StatusMessages.MSG_MEDIA_STATUS_GOOD = PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0043");
        }

        /// <summary>
        /// 各コントロールに表示文字列を設定する
        /// </summary>
        private void SetControlText()
        {
            labelSeries.Content = LABEL_TITLE_SERIES;
            labelModelName.Content = LABEL_TITLE_MODELNAME;
            labelLastestMediaInfo.Content = LABEL_TITLE_LASTESTMEDIA_INFO;
            labelRegistereddate.Content = LABEL_TITLE_REGISTERED_DATE;
            labelRaid.Content = LABEL_TITLE_RAID;
            labelComment.Content = LABEL_TITLE_COMMENT;

            // The signal stays hidden until SetChart shows it for a media with a supported
            // lifetime status.
            MediaStatusSginal.labelContentTilte = PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0012");
            MediaStatusSginal.Visibility = Visibility.Hidden;

            // Null matches no series, so this call only hides every media image.
            SetMadiaImage(null);
        }

        /// <summary>
        /// メディア情報更新
        /// ライブラリ項目が選択された時に実行される
        /// </summary>
        /// <param name="mediaName">選択されたメディア名</param>
        /// <returns>常に true</returns>
        public bool Update(string mediaName)
        {
            // Runs on the UI thread; other threads block in Dispatcher.Invoke until the re-entered
            // call finishes. A null name changes nothing.
            if (Dispatcher.CheckAccess())
            {
                if (mediaName != null)
                {
                    // Clear disables the control; it is re-enabled below even when
                    // SetMediaInformationView cannot read the record.
                    Clear();

                    //このクラスのフィールド初期化のためここで初期化
                    currentMediaInfo = new DiskInformation();

                    // Replaces the placeholder with the read result, which is null when the lookup
                    // or read fails.
                    SetMediaInformationView(mediaName);

                    if (!IsEnabled)
                    {
                        IsEnabled = true;
                    }
                }
            }
            else
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { Update(mediaName); }));
            }

            // Returns true in every case, including a null name and the marshalled call.
            return true;
        }

        /// <summary>
        /// 表示初期化メソッド
        /// 何も表示されない状態にする
        /// </summary>
        public void Clear()
        {
            // Empties the values, hides the images and signal and disables the control;
            // currentMediaInfo and CurrentMediaName are left as they were.
            if (Dispatcher.CheckAccess())
            {
                labelValueSeries.Content = string.Empty;
                labelValueModelName.Content = string.Empty;
                labelValueLastUpdated.Content = string.Empty;
                labelValueRegistereddate.Content = string.Empty;
                this.textBoxComment.Text = string.Empty;
                textBlockAnnotation.Text = string.Empty;

                imagePSZMedia_S.Visibility = Visibility.Hidden;
                imagePSZMedia_SB.Visibility = Visibility.Hidden;
                imagePSZMedia_H.Visibility = Visibility.Hidden;
                imagePSZMedia_HB.Visibility = Visibility.Hidden;
                imagePSZMedia_RA.Visibility = Visibility.Hidden;
                imagePSZMedia_HC.Visibility = Visibility.Hidden;
                imagePSZMedia_SC.Visibility = Visibility.Hidden;

                MediaStatusSginal.Visibility = Visibility.Hidden;

                IsEnabled = false;
            }
            else
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { Clear(); }));
            }

        }

        /// <summary>
        /// 表示情報の内容を更新する
        /// </summary>
        private void SetControlContent()
        {
            // Reads currentMediaInfo without a null check, so it must be set when this is called.
            labelValueSeries.Content = this.currentMediaInfo.Data.Series;
            labelValueModelName.Content = this.currentMediaInfo.Data.ModelName;
            // Dates are formatted by the satellite message helper from the detailed timestamps.
            labelValueLastUpdated.Content = PSZ.Main.Main.SatelliteMessage.GetDateString(this.currentMediaInfo.Data.LastUpdatedDetail);
            labelValueRegistereddate.Content = PSZ.Main.Main.SatelliteMessage.GetDateString(this.currentMediaInfo.Data.RegisteredDateDetail);
            this.textBoxComment.Text = this.currentMediaInfo.Data.Comment;

            // Any RAID text containing the case-sensitive substring Not is shown as a dash; other
            // text is shown as is. ApplicationDataRAID must be non-null for IndexOf.
            if (this.currentMediaInfo.Data.ApplicationDataRAID.IndexOf("Not") != -1)
            {
                labelValueRaid.Content = "-";
            }
            else
            {
                labelValueRaid.Content = this.currentMediaInfo.Data.ApplicationDataRAID;
            }
        }

        /// <summary>
        /// ライブラリ項目が選択された時の表示処理
        /// メディア情報の詳細を取得し、各UI要素にデータを流し込む
        /// </summary>
        /// <param name="mediaName">メディア名</param>
        /// <returns></returns>
        private bool SetMediaInformationView(string mediaName)
        {
            // The name is recorded even when the lookup fails, so buttonEdit_Click can still open
            // the dialog for it.
            CurrentMediaName = mediaName;
            this.currentMediaInfo = IniitializeMediaInfomationByMediaName(CurrentMediaName);

            // On failure the panel stays as Clear left it and false is returned; Update does not
            // use the result.
            if (this.currentMediaInfo == null)
            {
                return false;
            }

            SetControlContent();

            SetChart(this.currentMediaInfo.Data.LifetimeStatus, this.currentMediaInfo.Data.Series);
            // The image is chosen from Info.pid_1, not from Data.Series.
            SetMadiaImage(this.currentMediaInfo.Info.pid_1);

            return true;
        }

        /// <summary>
        /// 外部よりグラフを更新する
        /// 本クラスで使用しているインスタンスを変更したとき以外使わない（v2.0.0.18）
        /// 変更方法を探したが冗長になってしまうため承認
        /// </summary>
        public void UpdateChart()
        {
            // Redraws the signal from the already loaded record without reading it again; does
            // nothing before a record is loaded.
            if(this.currentMediaInfo != null)
            {
                SetChart(this.currentMediaInfo.Data.LifetimeStatus, this.currentMediaInfo.Data.Series);
            }
        }

        /// <summary>
        /// ライフタイムチャート生成
        /// </summary>
        /// <param name="LifeTimeStatus">ライフタイム状態</param>
        /// <param name="Series">シリーズ</param>
        private void SetChart(string LifeTimeStatus, string Series)
        {
            //メディア書換え回数なし/サポートしない場合
            if (LifeTimeStatus == this.STR_NO_SUPPORT)
            {
                textBlockAnnotation.Text = string.Empty;
                // False always hides the signal.
                IsSginalVisible = false;
                return;
            }

            // True shows the signal only because currentMediaInfo is set and its status is not the
            // no-support text.
            IsSginalVisible = true;
            textBlockAnnotation.Text = string.Empty;
            // The no-support test uses the LifeTimeStatus argument, while the colour is taken from
            // currentMediaInfo; the callers shown pass that same field. A status matching none of
            // Good, Warning or Bad keeps the previous colour while the signal stays visible.
            if (currentMediaInfo.Data.LifetimeStatus == GetMediaStatusStr(PSZMediaStatus.Good))
            {
                MediaStatusSginal.Status = StatusSignal.ShowStatus.Green;
            }
            else if (currentMediaInfo.Data.LifetimeStatus == GetMediaStatusStr(PSZMediaStatus.Warning))
            {
                MediaStatusSginal.Status = StatusSignal.ShowStatus.Yellow;
            }
            else if (currentMediaInfo.Data.LifetimeStatus == GetMediaStatusStr(PSZMediaStatus.Bad))
            {
                MediaStatusSginal.Status = StatusSignal.ShowStatus.Red;
            }
        }

        /// <summary>
        /// メディアイメージ設定
        /// </summary>
        /// <param name="Series">フラッシュメディアのシリーズ</param>
        private void SetMadiaImage(string Series)
        {
            // All images are hidden first, so at most one is visible after the call.
            this.imagePSZMedia_S.Visibility = Visibility.Hidden;
            this.imagePSZMedia_SB.Visibility = Visibility.Hidden;
            this.imagePSZMedia_H.Visibility = Visibility.Hidden;
            this.imagePSZMedia_HB.Visibility = Visibility.Hidden;
            this.imagePSZMedia_RA.Visibility = Visibility.Hidden;
            this.imagePSZMedia_HC.Visibility = Visibility.Hidden;
            this.imagePSZMedia_SC.Visibility = Visibility.Hidden;
            // Exact, case-sensitive matches; any other value, including null, leaves every image
            // hidden.
            if (Series == "PSZ-S")
            {
                this.imagePSZMedia_S.Visibility = Visibility.Visible;
            }
            else if (Series == "PSZ-SB")
            {
                this.imagePSZMedia_SB.Visibility = Visibility.Visible;
            }
            else if (Series == "PSZ-H")
            {
                this.imagePSZMedia_H.Visibility = Visibility.Visible;
            }
            else if (Series == "PSZ-HB")
            {
                this.imagePSZMedia_HB.Visibility = Visibility.Visible;
            }
            else if (Series == "PSZ-RA")
            {
                this.imagePSZMedia_RA.Visibility = Visibility.Visible;
            }
            else if (Series == "PSZ-HC")
            {
                this.imagePSZMedia_HC.Visibility = Visibility.Visible;
            }
            else if (Series == "PSZ-SC")
            {
                this.imagePSZMedia_SC.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// メディア名称からメディア情報を初期化して返す
        /// </summary>
        /// <param name="mediaName">メディア名称</param>
        /// <returns>メディア情報</returns>
        private DiskInformation IniitializeMediaInfomationByMediaName(string mediaName)
        {
            ushort index = 0;

            // Search resolves the name to a record index; a failure is logged and yields null.
            if (!Search(mediaName, ref index))
            {
                SxSDebugLog.WriteLine(this.ToString() + ".IniitializeMediaInfomation] Fail to get index.");

                return null;
            }

            //データ未登録では画面情報更新が必要ないため更新を行わない
            //LibraryチャートタブからLibraryタブへ切り替えた時にメディア情報を読み込む
            //LibraryスタートアップでLibraryタブへ切り替えた直後に読み込み発生
            if (PSZDataManagement.IsNewRegist(index))
            {
                return null;
            }

            return ReadMediaInformation(index);
        }

        /// <summary>
        /// シリアル番号からメディア情報を初期化して返す
        /// </summary>
        /// <param name="serialNumber_1">シリアル番号1</param>
        /// <param name="serialNumber_2">シリアル番号2</param>
        /// <returns>メディア情報</returns>
        private DiskInformation IniitializeMediaInfomationBySerialNumber(string serialNumber_1, string serialNumber_2)
        {
            // Both serial parts together identify the record; SearchEx is called with its third
            // argument true.
            SerialNumberStructEx serialNumber = new SerialNumberStructEx();
            serialNumber.Serial_1 = serialNumber_1;
            serialNumber.Serial_2 = serialNumber_2;

            ushort index = 0;

            if (!SearchEx(serialNumber, ref index, true))
            {
                SxSDebugLog.WriteLine(this.ToString() + ".IniitializeMediaInfomation] Fail to get index.");

                return null;
            }

            //データ未登録では画面情報更新が必要ないため更新を行わない
            //LibraryチャートタブからLibraryタブへ切り替えた時にメディア情報を読み込む
            //LibraryスタートアップでLibraryタブへ切り替えた直後に読み込み発生
            if (PSZDataManagement.IsNewRegist(index))
            {
                return null;
            }

            return ReadMediaInformation(index);
        }

        /// <summary>
        /// インデックスからメディア情報を取得します
        /// メディア情報を初期化して返す
        /// </summary>
        /// <param name="index">データ上でのインデックス</param>
        /// <returns>メディア情報</returns>
        private DiskInformation ReadMediaInformation(ushort index)
        {
            DiskInformation info = new DiskInformation();

            //情報がダグまたはメインメモリから正常に取得できない場合は表示しない
            if (!Read(index, ref info))
            {
                SxSDebugLog.WriteLine(this.ToString() + ".ReadMediaInfornation] Fail to get media information.");

                return null;
            }

            // A new empty chart table is created on each successful read.
            currentChartSource = new DataTable();

            return info;
        }

        /// <summary>
        /// ライフタイムが正常（Normal）でないかどうかを返す
        /// </summary>
        /// <param name="lifeTimeStatus"></param>
        /// <returns>true:正常でない false:正常である</returns>
        private bool CheckLifeTimeNormal(string lifeTimeStatus)
        {
            // True for any status GetMediaStatus does not map to Good, such as Warning or Bad.
            return (PSZMediaStatusLib.GetMediaStatus(lifeTimeStatus) != PSZMediaStatusLib.PSZMediaStatus.Good) ? true : false;
        }

        /// <summary>
        /// Editボタンのクリック
        /// </summary>
        public MediaDataRow buttonEdit_Click()
        {
            // Without a shown media name there is nothing to edit.
            if (CurrentMediaName == null)
            {
                return null;
            }

            EditDialog dialog = new EditDialog(CurrentMediaName);
            bool? result;

            try
            {
                // Any exception while showing the dialog is caught and treated as no change.
                result = dialog.ShowDialog();
            }
            catch (Exception)
            {
                return null;
            }

            // Only an explicit true result refreshes; false or null falls through to return null.
            if (result == true)
            {
                string before = CurrentMediaName; //基礎データは更新落ち表示（v2.0.0.38）
                // The record is looked up again by its serial numbers rather than by name, since
                // the dialog may have changed the name; currentMediaInfo must still be set here.
                currentMediaInfo = IniitializeMediaInfomationBySerialNumber(currentMediaInfo.Info.SerialNumberEx_1, currentMediaInfo.Info.SerialNumberEx_2);

                //表示を更新
                CurrentMediaName = currentMediaInfo.Data.Name;
                // Refreshes only the text fields; the signal and image are left as they were. The
                // returned row carries the fresh record plus the previous name for locating the
                // row in the list.
                SetControlContent();

                //データマネージャ経由でデータの更新要求を行うとライブラリ一覧で選択メディアが非表示になる問題（v2.0.0.38）
                //ChartLibraryに戻っても選択中メディアが非表示のまま

                return new MediaDataRow(currentMediaInfo, before);
            }

            // A cancelled or closed dialog returns null, so callers update nothing.
            return null;
        }
        #endregion
    }
}
