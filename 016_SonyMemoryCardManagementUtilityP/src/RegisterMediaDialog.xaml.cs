/*
 * Runs the dialog in which a new medium is named and registered. On loading it reads localized
 * strings, fills labels from eventArgs' media data, and appends grid rows for each named free
 * column and then the comment. OK works in two stages tracked by confirmationViewFlg. First it
 * validates the input, checks the name and shows a read-only confirmation view. Pressed again, it
 * writes the input into the media data, adds the record and confirms the write by searching on the
 * extended serial numbers. Cancel steps back from confirmation or closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Sony.MemoryCardManagementUtility.ProUI;
using System.ComponentModel;
using Sony.MemoryCardManagementUtility.PSZ.DataManagement;
using static Sony.MemoryCardManagementUtility.PSZ.Main.Main;

namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
    /// <summary>
    /// メディア登録ダイアログ
    /// </summary>
    public partial class RegisterMediaDialog : Window
    {

        #region フィールド

        /// <summary>
        /// Holds the media record shown in the dialog. Registration writes the name, comment and
        /// free columns into its mediaInfomation.Data before adding it.
        /// </summary>
        private PSZMediaEventArgs eventArgs = null;

        /// <summary>
        /// Height of the comment label row and of each free column text box row.
        /// </summary>
        private const double DEF_ROW_HEIGHT = 28.0;
        /// <summary>
        /// Height of each free column label row, also used as the height of every label made by
        /// CreateLabel.
        /// </summary>
        private const double DEF_LABEL_ROW_HEIGHT = 24;
        /// <summary>
        /// Fixed height of each free column text box, a little less than its 28-pixel row.
        /// </summary>
        private const double DEF_CONTROL_HEIGHT = 24.0;
        
        private const int FREECOLUMN_VAL_MAXLENGTH = 16;
        
        /// <summary>
        /// Height of the row that holds the comment box.
        /// </summary>
        private const double ROW_HEIGTH_COMMENT = 75;

        /// <summary>
        /// Every control placed in code through SetGridLoacation with a span starts at column 0 and
        /// spans this many columns.
        /// </summary>
        private const int COLUMN_SPAN = 3;

        /// <summary>
        /// Built in code rather than in the markup and placed into InfoGrid by SetCommentControls.
        /// IsValid checks its length.
        /// </summary>
        private TextBoxComment textBoxComment = new TextBoxComment();
        /// <summary>
        /// Maps free column numbers 0 to 2 to their text boxes, and only columns that have a name
        /// get an entry. Dictionary.Add throws on a repeated key, so the free column grid must be
        /// built only once.
        /// </summary>
        private Dictionary<byte, NormalTextBox> tboxDictonary = new Dictionary<byte, NormalTextBox>();
        /// <summary>
        /// Created by SetControlText and placed by SetCommentControls, so those two must run in
        /// that order.
        /// </summary>
        private Label labelComment = null;

        #endregion

        #region メッセージ
        /// <summary>
        /// These message strings stay null until GetSatteliteMessage runs from the Loaded handler.
        /// </summary>
        string DIALOG_TITLE_SXS_NEW_REGIST;
        string CONFIRM_MSG_NEW_REGIST;
        string MSG_FINISH_NEWREGIST;
        string ERR_MSG_DUPLEX_MEDIA_NAME;
        string ERR_MSG_LIMIT_OVER_MEDIA_NAME;
        string ERR_MSG_LIMIT_OVER_COMMENT;
        string ERR_MSG_FAIL_TO_REGIST;
        string STR_NO_SUPPORT;
        string LABEL_TITLE_MEDIANAME;
        string LABEL_TITLE_SERIES;
        string LABEL_TITLE_MODELNAME;
        string LABEL_TITLE_LASTESTMEDIA_INFO;
        string LABEL_TITLE_LASTUPDATE;
        string LABEL_TITLE_REGISTERED_DATE;
        string LABEL_TITLE_COMMENT;
        string INIT_MEDIANAME_STRING;
        string INIT_COMMENT_STRING;
        string INIT_FREECOLUMN_STRING;
        string BUTTON_CONTENT_OK;
        string BUTTON_CONTENT_CANCEL;

        string ERRMSG_OVER_STR_LENGTH;
        string APPLICATION_TITLE;
        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RegisterMediaDialog(ref PSZMediaEventArgs e)
        {
            this.eventArgs = e;
            this.InitializeComponent();
            try
            {
                // Owner is set on the main window's dispatcher thread. When this constructor runs
                // on another thread, the assignment is marshalled there.
                if (Application.Current.MainWindow.Dispatcher.CheckAccess())
                {
                    this.Owner = Application.Current.MainWindow;
                }
                else
                {
                    Application.Current.MainWindow.Dispatcher.Invoke((System.Windows.Forms.MethodInvoker)delegate
                    {
                        this.Owner = Application.Current.MainWindow;
                    });
                }
            }
            catch(Exception)
            {
                // Any failure, including a missing main window, leaves the dialog without an
                // owner, and it then opens centered on the screen instead.
                this.Owner = null;
            }
            if (this.Owner == null)
            {
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            }
        }

        #endregion

        #region 変数

        /// <summary>
        /// 確認表示中か？
        /// </summary>
        bool confirmationViewFlg = false;

        /// <summary>
        /// 登録用のインデックス
        /// </summary>
        UInt16 index = 0;

        #endregion

        #region メソッド

        /// <summary>
        /// メッセージを取得する
        /// </summary>
        private void GetSatteliteMessage()
        {
            this.DIALOG_TITLE_SXS_NEW_REGIST = SatelliteMessage.GetMessage("NormalMsg_01_0000_000C");

            this.MSG_FINISH_NEWREGIST = SatelliteMessage.GetMessage("NormalMsg_01_0000_000E");

            //エラーメッセージ
            this.ERR_MSG_DUPLEX_MEDIA_NAME = SatelliteMessage.GetMessage("ErrorMsg_01_0000_0001");
            this.ERR_MSG_LIMIT_OVER_MEDIA_NAME = SatelliteMessage.GetMessage("ErrorMsg_01_0000_0002");
            this.ERR_MSG_LIMIT_OVER_COMMENT = SatelliteMessage.GetMessage("ErrorMsg_01_0000_0003");

            this.DIALOG_TITLE_SXS_NEW_REGIST = SatelliteMessage.GetMessage("NormalMsg_01_0000_000C");
            this.CONFIRM_MSG_NEW_REGIST = SatelliteMessage.GetMessage("NormalMsg_01_0000_000D");
            this.MSG_FINISH_NEWREGIST = SatelliteMessage.GetMessage("NormalMsg_01_0000_000E");
            this.ERR_MSG_FAIL_TO_REGIST = SatelliteMessage.GetMessage("ErrorMsg_01_0000_0004");
            this.STR_NO_SUPPORT = SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0000");
            this.LABEL_TITLE_MEDIANAME = SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0001");
            this.LABEL_TITLE_SERIES = SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0002");
            this.LABEL_TITLE_MODELNAME = SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0003");
            this.LABEL_TITLE_LASTESTMEDIA_INFO = SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0005");
            this.LABEL_TITLE_LASTUPDATE = SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0006");
            this.LABEL_TITLE_REGISTERED_DATE = SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0007");
            this.LABEL_TITLE_COMMENT = SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0009");
            // The same template is filled with 32 or 256, matching the limits that IsValid
            // reports.
            this.INIT_MEDIANAME_STRING = string.Format(SatelliteMessage.GetMessage("NormalMsg_01_0000_002C"), 32);
            this.INIT_COMMENT_STRING = string.Format(SatelliteMessage.GetMessage("NormalMsg_01_0000_002C"), 256);
            this.INIT_FREECOLUMN_STRING = string.Format(SatelliteMessage.GetMessage("NormalMsg_01_0000_002C"), 32);
            this.BUTTON_CONTENT_OK = SatelliteMessage.GetMessage("NormalMsg_00_0000_0009");
            this.BUTTON_CONTENT_CANCEL = SatelliteMessage.GetMessage("NormalMsg_00_0000_000A");

            this.ERRMSG_OVER_STR_LENGTH = SatelliteMessage.GetMessage("ErrorMsg_01_0100_0000");
            this.APPLICATION_TITLE = SatelliteMessage.GetMessage("NormalMsg_00_0000_0000");
        }

        /// <summary>
        /// ダイアログのコントロールに文字をセットする
        /// </summary>
        private void SetControlText()
        {
            #region ラベルのテキストを設定
            this.labelMediaName.Content = this.LABEL_TITLE_MEDIANAME;
            this.labelModelName.Content = this.LABEL_TITLE_MODELNAME;
            this.labelRegistereddate.Content = this.LABEL_TITLE_REGISTERED_DATE;
            this.labelSeries.Content = this.LABEL_TITLE_SERIES;
            this.labelLastestMediaInfo.Content = this.LABEL_TITLE_LASTESTMEDIA_INFO;
            this.labelComment = this.CreateLabel(this.LABEL_TITLE_COMMENT);
            this.labelConfirmText.Text = this.CONFIRM_MSG_NEW_REGIST;
            this.Title = this.DIALOG_TITLE_SXS_NEW_REGIST;
            #endregion

            #region テキストボックスにデフォルトでセットする値を設定する

            //メディア名
            this.textBoxMediaName.Text = this.INIT_MEDIANAME_STRING;

            //モデル名
            this.labelModelNameValue.Content = eventArgs.mediaInfomation.Data.ModelName;

            //シリーズ名
            this.labelSeriesValue.Content = eventArgs.mediaInfomation.Data.Series;

            //登録日時 表示はローカルタイム
            this.labelRegistereddateValue.Content = SatelliteMessage.GetDateString(eventArgs.mediaInfomation.Data.RegisteredDateDetail);

            //更新日時
            this.labelLastestMediaInfoValue.Content = SatelliteMessage.GetDateString(eventArgs.mediaInfomation.Data.LastUpdatedDetail);

            //コメント
            this.textBoxComment.Text = this.INIT_COMMENT_STRING;


            #endregion

            #region ボタンコンテンツをセット
            this.buttonOK.Content = this.BUTTON_CONTENT_OK;
            this.buttonCancel.Content = this.BUTTON_CONTENT_CANCEL;
            #endregion
        }

        /// <summary>
        /// 入力値をチェックする
        /// </summary>
        /// <returns></returns>
        private bool IsValid()
        {
            //メディア名が32文字を超えていないか
            if (!this.textBoxMediaName.IsValid)
            {
                // Checks run in the order media name, comment, free columns. Only the first
                // failure is reported, each with its own error code.
                SxSErrorMessageBox.Show(this.DIALOG_TITLE_SXS_NEW_REGIST, string.Format(this.ERR_MSG_LIMIT_OVER_MEDIA_NAME, 32), "0002");

                return false;
            }
            //コメントが256文字を超えていないか
            if (!this.textBoxComment.IsValid)
            {
                SxSErrorMessageBox.Show(this.DIALOG_TITLE_SXS_NEW_REGIST, string.Format(this.ERR_MSG_LIMIT_OVER_COMMENT, 256), "0003");

                return false;
            }

            // The cast holds because every entry comes from CreateTextBox, which makes
            // TextBoxFreeColumn boxes.
            foreach (TextBoxFreeColumn tbox in this.tboxDictonary.Values)
            {
                if (!tbox.IsValid)//フリーカラムが32文字を超えていないか
                {
                    // A null Tag is replaced so that Tag.ToString() in the error message cannot
                    // throw.
                    if (tbox.Tag == null)
                    {
                        tbox.Tag = string.Empty;
                    }
                    if (!tbox.IsValid)
                    {
                        string message = string.Format(this.ERRMSG_OVER_STR_LENGTH, tbox.Tag.ToString(), 32);
                        SxSErrorMessageBox.Show(this.DIALOG_TITLE_SXS_NEW_REGIST, message, "0007");
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 確認表示と入力表示を切り替える
        /// </summary>
        private void ChangeConfirmationView()
        {
            // Every input box copies the media name box's state, and read-only boxes are also made
            // unfocusable. The confirmation text and information image are visible only while the
            // boxes are read-only.
            this.textBoxMediaName.IsReadOnly = this.confirmationViewFlg;
            this.textBoxMediaName.Focusable = !this.textBoxMediaName.IsReadOnly;
            this.textBoxComment.IsReadOnly = this.textBoxMediaName.IsReadOnly;
            this.textBoxComment.Focusable = this.textBoxMediaName.Focusable;
            foreach (NormalTextBox tbox in this.tboxDictonary.Values)
            {
                tbox.IsReadOnly = this.textBoxMediaName.IsReadOnly;
                tbox.Focusable = this.textBoxMediaName.Focusable;
            }
            this.labelConfirmText.Visibility = this.textBoxMediaName.IsReadOnly ? Visibility.Visible : Visibility.Hidden;
            this.InformationImage.Visibility = this.labelConfirmText.Visibility;
        }

        #endregion

        #region イベント

        /// <summary>
        /// 「OK」ボタンイベント処理
        /// </summary>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // Validation runs at both stages, so the confirmation step rechecks the same input.
            if (!this.IsValid()) return;

            if (!this.confirmationViewFlg)
            { 
                // Search fills index for the entered name. When it returns false nothing happens
                // and the dialog stays in the input stage without a message.
                if (DataManagementLib.Search(this.textBoxMediaName.Text, ref index))
                {
                    // An index that IsNewRegist rejects is treated as a name already in use.
                    if (!PSZDataManagement.IsNewRegist(this.index))
                    {
                        SxSErrorMessageBox.Show(this.DIALOG_TITLE_SXS_NEW_REGIST, this.ERR_MSG_DUPLEX_MEDIA_NAME, "0001");
                        return;
                    }
                    //確認テキストを表示する
                    this.confirmationViewFlg = true;
                    this.ChangeConfirmationView();
                }
            }
            else //登録
            {
                // Both stored extended serial numbers in DriveChecker are cleared before the
                // write.
                DriveChecker.LastSerNoEx_1 = string.Empty;
                DriveChecker.LastSerNoEx_2 = string.Empty;
                // Detached so that the Closing handler, which sets DialogResult to false, does not
                // run on the closes this branch triggers.
                this.Closing -= new CancelEventHandler(RegisterMediaDlg_Closing);

                // The entered values must be in the media data before Add, which receives the
                // whole record.
                eventArgs.mediaInfomation.Data.Name = this.textBoxMediaName.Text;
                eventArgs.mediaInfomation.Data.Comment = this.textBoxComment.Text;
                this.CheckFreeColumnInputResult();

                //登録
                if (!DataManagementLib.Add(eventArgs.mediaInfomation))
                {
                    SxSDebugLog.WriteLine(String.Format("[RegisterMediaDialog:buttonOK_Click] Fail to Register"));
                    SxSDebugLog.WriteLine(eventArgs.mediaInfomation.ToString());
                    SxSErrorMessageBox.Show(this.DIALOG_TITLE_SXS_NEW_REGIST, this.ERR_MSG_FAIL_TO_REGIST, "0004");
                    // When the media count has reached MediaMax, only the dialog closes. Any other
                    // failure shows a general error and shuts down the application.
                    if (DataManagementLib.NumberOfMedia >= DataManagementLib.MediaMax)//LOGID:2073
                    {
                        this.Close();
                        return;
                    }
                    else
                    {
                        SxSErrorMessageBox.Show(this.APPLICATION_TITLE, string.Empty, "9999");
                        ((App)App.Current).Shutdown();
                        return;
                    }
                }

                // シリアル番号で検索し再度書き込みがされているか確認
                DataManagementLib.SerialNumberStructEx serEx = new DataManagementLib.SerialNumberStructEx();
                serEx.Serial_1 = eventArgs.mediaInfomation.Info.SerialNumberEx_1;
                serEx.Serial_2 = eventArgs.mediaInfomation.Info.SerialNumberEx_2;
                if (DataManagementLib.SearchEx(serEx, ref index, true))
                {
                    // Success is reported only when the found index is no longer new, and setting
                    // DialogResult then closes a dialog shown with ShowDialog. If the index still
                    // counts as new, nothing happens and the confirmation view stays open.
                    if (!PSZDataManagement.IsNewRegist(index))
                    {
                        SxSMessageBox.Show(this.DIALOG_TITLE_SXS_NEW_REGIST, this.MSG_FINISH_NEWREGIST, SxSMessageBox.SxSMessageBoxButton.OK, SxSMessageBox.SxSMessageIcon.None);
                        this.DialogResult = true;
                    }
                }
                else
                {
                    // A record that cannot be found after Add ends the application the same way as
                    // a failed Add.
                    SxSDebugLog.WriteLine(String.Format("[RegisterMediaDialog:buttonOK_Click] Fail to Register(confirm)"));
                    SxSDebugLog.WriteLine(eventArgs.mediaInfomation.ToString());
                    SxSErrorMessageBox.Show(this.DIALOG_TITLE_SXS_NEW_REGIST, this.ERR_MSG_FAIL_TO_REGIST, "0004");
                    SxSErrorMessageBox.Show(this.APPLICATION_TITLE, string.Empty, "9999");
                    ((App)App.Current).Shutdown();
                    return;
                }
            }
        }

        /// <summary>
        /// 「キャンセル」ボタンイベント処理
        /// </summary>
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // In the confirmation stage Cancel only returns to editing. Otherwise it records the
            // current time in DriveChecker, writes a log line and closes the dialog.
            if (this.confirmationViewFlg)
            {
                this.confirmationViewFlg = false;
                this.ChangeConfirmationView();
            }
            else
            {
                DriveChecker.LastSerNoEx_Time = DateTime.Now;

                string funcString = string.Format(": buttonCancel_Click]登録ダイアログでキャンセルした。");

                SxSDebugLog.WriteLine(this.ToString() + funcString);
                // Detached before Close so the handler does not force DialogResult to false.
                this.Closing -= new System.ComponentModel.CancelEventHandler(RegisterMediaDlg_Closing);
                this.Close();
            }
        }

        /// <summary>
        /// 初回表示時にコントロールに値をセット
        /// </summary>
        private void RegisterMediaDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // Removes itself so the setup below runs only once. A second run would throw when the
            // free column boxes are added to tboxDictonary again.
            this.Loaded -= new RoutedEventHandler(this.RegisterMediaDlg_Loaded);

            //メッセージを読み込む
            this.GetSatteliteMessage();

            //ダイアログのコントロールに文字をセットする
            this.SetControlText();

            // SetControlText needs the strings loaded just before it and also creates labelComment
            // for SetCommentControls. The free column rows are added before the comment rows, so
            // they appear above them.
            this.SetFreeColumnGrid();

            this.SetCommentControls();

            // Attached only after setup, so a close before loading completes never reaches the
            // handler.
            this.Closing += new CancelEventHandler(this.RegisterMediaDlg_Closing);

        }



        /// <summary>
        /// ダイアログクローズイベント
        /// </summary>
        private void RegisterMediaDlg_Closing(object sender, CancelEventArgs e)
        {
            // While the dialog runs modally, any close that still reaches this handler sets
            // DialogResult to false.
            if (System.Windows.Interop.ComponentDispatcher.IsThreadModal == true)//LOGID:1059
            {
                this.DialogResult = false;
            }
        }

        #endregion

        /// <summary>
        /// Appends two rows at the bottom of InfoGrid: a 28-pixel row for the label and a 75-pixel
        /// row for the comment box. Each control goes into the row just added, found as
        /// RowDefinitions.Count - 1.
        /// </summary>
        private void SetCommentControls()
        {
            RowDefinition rowDef_Comment_Label = new RowDefinition();
            rowDef_Comment_Label.Height = new GridLength(DEF_ROW_HEIGHT, GridUnitType.Pixel);
            this.InfoGrid.RowDefinitions.Add(rowDef_Comment_Label);
            this.SetGridLoacation(labelComment,
                                 this.InfoGrid.RowDefinitions.Count - 1,
                                 0,
                                 COLUMN_SPAN);

            RowDefinition rowDef_Comment_Text = new RowDefinition();
            rowDef_Comment_Text.Height = new GridLength(ROW_HEIGTH_COMMENT, GridUnitType.Pixel);
            this.InfoGrid.RowDefinitions.Add(rowDef_Comment_Text);
            this.SetGridLoacation(this.textBoxComment,
                                 this.InfoGrid.RowDefinitions.Count - 1,
                                 0,
                                 COLUMN_SPAN);

            // The controls join the grid only after their rows exist and their positions are set.
            this.InfoGrid.Children.Add(this.labelComment);
            this.InfoGrid.Children.Add(this.textBoxComment);
        }

        private void CheckFreeColumnInputResult()
        {
            //フリーカラムの取得
            CommonField commonField = null;
            DataManagementLib.ReadCommonField(ref commonField);


            // Only columns with a text box are copied, and the rest keep whatever value the media
            // data already has.
            if (this.tboxDictonary.ContainsKey(0))
            {
                this.eventArgs.mediaInfomation.Data.FreeColumn0 = this.tboxDictonary[0].Text;
            }
            if (this.tboxDictonary.ContainsKey(1))
            {
                this.eventArgs.mediaInfomation.Data.FreeColumn1 = this.tboxDictonary[1].Text;
            }
            if (this.tboxDictonary.ContainsKey(2))
            {
                this.eventArgs.mediaInfomation.Data.FreeColumn2 = this.tboxDictonary[2].Text;
            }
        }

        private void SetFreeColumnGrid()
        {
            //フリーカラムの取得
            CommonField commonField = null;
            // ReadCommonField must fill commonField, because if it stays null the first property
            // access below throws.
            DataManagementLib.ReadCommonField(ref commonField);


            // Columns with an empty name get no controls, and rows are appended in column order 0,
            // 1, 2.
            if (commonField.FreeColumnName0 != string.Empty)
            {
                this.SetControls(commonField.FreeColumnName0, INIT_FREECOLUMN_STRING, 0);
            }
            if (commonField.FreeColumnName1 != string.Empty)
            {
                this.SetControls(commonField.FreeColumnName1, INIT_FREECOLUMN_STRING, 1);
            }
            if (commonField.FreeColumnName2 != string.Empty)
            {
                this.SetControls(commonField.FreeColumnName2, INIT_FREECOLUMN_STRING, 2);
            }
        }

        private void SetControls(string labelHeader, string textboxValue, byte FreeColumnNum)
        {

            // Each free column adds a 24-pixel label row and a 28-pixel text row. If InfoGrid has
            // 5 rows, the label lands in row 5 and the text box in row 6.
            RowDefinition rowDef_Detail_Label = new RowDefinition();
            rowDef_Detail_Label.Height = new GridLength(DEF_LABEL_ROW_HEIGHT, GridUnitType.Pixel);
            this.InfoGrid.RowDefinitions.Add(rowDef_Detail_Label);
            Label label = this.CreateLabel(labelHeader);
            this.SetGridLoacation(label,
                                 this.InfoGrid.RowDefinitions.Count - 1,
                                 0,
                                 COLUMN_SPAN);

            RowDefinition rowDef_Detail_Text = new RowDefinition();
            rowDef_Detail_Text.Height = new GridLength(DEF_ROW_HEIGHT, GridUnitType.Pixel);
            this.InfoGrid.RowDefinitions.Add(rowDef_Detail_Text);
            TextBoxFreeColumn tbox = this.CreateTextBox(textboxValue,
                                 this.InfoGrid.RowDefinitions.Count - 1,
                                 0);

            this.InfoGrid.Children.Add(label);
            this.InfoGrid.Children.Add(tbox);
            // The box is registered under its column number, which CheckFreeColumnInputResult,
            // IsValid and ChangeConfirmationView later use.
            this.tboxDictonary.Add(FreeColumnNum, tbox);
        }

        /// <summary>
        /// Places a control in a grid cell without setting a column span.
        /// </summary>
        private void SetGridLoacation(Control ctrl,
                             int SetRowIndex,
                             int SetColIndex)
        {
            Grid.SetColumn(ctrl, SetColIndex);
            Grid.SetRow(ctrl, SetRowIndex);
        }

        /// <summary>
        /// Places a control and sets its column span, and every call in this dialog passes
        /// COLUMN_SPAN.
        /// </summary>
        private void SetGridLoacation(Control ctrl,
                             int SetRowIndex,
                             int SetColIndex,
                             int SetColSpan)
        {
            Grid.SetColumn(ctrl, SetColIndex);
            Grid.SetRow(ctrl, SetRowIndex);
            Grid.SetColumnSpan(ctrl, SetColSpan);
        }

        private Label CreateLabel(string Text)
        {
            Label newLabel = new Label();
            newLabel.Content = Text;
            newLabel.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            newLabel.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            newLabel.Height = DEF_LABEL_ROW_HEIGHT;
            // Labels get a gray foreground, font size 12 and the label row height.
            newLabel.Foreground = new SolidColorBrush(Color.FromRgb(129, 129, 129)); 
            newLabel.FontSize = 12;
            newLabel.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
            newLabel.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;

            return newLabel;
        }

        /// <summary>
        /// Places the new label in the given grid cell without a span.
        /// </summary>
        private Label CreateLabel(string Text, int SetRowIndex, int SetColIndex)
        {
            Label newLabel = this.CreateLabel(Text);
            this.SetGridLoacation(newLabel, SetRowIndex, SetColIndex);

            return newLabel;
        }

        private TextBoxFreeColumn CreateTextBox(string Text,
                                     int SetRowIndex,
                                     int SetColIndex)
        {
            // The box starts with the given prompt text and wraps inside its fixed 24-pixel
            // height. It spans COLUMN_SPAN columns from the given column.
            TextBoxFreeColumn newTextBox = new TextBoxFreeColumn();
            newTextBox.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            newTextBox.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            newTextBox.VerticalContentAlignment = VerticalAlignment.Center;
            newTextBox.HorizontalContentAlignment = HorizontalAlignment.Left;
            newTextBox.Height = DEF_CONTROL_HEIGHT;
            newTextBox.FontSize = 12;
            newTextBox.TextWrapping = TextWrapping.Wrap;
            newTextBox.Text = Text;
            this.SetGridLoacation(newTextBox, SetRowIndex, SetColIndex, COLUMN_SPAN);

            return newTextBox;
        }
    }
}
