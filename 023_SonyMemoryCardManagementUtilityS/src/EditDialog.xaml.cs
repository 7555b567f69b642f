/*
 * Edits one registered media entry's name, comment and up to three free columns in a two-step
 * dialog. The first OK validates the input and switches to a read-only confirmation view. The
 * second OK writes the changes through DataManagementLib.Update. The entry arrives either as a
 * MediaInfo or by name, which is searched and read; its values fill the controls at construction,
 * while the localized texts and the free-column and comment rows are built once on Loaded.
 * confirmationViewFlg decides what OK and Cancel do, and tboxDictonary maps each free-column
 * number to its text box for validation and write-back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;

using Sony.MemoryCardManagementUtility.SxS;
using Sony.MemoryCardManagementUtility.SxS.DataManagement;
using Sony.MemoryCardManagementUtility.PSZ.Main;

namespace Sony.MemoryCardManagementUtility.SxS.Main
{
    /// <summary>
    /// EditDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class EditDialog
    {
        /// <summary>
        /// Height of the comment label row and of each free-column text box row; for example, one
        /// free column adds 24 + 28 = 52 px to the grid.
        /// </summary>
        private const double DEF_ROW_HEIGHT = 28.0d;

        /// <summary>
        /// Height given to every label made by CreateLabel.
        /// </summary>
        private const double DEF_CONTROL_HEIGHT = 24.0d;

        /// <summary>
        /// Height of each free-column label row, and also the height that CreateTextBox gives the
        /// free-column text box itself.
        /// </summary>
        private const double DEF_LABEL_ROW_HEIGHT = 24.0d;

        /// <summary>フリーコラムの最大文字数</summary>
        private const int FREECOLUMN_VAL_MAXLENGTH = 16;

        /// <summary>
        /// Pixel height of the row holding the comment text box, taller than the 24 and 28 px rows
        /// used elsewhere.
        /// </summary>
        private const double ROW_HEIGTH_COMMENT = 75.0d;

        /// <summary>行のColumnSpan数</summary>
        private const int COLUMN_SPAN = 3;

        /// <summary>
        /// Created with the dialog so SetControlContent can fill it from the constructor; it only
        /// enters InfoGrid when SetCommentControls runs on Loaded.
        /// </summary>
        TextBoxComment textBoxComment = new TextBoxComment();

        /// <summary>生成するフリーコラム用メディア情報の表示コントロール</summary>
        private System.Collections.Generic.Dictionary<byte, TextBoxFreeColumn> tboxDictonary = new Dictionary<byte, TextBoxFreeColumn>();

        /// <summary>
        /// Built by SetControlText, so it is null until Loaded and must exist before
        /// SetCommentControls adds it to the grid.
        /// </summary>
        private System.Windows.Controls.Label labelComment;

        /// <summary>
        /// Entry being edited: given to the constructor or filled by SetCurrentMediaInformation,
        /// then overwritten in place by the second OK and passed to Update.
        /// </summary>
        private Sony.MemoryCardManagementUtility.SxS.DataManagement.MediaInfo currentMediaInfo;
              
        /// <summary>
        /// These localized texts stay null until GetSatteliteMessage runs on Loaded, so no message
        /// box or control text can use them before then.
        /// </summary>
        private string DIALOG_TITLE_EDIT_REGIST_INFO;
        private string CONFIRM_MSG_EDIT_REGIST_INFO;
        private string MSG_FINISH_EDIT_REGIST_INFO;
        private string ERR_MSG_DUPLEX_MEDIA_NAME;
        private string ERR_MSG_LIMIT_OVER_MEDIA_NAME;
        private string ERR_MSG_LIMIT_OVER_COMMENT;
        private string ERR_MSG_FAIL_TO_EDIT;
        
        private string STR_NO_SUPPORT;
        private string LABEL_TITLE_MEDIANAME;
        private string LABEL_TITLE_SERIES;
        private string LABEL_TITLE_MODELNAME;
        private string LABEL_TITLE_LASTESTMEDIA_INFO;
        private string LABEL_TITLE_LASTUPDATE;
        private string LABEL_TITLE_REGISTERED_DATE;
        private string LABEL_TITLE_COMMENT;

        private string BUTTON_CONTENT_OK;
        private string BUTTON_CONTENT_CANCEL;

        private string ERRMSG_OVER_STR_LENGTH;

        private string APPLICATION_TITLE;

        /// <summary>
        /// False while editing and true in the confirmation view; both OK and Cancel branch on it.
        /// </summary>
        private bool confirmationViewFlg = false;

        /// <summary>
        /// Uses the caller's MediaInfo as the current entry and fills the controls; the owner is
        /// the main window, assigned through its dispatcher when this thread has no access to it.
        /// </summary>
        public EditDialog(Sony.MemoryCardManagementUtility.SxS.DataManagement.MediaInfo information)
        {
            InitializeComponent();
            this.Initialize(information);

            if (System.Windows.Application.Current.MainWindow.Dispatcher.CheckAccess())
            {
                // アクセス可能な場合
                this.Owner = System.Windows.Application.Current.MainWindow;
            }
            else
            {
                System.Windows.Application.Current.MainWindow.Dispatcher.Invoke(new Action(() =>
                {
                    this.Owner = System.Windows.Application.Current.MainWindow;
                }));
            }
        }

        /// <summary>
        /// Looks the entry up by name; if the search or read fails, SetControlContent is skipped
        /// and the controls keep their XAML content.
        /// </summary>
        public EditDialog(string mediaName)
        {
            InitializeComponent();
            this.Initialize(mediaName);

            if (System.Windows.Application.Current.MainWindow.Dispatcher.CheckAccess())
            {
                // アクセス可能な場合
                this.Owner = System.Windows.Application.Current.MainWindow;
            }
            else
            {
                System.Windows.Application.Current.MainWindow.Dispatcher.Invoke(new Action(() =>
                {
                    this.Owner = System.Windows.Application.Current.MainWindow;
                }));
            }
        }

        /// <summary>
        /// SatelliteMessage.xmlよりメッセージを取得する
        /// </summary>
        private void GetSatteliteMessage()
        {
            DIALOG_TITLE_EDIT_REGIST_INFO = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0004");
            ERR_MSG_DUPLEX_MEDIA_NAME = Main.SatelliteMessage.GetMessage("ErrorMsg_01_0000_0001");
            ERR_MSG_LIMIT_OVER_MEDIA_NAME = Main.SatelliteMessage.GetMessage("ErrorMsg_01_0000_0002");
            ERR_MSG_LIMIT_OVER_COMMENT = Main.SatelliteMessage.GetMessage("ErrorMsg_01_0000_0003");
            CONFIRM_MSG_EDIT_REGIST_INFO = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0010");
            ERR_MSG_FAIL_TO_EDIT = Main.SatelliteMessage.GetMessage("ErrorMsg_01_0000_0005");
            MSG_FINISH_EDIT_REGIST_INFO = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0011");

            STR_NO_SUPPORT = Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0000");
            LABEL_TITLE_MEDIANAME = Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0001");
            LABEL_TITLE_SERIES = Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0002");
            LABEL_TITLE_MODELNAME = Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0003");
            LABEL_TITLE_LASTESTMEDIA_INFO = Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0005");
            LABEL_TITLE_LASTUPDATE = Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0006");
            LABEL_TITLE_REGISTERED_DATE = Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0007");
            LABEL_TITLE_COMMENT = Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0009");

            BUTTON_CONTENT_OK = Main.SatelliteMessage.GetMessage("NormalMsg_00_0000_0009");
            BUTTON_CONTENT_CANCEL = Main.SatelliteMessage.GetMessage("NormalMsg_00_0000_000A");

            ERRMSG_OVER_STR_LENGTH = Main.SatelliteMessage.GetMessage("ErrorMsg_01_0100_0000");

            APPLICATION_TITLE = Main.SatelliteMessage.GetMessage("NormalMsg_00_0000_0000");

        }

        /// <summary>
        /// 画面上のコントロールの文字列をSatteliteMessage.xmlに設定されているメッセージに置き換える
        /// </summary>
        private void SetControlText()
        {
            // Depends on GetSatteliteMessage having run first; otherwise every text assigned here
            // would be null.
            this.labelMediaName.Content = LABEL_TITLE_MEDIANAME;
            this.labelModelName.Content = LABEL_TITLE_MODELNAME;
            this.labelRegistereddate.Content = LABEL_TITLE_REGISTERED_DATE;
            this.labelSeries.Content = LABEL_TITLE_SERIES;
            this.labelLastestMediaInfo.Content = LABEL_TITLE_LASTESTMEDIA_INFO;
            // The comment label is created in code rather than taken from XAML, and
            // SetCommentControls places it in the grid later.
            this.labelComment = CreateLabel(LABEL_TITLE_COMMENT);
            this.labelConfirmText.Text = CONFIRM_MSG_EDIT_REGIST_INFO;

            Title = DIALOG_TITLE_EDIT_REGIST_INFO;
            this.buttonOK.Content = this.BUTTON_CONTENT_OK;
            this.buttonCancel.Content = this.BUTTON_CONTENT_CANCEL;
        }

        /// <summary>
        /// Reaches SetControlContent only when the named entry was both found and read.
        /// </summary>
        private void Initialize(string mediaName)
        {
            if (SetCurrentMediaInformation(mediaName))
            {
                SetControlContent();
            }
        }

        private void Initialize(Sony.MemoryCardManagementUtility.SxS.DataManagement.MediaInfo information)
        {
            currentMediaInfo = information;
            SetControlContent();
        }

        /// <summary>
        /// メディア情報を画面に設置する
        /// </summary>
        private void SetControlContent()
        {
            this.textBoxMediaName.Text = currentMediaInfo.Data.Name;
            this.textBoxMediaName.IsInput = true;

            this.labelModelNameValue.Content = this.currentMediaInfo.Data.ModelName;
            this.labelSeriesValue.Content = this.currentMediaInfo.Data.Series;

            // Both dates are formatted through SatelliteMessage.GetDateString rather than shown as
            // raw values.
            this.labelRegistereddateValue.Content = Main.SatelliteMessage.GetDateString(this.currentMediaInfo.Data.RegisteredDateDetail);
            this.labelLastestMediaInfoValue.Content = Main.SatelliteMessage.GetDateString(this.currentMediaInfo.Data.LastUpdatedDetail);

            this.textBoxComment.Text = currentMediaInfo.Data.Comment;
            this.textBoxComment.IsInput = true;
        }

        /// <summary>
        /// 編集中の内容がメディア登録情報履歴の形式を満たしているかを返す
        /// </summary>
        /// <returns></returns>
        private bool IsValid()
        {
            // Checks run in the order name, comment, then each free column, and stop at the first
            // failure, so only one error box appears.
            if (!this.textBoxMediaName.IsValid)
            {
                SxSErrorMessageBox.Show(this.DIALOG_TITLE_EDIT_REGIST_INFO, string.Format(ERR_MSG_LIMIT_OVER_MEDIA_NAME, 32), "0002");
                return false;
            }

            if (!this.textBoxComment.IsValid)
            {
                SxSErrorMessageBox.Show(this.DIALOG_TITLE_EDIT_REGIST_INFO, string.Format(ERR_MSG_LIMIT_OVER_COMMENT, 256), "0003");
                return false;
            }

            #region フリーコラムの文字数チェック
            if (this.tboxDictonary != null)
            {
                if(this.tboxDictonary.Values.Count != 0)
                {
                    foreach (TextBoxFreeColumn i in tboxDictonary.Values)
                    {
                        // A missing Tag becomes empty so the Tag.ToString call in the error
                        // message cannot throw; SetControls normally stores the column's label
                        // text here.
                        if (i.Tag == null)
                        {
                            i.Tag = string.Empty;
                        }

                        if(!i.IsValid)
                        {
                            // The error names the failing column by the label text held in its
                            // Tag.
                            string errMessage = string.Format(ERRMSG_OVER_STR_LENGTH, i.Tag.ToString(), 32);
                            SxSErrorMessageBox.Show(this.DIALOG_TITLE_EDIT_REGIST_INFO, errMessage, "0007");
                            return false;
                        }
                    }
                }
            }
            #endregion
            return true;
        }


        /// <summary>
        /// 選択されたメディア情報をカレント情報にセットする
        /// </summary>
        /// <param name="mediaName"></param>
        /// <returns></returns>
        private bool SetCurrentMediaInformation(string mediaName)
        {
            UInt16 mediaIndex = 0;
            // Search maps the name to an index, and only then does Read fill currentMediaInfo for
            // that index; a failed search returns false without reading.
            if (!Sony.MemoryCardManagementUtility.SxS.DataManagement.DataManagementLib.Search(mediaName, ref mediaIndex)) return false;
            return Sony.MemoryCardManagementUtility.SxS.DataManagement.DataManagementLib.Read(mediaIndex, ref currentMediaInfo);
        }


        /// <summary>
        /// 確認画面モード表示に変更する
        /// </summary>
        private void ChangeConfirmationView()
        {
            // Every editable box copies the media name box, so all of them are read-only and
            // unfocusable in confirmation mode and editable while editing.
            this.textBoxMediaName.IsReadOnly = confirmationViewFlg ? true : false;
            this.textBoxMediaName.Focusable = !this.textBoxMediaName.IsReadOnly;

            this.textBoxComment.IsReadOnly = this.textBoxMediaName.IsReadOnly;
            this.textBoxComment.Focusable = this.textBoxMediaName.Focusable;

            foreach (TextBoxFreeColumn i in this.tboxDictonary.Values)
            {
                i.IsReadOnly = this.textBoxMediaName.IsReadOnly;
                i.Focusable = this.textBoxMediaName.Focusable;
            }

            // Hidden rather than Collapsed keeps the space of the confirm text and icon, so the
            // layout does not shift when the view toggles.
            this.labelConfirmText.Visibility = this.textBoxMediaName.IsReadOnly ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            this.InformationImage.Visibility = this.labelConfirmText.Visibility;

        }


        #region イベント
        /// <summary>
        /// Validation runs on both clicks. On the first click an unchanged name goes straight to
        /// confirmation. A changed name that Search finds is rejected as a duplicate unless
        /// IsNewRegist reports that index as a new registration, in which case confirmation is
        /// shown as well.
        /// </summary>
        private void buttonOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            //入力文字列が空ではないかつデータ編集可能な場合
            if (!this.IsValid())
            {
                return;
            }

            //MediaIndex
            System.UInt16 index = 0;

            //未確認時は編集画面の入力値と現在持っている値を比較する
            if (!confirmationViewFlg)
            {
                //MediaNameの比較
                if (this.currentMediaInfo.Data.Name == this.textBoxMediaName.Text)
                {
                    this.confirmationViewFlg = true;
                    this.ChangeConfirmationView();
                }
                else
                {
                    if (Sony.MemoryCardManagementUtility.SxS.DataManagement.DataManagementLib.Search(this.textBoxMediaName.Text, ref index))
                    {
                        if (!SxSDataManagement.IsNewRegist(index))
                        {
                            SxSErrorMessageBox.Show(this.DIALOG_TITLE_EDIT_REGIST_INFO, this.ERR_MSG_DUPLEX_MEDIA_NAME, "0001");
                            return;
                        }

                        confirmationViewFlg = true;
                        ChangeConfirmationView();
                        return;
                    }
                }


            }
            else
            {
                // Detached so EditDlg_Closing cannot overwrite the DialogResult set below when the
                // dialog closes.
                Closing -= EditDlg_Closing;

                //新しい情報を詰め込む
                string originalMediaName = this.currentMediaInfo.Data.Name;
                // The edits go into currentMediaInfo first, while the lookup below uses the name
                // saved just above, because the stored entry is still under its old name.
                currentMediaInfo.Data.Name = this.textBoxMediaName.Text;
                currentMediaInfo.Data.Comment = this.textBoxComment.Text;
                CheckFreeColumnInputResult();

                // A failed lookup shows the edit error and closes the dialog with false; nothing
                // is updated.
                if (!Sony.MemoryCardManagementUtility.SxS.DataManagement.DataManagementLib.Search(originalMediaName, ref index))
                {
                    SxSDebugLog.WriteLine(this.ToString() + "buttonOK_Click] Fail to get target index.");
                    SxSDebugLog.WriteLine(this.currentMediaInfo.ToString() );
                    SxSErrorMessageBox.Show(this.DIALOG_TITLE_EDIT_REGIST_INFO, this.ERR_MSG_FAIL_TO_EDIT, "0005");
                    DialogResult = false;
                    return;
                }

                // On success the user is told, listeners receive the old and new names through
                // RaiseEditMediaInformationEvent, and the dialog closes with true.
                if (Sony.MemoryCardManagementUtility.SxS.DataManagement.DataManagementLib.Update(index, this.currentMediaInfo))
                {
                    SxSMessageBox.Show(this.DIALOG_TITLE_EDIT_REGIST_INFO, this.MSG_FINISH_EDIT_REGIST_INFO, SxSMessageBox.SxSMessageBoxButton.OK, SxSMessageBox.SxSMessageIcon.Information);

                    Main.RaiseEditMediaInformationEvent(originalMediaName, currentMediaInfo.Data.Name);
                    DialogResult = true;

                    try
                    {
                        // A failing DataTrance is only logged; Update has already reported success
                        // and the dialog result stays true.
                        DataManagementLib.service.DataTrance();
                    }
                    catch (Exception)
                    {
                        SxSDebugLog.WriteLine("[RegisterMediaDialog:buttonOK_Click] Fail to DataTrance");
                    }
                }
                else
                {
                    SxSDebugLog.WriteLine(this.ToString() + "buttonOK_Click] Fail to Update result of edit.");
                    SxSDebugLog.WriteLine(this.currentMediaInfo.ToString() );
                    SxSErrorMessageBox.Show(this.DIALOG_TITLE_EDIT_REGIST_INFO, this.ERR_MSG_FAIL_TO_EDIT, "0005");
                    // After the edit error a second error box with the application title is shown
                    // and the whole application shuts down.
                    SxSErrorMessageBox.Show(this.APPLICATION_TITLE, string.Empty, "9999");
                    ((App)System.Windows.Application.Current).Shutdown();
                    return;
                }
            }

        }

        /// <summary>
        /// キャンセル
        /// </summary>
        private void buttonCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // In confirmation mode Cancel returns to editing instead of closing.
            if (confirmationViewFlg)
            {
                confirmationViewFlg = false;
                ChangeConfirmationView();
            }
            else
            {
                // Detached so closing through Cancel skips EditDlg_Closing; any other close, such
                // as the window's close button, still runs it and sets the result to false.
                Closing -= EditDlg_Closing;
                this.Close();
            }
        }

        private void EditDlg_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Detached first so the controls are built only once; a second pass would add
            // duplicate rows and make tboxDictonary.Add throw on an existing key.
            this.Loaded -= EditDlg_Loaded;
            // Order matters. Messages load before the texts are set, and SetControlText creates
            // labelComment before SetCommentControls adds it. Free-column rows come before the
            // comment rows because each call appends to the end of the grid.
            GetSatteliteMessage();
            SetControlText();
            SetFreeColumnControls();
            SetCommentControls();
        }

        private void EditDlg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            DialogResult = false;
        }
        #endregion

        /// <summary>
        /// Commentに関するRow及びコントロールを生成
        /// </summary>
        private void SetCommentControls()
        {
            //ラベル
            RowDefinition labelRow = new RowDefinition();
            // Each new row is appended last, so Count - 1 is its index; with two free columns
            // already added, the comment label lands four rows after the XAML rows.
            labelRow.Height = new System.Windows.GridLength(DEF_ROW_HEIGHT, System.Windows.GridUnitType.Pixel);
            this.InfoGrid.RowDefinitions.Add(labelRow);
            SetGridLoacation(this.labelComment, this.InfoGrid.RowDefinitions.Count - 1, 0, COLUMN_SPAN);

            //テキストボックス
            RowDefinition romRow = new RowDefinition();
            romRow.Height = new System.Windows.GridLength(ROW_HEIGTH_COMMENT, System.Windows.GridUnitType.Pixel);
            this.InfoGrid.RowDefinitions.Add(romRow);
            SetGridLoacation(this.textBoxComment, this.InfoGrid.RowDefinitions.Count - 1,0, COLUMN_SPAN);

            // Both controls are added only after their rows exist and their Grid row, column and
            // span values are set.
            this.InfoGrid.Children.Add(this.labelComment);
            this.InfoGrid.Children.Add(this.textBoxComment);
        }

        /// <summary>
        /// 入力された文字列をセットする
        /// </summary>
        private void CheckFreeColumnInputResult()
        {
            CommonField com = null;
                        
            Sony.MemoryCardManagementUtility.SxS.DataManagement.DataManagementLib.ReadCommonField(ref com);

            // Only columns that got a text box in SetFreeColumnControls are copied back; the
            // others keep the values already in currentMediaInfo.
            if (this.tboxDictonary.ContainsKey(0))
            {
                this.currentMediaInfo.Data.FreeColumn0 = tboxDictonary[0].Text;
            }

            if (this.tboxDictonary.ContainsKey(1))
            {
                this.currentMediaInfo.Data.FreeColumn1 = tboxDictonary[1].Text;
            }

            if (this.tboxDictonary.ContainsKey(2))
            {
                this.currentMediaInfo.Data.FreeColumn2 = tboxDictonary[2].Text;
            }

     
        }

        /// <summary>
        /// フリーコラムに関するコントロールをデータクラスをチェックして制御する
        /// </summary>
        private void SetFreeColumnControls()
        {
            CommonField com = null;

            // Free-column names come from the common field read here; only columns with a
            // non-empty name get a label and a text box, numbered 0 to 2.
            Sony.MemoryCardManagementUtility.SxS.DataManagement.DataManagementLib.ReadCommonField(ref com);

            if (com.FreeColumnName0 != string.Empty)
            {
                // A null currentMediaInfo, which can remain after a failed lookup by name, gives
                // empty text boxes.
                SetControls(com.FreeColumnName0, currentMediaInfo == null ? string.Empty : currentMediaInfo.Data.FreeColumn0, 0);
            }

            if (com.FreeColumnName1 != string.Empty)
            {
                SetControls(com.FreeColumnName1, currentMediaInfo == null ? string.Empty : currentMediaInfo.Data.FreeColumn1, 1);
            }

            if (com.FreeColumnName2 != string.Empty)
            {
                SetControls(com.FreeColumnName2, currentMediaInfo == null ? string.Empty : currentMediaInfo.Data.FreeColumn2, 2);
            }
        }

        /// <summary>
        /// Appends a label row and then a text box row below everything added so far, and registers
        /// the box under its column number.
        /// </summary>
        private void SetControls(string labelHeader, string textboxValue, byte FreeColumnNum)
        {
            //ラベル
            RowDefinition labelRow = new RowDefinition();
            labelRow.Height = new System.Windows.GridLength(DEF_LABEL_ROW_HEIGHT, System.Windows.GridUnitType.Pixel);
            this.InfoGrid.RowDefinitions.Add(labelRow);
            Label label = CreateLabel(labelHeader);
            this.SetGridLoacation(label, this.InfoGrid.RowDefinitions.Count - 1, 0, COLUMN_SPAN);

            //テキストボックス
            RowDefinition romRow = new RowDefinition();
            romRow.Height = new System.Windows.GridLength(DEF_ROW_HEIGHT, System.Windows.GridUnitType.Pixel);
            this.InfoGrid.RowDefinitions.Add(romRow);
            
            TextBoxFreeColumn tbox = CreateTextBox(textboxValue, this.InfoGrid.RowDefinitions.Count - 1, 0);
            tbox.IsInput = true;
            // The label text is stored in Tag so IsValid can name the column in its error.
            tbox.Tag = labelHeader;
            
            //コントロール表示
            this.InfoGrid.Children.Add(label);
            this.InfoGrid.Children.Add(tbox);
            // Dictionary.Add throws if the same column number is registered twice.
            tboxDictonary.Add(FreeColumnNum, tbox);


        }

        /// <summary>
        /// Sets row and column without a span; used by the three-argument CreateLabel.
        /// </summary>
        private void SetGridLoacation(Control ctrl, int SetRowIndex, int SetColIndex)
        {
            Grid.SetColumn(ctrl, SetColIndex);
            Grid.SetRow(ctrl, SetRowIndex);
        }

        /// <summary>
        /// Same as the overload above, but also sets the span, which callers here always give as
        /// COLUMN_SPAN (3).
        /// </summary>
        private void SetGridLoacation(Control ctrl, int SetRowIndex, int SetColIndex, int SetColSpan)
        {
            Grid.SetColumn(ctrl, SetColIndex);
            Grid.SetRow(ctrl, SetRowIndex);
            Grid.SetColumnSpan(ctrl, SetColSpan);
        }

        private Label CreateLabel(string Text)
        {
            // Labels are gray (129, 129, 129), font size 12, 24 px high and top-left aligned;
            // callers place them in the grid.
            return new Label
            {
                Content = Text,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                Height = DEF_CONTROL_HEIGHT,
                Foreground = new SolidColorBrush(Color.FromRgb(129, 129, 129)),
                FontSize = 12,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalContentAlignment = System.Windows.VerticalAlignment.Center
            };
        }

        /// <summary>
        /// Places the label without a column span, unlike every other grid placement here.
        /// </summary>
        private Label CreateLabel(string Text, int SetRowIndex, int SetColIndex)
        {
            Label label = CreateLabel(Text);
            SetGridLoacation(label, SetRowIndex, SetColIndex);
            return label;
        }

        private TextBoxFreeColumn CreateTextBox(string Text, int SetRowIndex, int SetColIndex)
        {
            // Height uses DEF_LABEL_ROW_HEIGHT (24), so the box sits top-aligned inside its 28 px
            // row.
            TextBoxFreeColumn tbox = new TextBoxFreeColumn
            {
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                Height = DEF_LABEL_ROW_HEIGHT,
                FontSize = 12,
                TextWrapping = System.Windows.TextWrapping.Wrap,
                Text = Text,
            };

            // The box spans all three grid columns.
            SetGridLoacation(tbox, SetRowIndex, SetColIndex, COLUMN_SPAN);

            return tbox;
        }
    }
}
