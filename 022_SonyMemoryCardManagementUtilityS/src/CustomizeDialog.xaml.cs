/*
 * Builds a modal dialog where the user renames the free columns of a data grid and chooses whether
 * each column is shown. The constructor loads localized texts, picks an owner window, then
 * SetControl walks the passed column list, adding a label and two radio buttons per column to
 * ColumnVisibleGrid and, for free columns, a label and text box to FreeColumnGrid. Radio buttons
 * are kept in radioBtnDictionary keyed by each column's HiddenHeaderText, and text boxes in
 * textBoxList in column order. On OK, after a confirmation, the free column names are checked and
 * saved first, and only then are the visibility choices written back to the columns before the
 * dialog closes with true.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System;
using Sony.MemoryCardManagementUtility.SxS.DataManagement;
using System.Collections.ObjectModel;
using System.Windows.Media;
using System.Windows.Threading;
namespace Sony.MemoryCardManagementUtility.SxS.Library
{
    public partial class CustomizeDialog : Window
    {
        #region 定数
        /// <summary>
        /// Pixel height of every row in ColumnVisibleGrid and of every generated label.
        /// </summary>
        private const double ROW_HEIGHT = 28; 
        private const int COLUMN_LABEL_INDEX = 0; 
        /// <summary>
        /// Grid column indices of the "visible" and "invisible" radio buttons; they must match the
        /// header labels laid out in XAML.
        /// </summary>
        private const int COLUMN_RADIO_BTN_VISIBLE = 2;
        private const int COLUMN_RADIO_BTN_INVISIBLE = 3;
        /// <summary>
        /// Fixed size of each free column text box.
        /// </summary>
        private const double TBOX_ROW_HEIGHT = 24;
        private const double TEXTBOX_WIDTH = 198;
        /// <summary>
        /// Grid column of the text box inside FreeColumnGrid; the label sits in COLUMN_LABEL_INDEX.
        /// </summary>
        private const int COLUMN_TEXTBOX = 2;          
        #endregion

        /// <summary>
        /// Saves the three free column names where the grid's media keeps them; unset, the SxS
        /// database. The PSZ library hands in its own.
        /// </summary>
        public Action<string, string, string> SaveFreeColumnNames { get; set; }

        #region プライベート変数
        /// <summary>
        /// The caller's columns, kept by reference, so visibility changes made on OK act directly
        /// on the caller's grid.
        /// </summary>
        private ObservableCollection<System.Windows.Controls.DataGridColumn> ColumnList;
        /// <summary>
        /// Index of the last row added to each grid; each SetXxxGrid call resets it to
        /// RowDefinitions.Count - 1 right after adding its row.
        /// </summary>
        private int VisibleGridCurrentRowIndex;
        private int FreeColumnGridCurrentRowIndex;
        /// <summary>
        /// Maps HiddenHeaderText to that row's "visible" radio button; keys must be unique, since
        /// Dictionary.Add throws on a second column with the same HiddenHeaderText.
        /// </summary>
        private Dictionary<string, ProUI.RadioButton18x18Normal> radioBtnDictionary = new Dictionary<string, ProUI.RadioButton18x18Normal>();
        /// <summary>
        /// Free column text boxes in ColumnList order; the first three become FreeColumnName0 to
        /// FreeColumnName2 on save.
        /// </summary>
        private List<FreeColumnHeaderTextBox> textBoxList = new List<FreeColumnHeaderTextBox>();
        #endregion

        #region サテライトファイル変数

        /// <summary>
        /// Localized texts below are filled by GetSatteliteMessage and must be loaded before
        /// SetControlText or CreateTextBox read them.
        /// </summary>
        string DIALOG_TITLE;                  // タイトル

        string GROUP_TITLE_FREE_COLUMN_TITLE;       // フリーカラム
        string GROUP_TITLE_COLUMN_VISIBLE_SETTING;      // 表示設定

        /// <summary>
        /// Placeholder text for a free column box whose header is empty, formatted with 16, the
        /// same limit passed to ERRMSG_OVER_STR_LENGTH.
        /// </summary>
        string TEXTBOX_INIT_STRING_TOP;               // テキストボックス初期文字
        string TEXTBOX_INIT_STRING;                        // テキストボックス初期文字
        string LABEL_TITLE_VISIBLE;                   // 項目ラベル（表示）
        string LABEL_TITLE_INVISIBLE;                 // 項目ラベル（非表示）

        string BUTTON_CONTENT_OK;                 // ボタンテキスト（OK）
        string BUTTON_CONTENT_CANCEL;             // ボタンテキスト（キャンセル）

        string MSG_CONFIRM_REFLECT_SETTING;       // 設定反映確認

        /// <summary>
        /// Format string that receives the offending box's Tag (its original header) and 16.
        /// </summary>
        string ERRMSG_OVER_STR_LENGTH;            // 16桁オーバーエラー文言
        #endregion

        #region コンストラクター
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="ColumnList"></param>
        public CustomizeDialog(ObservableCollection<System.Windows.Controls.DataGridColumn> ColumnList)
        {
            // InitializeComponent must run first so the named XAML controls exist before
            // SetControlText and SetControl touch them.
            InitializeComponent();
            // Texts must be loaded before SetControlText copies them into the controls.
            GetSatteliteMessage();
            SetControlText();

            // モーダル化
            try
            {
                // Owner has to be assigned on the main window's thread; if Application.Current or
                // MainWindow is null the member access throws and the catch leaves the dialog
                // without an owner.
                if (Application.Current.MainWindow.Dispatcher.CheckAccess())
                {
                    // UI スレッドからアクセスされた場合
                    this.Owner = Application.Current.MainWindow;
                }
                else
                {
                    // UI スレッド以外からアクセスされた場合は、UI スレッド上で処理
                    Application.Current.MainWindow.Dispatcher.Invoke((Action)(() =>
                    {
                        this.Owner = Application.Current.MainWindow;
                    }));
                }
            }
            catch (Exception)
            {
                // 親がなければCenterScreenになる
                this.Owner = null;
            }
            // With no owner the dialog is centered on the screen instead of on a parent.
            if(this.Owner == null)
            {
                // 画面下部にダイアログが移動しないように調整
                     this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            
            // ColumnList must be stored before SetControl, which reads it.
            this.ColumnList = ColumnList;
            SetControl();
        }
        #endregion

        #region プライベートメソッド

        /// <summary>
        /// コントロールのセット
        /// </summary>
        private void SetControl()
        {                
            // Seeded from the row counts defined in XAML, so generated rows are added below the
            // fixed header rows.
            VisibleGridCurrentRowIndex = this.ColumnVisibleGrid.RowDefinitions.Count;
            FreeColumnGridCurrentRowIndex = this.FreeColumnGrid.RowDefinitions.Count;

            // Skips entries that are not CustomDataGridColumn, Collapsed columns and null headers;
            // Hidden columns still get a row, including ones hidden by an empty header in
            // CustomDataGridColumn. CheckColumnVisibleResult applies the same three filters, so
            // every lookup it makes finds a key added here.
            for (int i = 0; i < this.ColumnList.Count; i++)
            {                
                CustomDataGridColumn tmpCol = this.ColumnList[i] as CustomDataGridColumn;

                if( tmpCol == null )
                {
                    continue;
                }

                if( tmpCol.Visibility == Visibility.Collapsed )
                {
                    continue;
                }
                if( tmpCol.Header == null )
                {
                    continue;
                }

                // The same controlList goes to both calls, so the free column's text box can
                // enable or disable the label and radio buttons of its visibility row.
                if (tmpCol.IsFreeColumn)
                {
                    List<System.Windows.Controls.Control> controlList = new List<System.Windows.Controls.Control>();
                    //色変更対象のコントロールを追加していく
                    SetColumnVisibleGrid(tmpCol, controlList);
                    SetFreeColumnGrid(tmpCol, controlList);
                }
                else
                {
                    SetColumnVisibleGrid(tmpCol);
                }
            }
        }


        /// <summary>
        /// フリーカラムグリッド配置
        /// </summary>
        /// <param name="col"></param>
        /// <param name="controlList"></param>
        private void SetFreeColumnGrid(CustomDataGridColumn col, List<System.Windows.Controls.Control> controlList)
        {
            // Auto height lets the row fit the text box, which is shorter than ROW_HEIGHT.
            var rowDefinition = new System.Windows.Controls.RowDefinition();
            rowDefinition.Height = GridLength.Auto;
            this.FreeColumnGrid.RowDefinitions.Add(rowDefinition);
            this.FreeColumnGridCurrentRowIndex = this.FreeColumnGrid.RowDefinitions.Count - 1;

          Label label = CreateLabel(col.HiddenHeaderText,this.FreeColumnGridCurrentRowIndex , COLUMN_LABEL_INDEX );

          // An empty header yields the placeholder text and disables the related visibility
          // controls.
          FreeColumnHeaderTextBox textBox = CreateTextBox(col.Header.ToString(), this.FreeColumnGridCurrentRowIndex, COLUMN_TEXTBOX,controlList);
            // Tag keeps the header as it was when the dialog opened; the length error message
            // names the column with it.
            textBox.Tag = col.Header.ToString();
            textBox.VisibleControlList = controlList;
            this.FreeColumnGrid.Children.Add(label);
            this.FreeColumnGrid.Children.Add(textBox);
            // Adding here keeps textBoxList in ColumnList order, which decides which
            // FreeColumnName slot each box fills.
            this.textBoxList.Add(textBox);
        }

        /// <summary>
        /// カラム可視グリッド配置
        /// </summary>
        /// <param name="col"></param>
        private void SetColumnVisibleGrid(CustomDataGridColumn col)
        {           
            // Rows in the visibility grid have a fixed pixel height rather than Auto.
            var rowDefinition = new System.Windows.Controls.RowDefinition();
            rowDefinition.Height = new GridLength(ROW_HEIGHT, GridUnitType.Pixel);
            this.ColumnVisibleGrid.RowDefinitions.Add(rowDefinition);
            this.VisibleGridCurrentRowIndex = this.ColumnVisibleGrid.RowDefinitions.Count - 1;

            Label label = CreateLabel(col.HiddenHeaderText, this.VisibleGridCurrentRowIndex , COLUMN_LABEL_INDEX );

            // Both buttons get HiddenHeaderText as GroupName, so each row forms its own exclusive
            // pair.
            ProUI.RadioButton18x18Normal vRadioBtn = CreateRadioButton(this.VisibleGridCurrentRowIndex, COLUMN_RADIO_BTN_VISIBLE, col.HiddenHeaderText);
            ProUI.RadioButton18x18Normal iRadioBtn = CreateRadioButton(this.VisibleGridCurrentRowIndex, COLUMN_RADIO_BTN_INVISIBLE, col.HiddenHeaderText);

            // Any state other than Visible selects "invisible"; Collapsed never reaches here
            // because SetControl skips it.
            if (col.Visibility == Visibility.Visible)
            {
                vRadioBtn.IsChecked = true;
            }
            else
            {
                iRadioBtn.IsChecked = true;
            }

            this.ColumnVisibleGrid.Children.Add(label);
            this.ColumnVisibleGrid.Children.Add(vRadioBtn);
            this.ColumnVisibleGrid.Children.Add(iRadioBtn);

            // Only the "visible" button is stored; "invisible" is read later as this button's
            // IsChecked not being true.
            this.radioBtnDictionary.Add(col.HiddenHeaderText, vRadioBtn);
        }

        /// <summary>
        /// カラム可視グリッド配置
        /// </summary>
        /// <param name="col"></param>
        /// <param name="controlList"></param>
        private void SetColumnVisibleGrid(CustomDataGridColumn col, List< System.Windows.Controls.Control > controlList)
        {
            // Same layout as the overload above, and additionally records the row's controls in
            // controlList for the free column's text box.
            var rowDefinition = new System.Windows.Controls.RowDefinition();
            rowDefinition.Height = new GridLength(ROW_HEIGHT, GridUnitType.Pixel);
            this.ColumnVisibleGrid.RowDefinitions.Add(rowDefinition);
            this.VisibleGridCurrentRowIndex = this.ColumnVisibleGrid.RowDefinitions.Count - 1;

            Label label = CreateLabel(col.HiddenHeaderText, this.VisibleGridCurrentRowIndex, COLUMN_LABEL_INDEX);
            ProUI.RadioButton18x18Normal vRadioBtn = CreateRadioButton(this.VisibleGridCurrentRowIndex, COLUMN_RADIO_BTN_VISIBLE, col.HiddenHeaderText);
            ProUI.RadioButton18x18Normal iRadioBtn = CreateRadioButton(this.VisibleGridCurrentRowIndex, COLUMN_RADIO_BTN_INVISIBLE, col.HiddenHeaderText);

            if (col.Visibility == Visibility.Visible)
            {
                vRadioBtn.IsChecked = true;
            }
            else
            {
                iRadioBtn.IsChecked = true;
            }

            this.ColumnVisibleGrid.Children.Add(label);
            this.ColumnVisibleGrid.Children.Add(vRadioBtn);
            this.ColumnVisibleGrid.Children.Add(iRadioBtn);
            // The label and both buttons are collected so the text box can switch them on and off
            // with its input state.
            controlList.Add(label);
            controlList.Add(vRadioBtn);
            controlList.Add(iRadioBtn);

            this.radioBtnDictionary.Add(col.HiddenHeaderText, vRadioBtn);
        }

        /// <summary>
        /// グリッドの位置情報セット
        /// </summary>
        /// <param name="ctrl"></param>
        /// <param name="SetRowIndex"></param>
        /// <param name="SetColIndex"></param>
        private void SetGridLoacation(System.Windows.Controls.Control ctrl, int SetRowIndex, int SetColIndex)
        {
            // Attached properties only take effect once the control is added to a Grid's Children.
            Grid.SetColumn(ctrl, SetColIndex);
            Grid.SetRow(ctrl, SetRowIndex);
        }

        /// <summary>
        /// ラベルの作成
        /// </summary>
        /// <param name="Text"></param>
        /// <param name="SetRowIndex"></param>
        /// <param name="SetColIndex"></param>
        private System.Windows.Controls.Label CreateLabel(string Text, int SetRowIndex, int SetColIndex)
        {
            // Labels use a fixed light gray foreground and size 12 text, regardless of the theme.
            var label = new System.Windows.Controls.Label()
            {
                Content = Text,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                Height = ROW_HEIGHT,
                Foreground = new SolidColorBrush(Color.FromRgb(220, 220, 220)),
                FontSize = 12,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            SetGridLoacation(label, SetRowIndex, SetColIndex);

            return label;
        }

        /// <summary>
        /// ラジオボタンの作成
        /// </summary>
        /// <param name="SetRowIndex"></param>
        /// <param name="SetColIndex"></param>
        /// <param name="GroupName"></param>
        private ProUI.RadioButton18x18Normal CreateRadioButton(int SetRowIndex, int SetColIndex, string GroupName)
        {
            // The GroupName passed in decides which buttons exclude each other.
            var radioBtn = new ProUI.RadioButton18x18Normal()
            {
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                GroupName = GroupName
            };

            SetGridLoacation(radioBtn, SetRowIndex, SetColIndex);

            return radioBtn;
        }

        /// <summary>
        /// テキストボックス作成
        /// </summary>
        /// <param name="Text"></param>
        /// <param name="SetRowIndex"></param>
        /// <param name="SetColIndex"></param>
        private FreeColumnHeaderTextBox CreateTextBox(string Text, int SetRowIndex, int SetColIndex,
            List<System.Windows.Controls.Control> controlList)
        {
            var textBox = new FreeColumnHeaderTextBox()
            {
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                Width = TEXTBOX_WIDTH,
                Height = TBOX_ROW_HEIGHT,
                FontSize = 12,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                VisibleControlList = controlList
            };

            // An empty header shows the placeholder and disables the row's visibility controls;
            // IsInput is not set in this branch.
            if (Text == string.Empty)
            {
                textBox.Text = TEXTBOX_INIT_STRING_TOP;
                textBox.ChanegRelevantControlEnable(false);
            }
            else
            {
                // A non-empty header counts as existing input, and IsInput is set before the text
                // is assigned.
                textBox.IsInput = true;
                textBox.Text = Text;
            }

            SetGridLoacation(textBox, SetRowIndex, SetColIndex);

            return textBox;
        }

        /// <summary>
        /// フリーカラムのテキストボックス入力チェック
        /// </summary>
        /// <returns></returns>
        private bool CheckInputFreeColumnHeader()
        {
            // One entry per text box, in textBoxList order.
            var inputResult = new List<string>(3);
            foreach (var x in this.textBoxList)
            {
                // The first invalid box stops the check with an error message, and nothing is
                // saved.
                if (!x.IsValid)
                {
                    // A null Tag is replaced so ToString below cannot throw.
                    if (x.Tag == null)
                    {
                        x.Tag = string.Empty;
                    }
                    // Formats the message with the box's original header and 16.
                    var msg = string.Format(ERRMSG_OVER_STR_LENGTH, x.Tag.ToString(), 16);
                    SxSErrorMessageBox.Show(DIALOG_TITLE, msg, "0006");
                    return false;
                }
                // Boxes without input (still showing the placeholder) or with empty text save as
                // empty strings, so placeholder text is never stored as a name.
                if (x.IsInput && x.Text != string.Empty)
                {
                    inputResult.Add(x.Text);
                }
                else
                {
                    inputResult.Add(string.Empty);
                }
            }

            var commonField = new CommonField();
            // With fewer than three boxes the indexer throws and a fresh CommonField replaces the
            // partial one; for example, with two boxes names 0 and 1 are assigned and then
            // discarded when index 2 throws. Boxes past the third are ignored.
            try
            {
                commonField.FreeColumnName0 = inputResult[0];
                commonField.FreeColumnName1 = inputResult[1];
                commonField.FreeColumnName2 = inputResult[2];
            }
            catch (Exception)
            {
                commonField = new CommonField();
            }

            // A supplied delegate takes precedence; otherwise the names go through
            // DataManagementLib.WriteCommonField.
            if (this.SaveFreeColumnNames != null)
            {
                this.SaveFreeColumnNames(commonField.FreeColumnName0, commonField.FreeColumnName1, commonField.FreeColumnName2);
            }
            else
            {
                DataManagementLib.WriteCommonField(commonField);
            }
            // True lets buttonOK_Click go on to apply the visibility choices.
            return true;
        }

        /// <summary>
        /// カラム可視/非可視の入力チェック
        /// </summary>
        private void CheckColumnVisibleResult()
        {
            // No rows were built, so there is nothing to apply.
            if (this.radioBtnDictionary.Count == 0)
            {
                return;
            }

            // Entries that are not CustomDataGridColumn are skipped here, as in SetControl.
            foreach (System.Windows.Controls.DataGridColumn item in this.ColumnList)
            {
                CustomDataGridColumn col = item as CustomDataGridColumn;
                if (col == null)
                {
                    continue;
                }
                if (col.Visibility == Visibility.Collapsed)
                {
                    continue;
                }
                if (col.Header == null)
                {
                    continue;
                }
                // Every column passing the filters above got a row in SetControl, so the key is
                // present.
                var radioBtn = this.radioBtnDictionary[col.HiddenHeaderText];
                // A null IsChecked is treated like false and hides the column.
                ChangeColumnVisibleProperty(col, radioBtn.IsChecked);
            }
        }

        /// <summary>
        /// カラムの表示/非表示を変更する
        /// </summary>
        /// <param name="Column"></param>
        /// <param name="IsChecked"></param>
        private void ChangeColumnVisibleProperty(CustomDataGridColumn Column, bool? IsChecked)
        {
            // Column properties must be set on the column's own thread. Otherwise the call
            // re-enters through the column's dispatcher.
            if (Column.CheckAccess())
            {
                // Unchecked columns become Hidden, not Collapsed, so SetControl still lists them
                // the next time the dialog opens.
                if (IsChecked == true)
                {
                    Column.Visibility = Visibility.Visible;
                }
                else
                {
                    Column.Visibility = Visibility.Hidden;
                }

            }
            else
            {
                // Invoke runs synchronously; the recursive call then passes CheckAccess and sets
                // the property.
                Column.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    ChangeColumnVisibleProperty(Column, IsChecked);
                }));
            }
        }


        #endregion

        #region イベント
        /// <summary>
        /// ＯＫボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // 設定値を反映しますか
            Nullable<bool> result = SxSMessageBox.Show(DIALOG_TITLE, MSG_CONFIRM_REFLECT_SETTING, SxSMessageBox.SxSMessageBoxButton.YesNo, SxSMessageBox.SxSMessageIcon.Question);

            // Choosing No, or closing the message box (null), returns without closing the dialog.
            if (result == null || result == false)
            {
                return;
            }

            // 入力チェック
            if (!CheckInputFreeColumnHeader())
            {
                return;
            }

            // Visibility is applied only after the names have been saved.
            CheckColumnVisibleResult();

            // クローズ
            this.DialogResult = true;
        }


        /// <summary>
        /// キャンセルボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel closes without writing anything, because names and visibility are only
            // changed on the OK path.
            this.DialogResult = false;
        }

        #endregion

        #region サテライト文言取得        
        /// <summary>
        /// サテライト文言取得
        /// </summary>
        private void GetSatteliteMessage()
        {
            // Each text is looked up by its key in Main.Main.SatelliteMessage.
            DIALOG_TITLE = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0100_0004");

            GROUP_TITLE_FREE_COLUMN_TITLE = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0100_0006");
            GROUP_TITLE_COLUMN_VISIBLE_SETTING = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0100_0007");

            // Both placeholder strings use the same message key and limit of 16.
            TEXTBOX_INIT_STRING_TOP = string.Format(Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_002C"), 16);
            TEXTBOX_INIT_STRING = string.Format(Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_002C"), 16);

            LABEL_TITLE_VISIBLE = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0100_0009");
            LABEL_TITLE_INVISIBLE = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0100_000A");

            BUTTON_CONTENT_OK = Main.Main.SatelliteMessage.GetMessage("NormalMsg_00_0000_0009");
            BUTTON_CONTENT_CANCEL = Main.Main.SatelliteMessage.GetMessage("NormalMsg_00_0000_000A");

            MSG_CONFIRM_REFLECT_SETTING = Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0100_000B");

            // Used by CheckInputFreeColumnHeader when a box is not valid.
            ERRMSG_OVER_STR_LENGTH = Main.Main.SatelliteMessage.GetMessage("ErrorMsg_01_0100_0000");
        }

        /// <summary>
        /// コントロールラベルに文字を設定する
        /// </summary>
        private void SetControlText()
        {
            // Copies the loaded texts into the XAML controls; runs after GetSatteliteMessage so
            // none of the fields are still null.
            this.labelFreeColumnHeader.Content = GROUP_TITLE_FREE_COLUMN_TITLE;
            this.labelColumnVisibleHeader.Content = GROUP_TITLE_COLUMN_VISIBLE_SETTING;

            this.LabelVisible.Content = LABEL_TITLE_VISIBLE;
            this.LabelInvisible.Content = LABEL_TITLE_INVISIBLE;

           this.Title = DIALOG_TITLE;
            this.buttonOK.Content = BUTTON_CONTENT_OK;
            this.buttonCancel.Content = BUTTON_CONTENT_CANCEL;
        }


        #endregion
    }
}
