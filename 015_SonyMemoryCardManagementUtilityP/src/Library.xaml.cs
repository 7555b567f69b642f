/*
 * Code-behind for the library view, which shows a grid of registered media (ResistedMediaDataGrid)
 * beside an information panel, with buttons to edit, delete and customize columns. The constructor
 * resets the grid and subscribes to static events on Main so that registry changes and data-source
 * updates refresh it; it also subscribes to the main window's Closed event to save which columns
 * are visible. Display strings come from satellite messages and are applied only when the control
 * is Loaded. A selection change passes the chosen media name to the information panel. Refreshes
 * wrap the grid update in SaveSelectedRow and LoadSelectedRow so the selection survives it. An
 * expand toggle collapses the information column to widen the grid and later restores the saved
 * widths.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using Sony.MemoryCardManagementUtility.PSZ.DataManagement;
using Sony.MemoryCardManagementUtility.PSZ.Main;
using Sony.MemoryCardManagementUtility.SxS.Library;
using Sony.MemoryCardManagementUtility.ProUI;


namespace Sony.MemoryCardManagementUtility.PSZ.Library
{
    /// <summary>
    /// 機能3:ライブラリのXAMLコードビハインドクラス
    /// </summary>
    public partial class Library : System.Windows.Controls.UserControl,IFunctions
    {
        #region メンバ

        /// <summary>指定したインデックスのカラムを表示/非表示にする時に使用</summary>
        private const int INDEX_HIDE_COLUMN = 2;
        
        /// <summary>指定したインデックスのカラムを表示/非表示にする時に使用</summary>
        private const int INDEX_EXPAND_COLUMN = 0;

        /// <summary>展開の時に、上部リストに割り当てる左右の余白に使用</summary>
        private const double EXPAND_MARGIN = 28;

        /// <summary>展開前の下部情報ウィンドウの幅を保持</summary>
        private double beforeHideColumnWidth;

        /// <summary>展開前の上部リストの幅を保持</summary>
        private double beforeExpandColumnWidth;

        /// <summary>展開状態を保持（true:展開、false:閉じた状態)</summary>
        private bool IsExpanded;

        /// <summary>データグリッドタイトル：登録メディアリスト</summary>
        String DATAGRID_TITLE;

        /// <summary>ボタン：編集内容</summary>
        String BUTTON_CUSTOMIZE_CONTENT;

        /// <summary>ボタン：プロパティ</summary>
        String BUTTON_PROPERTY_CONTENT;

        /// <summary>ボタン：削除</summary>
        String BUTTON_REMOVE_CONTENT;

        /// <summary>確認のメッセージボックス</summary>
        String MSG_CONFIRM_DELETE;

        /// <summary>メッセージボックスのタイトル</summary>
        String APPLICATION_TITLE;

        /// <summary>カラムヘッダ</summary>
        String COLUMN_HEADER_MEDIANAME;

        /// <summary>カラムヘッダ</summary>
        String COLUMN_HEADER_MODELNAME;

        /// <summary>カラムヘッダ</summary>
        String COLUMN_HEADER_SERIES;

        /// <summary>カラムヘッダ</summary>
        String COLUMN_HEADER_LASTUPDATE;

        /// <summary>カラムヘッダ</summary>
        String COLUMN_HEADER_RAID;

        /// <summary>カラムヘッダ</summary>
        String COLUMN_HEADER_COMMENT;

        /// <summary>カラムヘッダ</summary>
        String COLUMN_HEADER_DISKSTATE;

        /// <summary>カラムヘッダ</summary>
        String COLUMN_HEADER_BACKUPLOCATION1;

        /// <summary>カラムヘッダ</summary>
        String COLUMN_HEADER_BACKUPLOCATION2;

        /// <summary>カラムヘッダ</summary>
        String COLUMN_HEADER_BACKUPLOCATION3;

        /// <summary>カラムヘッダ</summary>
        String COLUMN_HEADER_FREECOLUMN1;

        /// <summary>カラムヘッダ</summary>
        String COLUMN_HEADER_FREECOLUMN2;

        /// <summary>カラムヘッダ</summary>
        String COLUMN_HEADER_FREECOLUMN3;

        /// <summary>
        /// 機能情報
        ///
        /// ファンクション設定を行う
        /// ボタンを追加したい場合は、buttonsにボタンを追加する。ユーザはボタンの順番を制御できるが、
        /// Systemはファンクション設定にボタンが設定されているか確認を行わないので、
        /// buttonsが空の場合は、ボタン無し、ボタンが設定されていない場合は、後続のファンクションボタンは左詰めになる
        /// （例　３つのボタンをもつファンクションの場合に、２つしか設定しない場合は、配置的に左に詰められる）
        /// そのため、リスト構造にし、３つ設定するのか、１つなのかを判断する
        /// </summary>
        public FunctionData functionData { get; set; }

        /// <summary>機能で使用するドライブリスト</summary>
        public DriveList driveList { get; set; }

        #endregion

        #region メソッド

        /// <summary>
        /// 端末に登録されたサテライトメッセージ内の、このコントロールに関連するものを取得する。
        /// </summary>
        private void GetSatteliteMessage()
        {
            //データグリッド及びボタン
            DATAGRID_TITLE = Sony.MemoryCardManagementUtility.PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0100_0001");
            // Each field is filled from the message key on its own line. These fields stay null
            // until UserControl_Loaded runs this method, and the delete confirmation and error box
            // read them.
            BUTTON_CUSTOMIZE_CONTENT = Sony.MemoryCardManagementUtility.PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0100_0004");
            BUTTON_PROPERTY_CONTENT = Sony.MemoryCardManagementUtility.PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0100_0002");
            BUTTON_REMOVE_CONTENT = Sony.MemoryCardManagementUtility.PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0100_0003");
            MSG_CONFIRM_DELETE = Sony.MemoryCardManagementUtility.PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0100_0008");

            //メッセージボックス
            APPLICATION_TITLE = Sony.MemoryCardManagementUtility.PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_00_0000_0000");

            //カラムヘッダ
            COLUMN_HEADER_MEDIANAME = Sony.MemoryCardManagementUtility.PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0001");
            // The series and model-name headers use keys 0002 and 0003 respectively. Keep each key
            // with its own field when editing.
            COLUMN_HEADER_SERIES = Sony.MemoryCardManagementUtility.PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0002");
            COLUMN_HEADER_MODELNAME = Sony.MemoryCardManagementUtility.PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0003");
            COLUMN_HEADER_LASTUPDATE = Sony.MemoryCardManagementUtility.PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0006");
            COLUMN_HEADER_RAID = Sony.MemoryCardManagementUtility.PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0100_000C");
            COLUMN_HEADER_COMMENT = Sony.MemoryCardManagementUtility.PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0009");
            COLUMN_HEADER_DISKSTATE = Sony.MemoryCardManagementUtility.PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0012");
            // The three backup-location headers are fetched here but are not assigned to any
            // column in SetControlText.
            COLUMN_HEADER_BACKUPLOCATION1 = Sony.MemoryCardManagementUtility.PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_000B");
            COLUMN_HEADER_BACKUPLOCATION2 = Sony.MemoryCardManagementUtility.PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_000C");
            COLUMN_HEADER_BACKUPLOCATION3 = Sony.MemoryCardManagementUtility.PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_000D");
            // These strings feed only the hidden headers of the free columns. The visible
            // free-column headers come from CommonField in SetFreeColumnHeader.
            COLUMN_HEADER_FREECOLUMN1 = Sony.MemoryCardManagementUtility.PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_000E");
            COLUMN_HEADER_FREECOLUMN2 = Sony.MemoryCardManagementUtility.PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_000F");
            COLUMN_HEADER_FREECOLUMN3 = Sony.MemoryCardManagementUtility.PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0010");
        }

        /// <summary>
        /// 端末に登録されたサテライトメッセージ内の、このコントロールに関連するものを各コントロールにセットする。
        /// </summary>
        private void SetControlText()
        {
            //データグリッド及びボタン
            LabelTitle.Content = DATAGRID_TITLE;
            // The delete button shows the remove text and the edit button shows the property text,
            // so field names and button names do not pair one-to-one.
            buttonCustomize.Content = BUTTON_CUSTOMIZE_CONTENT;
            buttonDelete.Content = BUTTON_REMOVE_CONTENT;
            buttonEdit.Content = BUTTON_PROPERTY_CONTENT;

            //カラムヘッダ
            ColMediaName.Header = COLUMN_HEADER_MEDIANAME;
            ColSeries.Header = COLUMN_HEADER_SERIES;
            ColModelName.Header = COLUMN_HEADER_MODELNAME;
            ColLastUpdate.Header = COLUMN_HEADER_LASTUPDATE;
            ColRaidMode.Header = COLUMN_HEADER_RAID;
            ColComment.Header = COLUMN_HEADER_COMMENT;
            ColDiskState.Header = COLUMN_HEADER_DISKSTATE;

            //フリーカラムは、DataManagementLib側のメソッドからCommonField.datを参照し、現在値を取って付与
            SetFreeColumnHeader();

            //隠れヘッダ
            ColMediaName.HiddenHeaderText = COLUMN_HEADER_MEDIANAME;
            // HiddenHeaderText keeps the fixed message text for every column. For the free columns
            // this can differ from the visible Header, which holds the user-entered name.
            ColModelName.HiddenHeaderText = COLUMN_HEADER_MODELNAME;
            ColSeries.HiddenHeaderText = COLUMN_HEADER_SERIES;
            ColLastUpdate.HiddenHeaderText = COLUMN_HEADER_LASTUPDATE;
            ColRaidMode.HiddenHeaderText = COLUMN_HEADER_RAID;
            ColComment.HiddenHeaderText = COLUMN_HEADER_COMMENT;
            ColDiskState.HiddenHeaderText = COLUMN_HEADER_DISKSTATE;
            ColFreeColumn1.HiddenHeaderText = COLUMN_HEADER_FREECOLUMN1;
            ColFreeColumn2.HiddenHeaderText = COLUMN_HEADER_FREECOLUMN2;
            ColFreeColumn3.HiddenHeaderText = COLUMN_HEADER_FREECOLUMN3;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Library()
        {
            // InitializeComponent must run first, because Reset and the event subscriptions below
            // use controls created from the XAML.
            InitializeComponent();
            SetFunctionData();

            // The grid is reset before subscribing to UpdateDataSourceEvent, so the grid already
            // holds its data when the first update arrives.
            ResistedMediaDataGrid.Reset();

            //NF警告値が変更された時に呼ばれるメソッドを登録する
            Sony.MemoryCardManagementUtility.PSZ.Main.Main.ChangeRegistryValueEvent += new ChangeRegistryValueEventHandler(ChangeRegistryValueOfRewritingLifeTime);
            // Main's events are static, so these subscriptions tie this instance to Main for the
            // rest of the process.
            Sony.MemoryCardManagementUtility.PSZ.Main.Main.UpdateDataSourceEvent += new UpdateDataSourceEventHandler(ResistedMediaDataGrid.UpdateDataSourceEventMethod);
            //データグリッドの各カラムの状態を閉じる時に,保存
            Application.Current.MainWindow.Closed += new EventHandler(MainWindow_Closed);
        }

        /// <summary>
        /// 機能の更新
        /// </summary>
        /// <param name="drive">関係するドライブ名</param>
        /// <param name="drive_all">全スロットのドライブ名</param>
        /// <returns></returns>
        public bool UpdateControl(string drive, List<List<string>> drive_all)
        {
            //ドライブが空の状態が通知された場合は、何もせず、Trueを返す
            if (string.IsNullOrEmpty(drive))
            {
                // An empty or null drive is treated as success with nothing to do. Every path
                // returns true.
                return true;
            }

            //データグリッドの最新化
            ResistedMediaDataGrid.Update();

            //対象ドライブに関連するメディアに選択済み印をつける
            string strMediaFirstSerial = driveList.GetSerialNumber_1(drive);
            if (strMediaFirstSerial != null)
            {
                ResistedMediaDataGrid.MakeCurrentMediaRowSelected(strMediaFirstSerial);
            }

            string strMediaSecondSerial = driveList.GetSerialNumber_2(drive);
            if (strMediaSecondSerial != null)
            {
                ResistedMediaDataGrid.MakeCurrentMediaRowSelected(strMediaSecondSerial);
            }
           
            return true;
        }
        
        /// <summary>
        /// 機能情報の設定
        /// </summary>
        private void SetFunctionData()
        {
            //機能情報
            functionData = new FunctionData();
            // Only the title and description are set, so functionData carries no button list.
            functionData.title = "LIBRARY";
            functionData.description = "LIBRARY";
        }

        /// <summary>
        /// Registry値更新時に呼び出される
        /// </summary>
        public void ChangeRegistryValueOfRewritingLifeTime()
        {
            //UIスレッド処理
            if (this.Dispatcher.CheckAccess())
            {
                //選択済み行を記録
                ResistedMediaDataGrid.SaveSelectedRow();

                //更新
                ResistedMediaDataGrid.Update();

                //選択済み行を復帰
                ResistedMediaDataGrid.LoadSelectedRow();

                //チャートの更新
                information.UpdateChart();
            }
            else
            {
                //UIスレッドで処理
                this.Dispatcher.Invoke(DispatcherPriority.Normal
                    , new System.Action(
                        () =>
                        {
                            // From another thread the method calls itself through the Dispatcher.
                            // The synchronous Invoke runs the UI-thread branch before returning.
                            this.ChangeRegistryValueOfRewritingLifeTime();
                        }
                        )
                    );
            }
        }

        /// <summary>
        /// HIA0910020:CommonField.datを読み出し、ファイルが存在している場合、読み出した内容をデータグリッドのフリーカラムヘッダにセットする。
        /// </summary>
        private void SetFreeColumnHeader()
        {
            // The header names are read from the object that ReadCommonField assigns through the
            // ref argument.
            CommonField CommonField = null;
            DataManagementLib.ReadCommonField(ref CommonField);

            ColFreeColumn1.Header = CommonField.FreeColumnName0;
            ColFreeColumn2.Header = CommonField.FreeColumnName1;
            ColFreeColumn3.Header = CommonField.FreeColumnName2;
        }

        #endregion

        #region イベント

        /// <summary>
        /// 展開ボタン押下時に呼ばれる。展開時と収納時のグリッドの動作を制御する。（0910実装）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void expandRect_MouseLeftButtonDown(System.Object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //最初の列
            ColumnDefinition ExpandingColumn = ExspanderGrid.ColumnDefinitions[INDEX_EXPAND_COLUMN];
            //3番目の列
            ColumnDefinition ExplanderColum = ExspanderGrid.ColumnDefinitions[INDEX_HIDE_COLUMN];

            //展開していない時は、展開、展開時のボタンを収納、収納時のボタンを展開にする
            if (IsExpanded == false)
            {
                //それぞれの列の幅を保存                
                beforeExpandColumnWidth = ExpandingColumn.ActualWidth;
                // The widths saved before expanding are what the else branch restores.
                // ExspanderGrid_SizeChanged also uses them, and only once beforeExpandColumnWidth
                // is non-zero.
                beforeHideColumnWidth = ExplanderColum.ActualWidth;

                //展開時は下部の情報エリアは0にし、非表示にする。同時に上レは全体に伸ばす
                ExplanderColum.Width = new GridLength(0, GridUnitType.Pixel);

                //展開時は、チャートを非表示にする。
                this.information.Visibility = Visibility.Hidden;

                //グリッドパネルの幅から、上下端のボタン分を引いた幅を指定する
                ExpandingColumn.Width = new GridLength(MainGrid.ActualWidth - EXPAND_MARGIN, GridUnitType.Pixel);

                //収納ボタンを表示し、展開ボタンを非表示にする。
                restoreRectimage.Visibility = Visibility.Visible;
                expandRectimage.Visibility = Visibility.Hidden;
                // IsExpanded selects the branch on the next click and the width formula in
                // ExspanderGrid_SizeChanged.
                this.IsExpanded = true;

                // 展開ボタンの右側の枠線を表示する
                this.ExpandbuttonBorder.BorderThickness = new Thickness(0, 1, 1, 1);
            }
            else
            {
                //列の幅を解除前に戻す
                ExplanderColum.Width = new GridLength(beforeHideColumnWidth, GridUnitType.Pixel);
                // Both columns get fixed pixel widths, even if they had star or auto sizing before
                // the first expand.
                ExpandingColumn.Width = new GridLength(beforeExpandColumnWidth, GridUnitType.Pixel);

                //解除時は、チャートを再表示させる。
                this.information.Visibility = Visibility.Visible;

                //収納ボタンを非表示にし、展開ボタンを表示する。
                restoreRectimage.Visibility = Visibility.Hidden;
                expandRectimage.Visibility = Visibility.Visible;

                this.IsExpanded = false;

                // 展開ボタンの右側の枠線を非表示にする
                this.ExpandbuttonBorder.BorderThickness = new Thickness(0, 1, 0, 1);
            }
        }

        /// <summary>
        /// 登録メディアリストの初期状態セット時に呼ばれる。
        /// 表示/非表示カラム情報をファイルから復帰させる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResistedMediaDataGrid_Loaded(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // The handler detaches itself so that column visibility is loaded from file only once,
            // because WPF can raise Loaded again when the grid re-enters the visual tree.
            ResistedMediaDataGrid.Loaded -= new RoutedEventHandler(ResistedMediaDataGrid_Loaded);

            //非表示状態をファイルからロード
            ResistedMediaDataGrid.LoadColumnVisibleStatus();
        }

        /// <summary>
        /// 閉じる時に呼ばれる。保存されたいない値を保存する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            //カラムの非表示状態を現時点の内容で保存する
            ResistedMediaDataGrid.SaveColumnVisibleStatus();
        }

        /// <summary>
        /// データグリッドの選択行に変更時が発生した場合
        /// UpdateMediaInformationを呼び出し、詳細情報を表示する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResistedMediaDataGrid_SelectionChanged(System.Object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The first added row gives the media name for the panel. If nothing was added, the
            // current selection is used instead, so the panel still shows the selected row.
            if (e.AddedItems.Count != 0)
            {
                //クリックした選択行を取得
                MediaDataRow SelectedRow = (MediaDataRow)e.AddedItems[0];
                //更新
                this.information.Update(SelectedRow.MediaName);
            }
            //HIA090305:フォーカスが当たると、SelectionChangeイベントが発生しない。SelectionされているのにDetailは表示されないという問題を解消(2009/9/8)
            else
            {
                if (this.ResistedMediaDataGrid.SelectedItems.Count != 0)
                {
                    //クリックした選択行を取得
                    MediaDataRow SelectedRow = (MediaDataRow)this.ResistedMediaDataGrid.SelectedItems[0];
                    //更新
                    this.information.Update(SelectedRow.MediaName);
                }
            }
        }

        /// <summary>
        /// 編集内容ボタン押下時の動作
        /// メディア選択時に、メディアが選ばれている時は、
        /// LibraryPropertyのインスタンスを生成して表示させる。
        /// 編集LibraryPropertyのDialogResultを受け、OKだった場合は、リスト行とキャッシュを更新する。
        /// 選ばれていない場合は、何もしない(すでに選ばれているものを再編集させたくないため）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonEdit_Click(object sender, RoutedEventArgs e)
        {
            //メディアが選択されているかチェック
            if (this.ResistedMediaDataGrid.SelectedItems.Count == 0)
            {
                // With no selected row the button does nothing.
                return;
            }

            //選択済み行を保存
            ResistedMediaDataGrid.SaveSelectedRow();

            //メディア情報の編集
            MediaDataRow NewRow = information.buttonEdit_Click();
            
            //更新
            ResistedMediaDataGrid.UpdateMediaDataRow(NewRow);

            //選択済み行を復帰
            ResistedMediaDataGrid.LoadSelectedRow();
        }

        /// <summary>
        /// 削除ボタン押下時の動作
        /// メディアが選択されていたら下記の動作をする。
        /// 選択されていない場合は、何もしない
        /// 
        /// 確認メッセージボックスから「OK」が押された場合
        /// 登録メディア一覧からメディア情報（以下情報とする）を削除し、
        /// 下記処理を行う。「キャンセル」だった場合は、何もしない
        /// 
        /// 情報からシリアル番号を取り出し、対応するファイルをすべて削除する
        /// データグリッドを表示データすると共に、詳細表示のキャッシュを削除する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonDelete_Click(object sender, RoutedEventArgs e)
        {
            //メディアが選択されているかチェック
            if (this.ResistedMediaDataGrid.SelectedItems.Count == 0)
            {
                // With no selected row the button does nothing, and the confirmation below must
                // return true to continue. Cancel or a closed box return null or false.
                return;
            }

            Nullable<bool> Result = SxSMessageBox.Show(BUTTON_REMOVE_CONTENT,
                MSG_CONFIRM_DELETE,
                SxSMessageBox.SxSMessageBoxButton.OKCancel,
                SxSMessageBox.SxSMessageIcon.QUESTION);

            if (Result != true)
            {
                return;
            }

            // The selection is copied into a fixed list first, and each copied row is then deleted
            // by serial number.
            List<MediaDataRow> rows = new List<MediaDataRow>();
            foreach (MediaDataRow row in this.ResistedMediaDataGrid.SelectedItems)
            {
                rows.Add(row);
            }
            foreach (MediaDataRow row in rows)
            {
                //ファイル削除対象のシリアルナンバーを取得
                if (DataManagementLib.DeleteEx(row.SerialNumber) != true)
                {
                    // If any delete fails, an error box is shown and the application is asked to
                    // shut down. Rows already deleted stay deleted and the rest are not attempted.
                    SxSErrorMessageBox.Show(APPLICATION_TITLE, string.Empty, "9999");
                    (Application.Current as App).Shutdown(); //アプリケーション終了要求

                    return;
                }
                //登録解除時に、機能7が使用している情報を削除する
                Main.Main.RaiseDeleteMediaInformation(row.MediaName, row.SerialNumber);
            }

            //登録メディア一覧データグリッドを初期化
            ResistedMediaDataGrid.Reset();
            // After Reset, an empty grid also has its selection cleared, and the information panel
            // is cleared in every case.
            if (0 == ResistedMediaDataGrid.Count)
            {
                this.ResistedMediaDataGrid.SelectedItems.Clear();
            }
            //削除されたので情報表記を消す。
            information.Clear();
        }

        /// <summary>
        /// 画面が表示状態になったとき
        /// 他メディアとの競合を考慮して、データグリッドを最新化する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResistedMediaDataGrid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            //表示状態になったら
            if ((bool)e.NewValue)
            {
                //選択済み行を記録
                ResistedMediaDataGrid.SaveSelectedRow();

                //登録済みメディア一覧更新
                ResistedMediaDataGrid.Update();

                //選択済み行を復帰
                ResistedMediaDataGrid.LoadSelectedRow();
            }
        }

        /// <summary>
        /// このコントロールが読み込まれた時に発生する
        /// サテライトメッセージを読み込み、各コントロールのLabel情報に格納する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The messages must be fetched before SetControlText, which copies the fields this
            // call fills into the controls.
            GetSatteliteMessage();
            SetControlText();
        }


        /// <summary>
        /// 編集内容ボタン押下時に呼ばれる。
        /// カラムの編集ダイアログを開く。（データグリッドのコントロールを引数として渡す）
        /// ダイアログのOKが選ばれた場合は、フリーカラムの更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonCustomize_Click(object sender, RoutedEventArgs e)
        {
            // The dialog receives the grid's live column collection, so column changes made in the
            // dialog act directly on this grid.
            CustomizeDialog ColumnCustomize = new CustomizeDialog(this.ResistedMediaDataGrid.Columns);
            // The free column names go to the PSZ database.
            ColumnCustomize.SaveFreeColumnNames = (name0, name1, name2) => DataManagementLib.WriteCommonField(new CommonField { FreeColumnName0 = name0, FreeColumnName1 = name1, FreeColumnName2 = name2 });
            // Headers are re-read from CommonField only when the dialog returns true. ShowDialog
            // returns a nullable bool and Value reads it directly.
            if (ColumnCustomize.ShowDialog().Value)
            {
                // HIA0910020:フリーカラムの更新時のみCommonField.dat参照
                CommonField CommonField = null;
                DataManagementLib.ReadCommonField(ref CommonField);
                ColFreeColumn1.Header = CommonField.FreeColumnName0; 
                ColFreeColumn2.Header = CommonField.FreeColumnName1;
                ColFreeColumn3.Header = CommonField.FreeColumnName2;
            }
        }

        /// <summary>
        /// サイズ変更時にグリッド比率を調整する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExspanderGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //収納ボタンが押下されるまでは、下部レに対してボタンを１つ足した以上の幅を取っているので、その分をマージンバーを足して最上段の列に割り付ける。
            if (e.WidthChanged && beforeExpandColumnWidth != 0)
            {
                //最初（上半分）の列
                ColumnDefinition ExpandingColumn = ExspanderGrid.ColumnDefinitions[INDEX_EXPAND_COLUMN];

                //展開されているかをチェック
                if (IsExpanded == false)
                {
                    //展開されていない場合
                    //グリッドパネルの幅から、枠線の幅を引いた幅を、また、下部の情報領域分を引いた値を上部グリッドのwidthに割り当てる
                    ExpandingColumn.Width = new GridLength(MainGrid.ActualWidth - EXPAND_MARGIN - beforeHideColumnWidth, GridUnitType.Pixel);
                }
                else
                {
                    //展開されている場合
                    //グリッドパネルの幅から、枠線の幅を引いた幅を割り当てる
                    ExpandingColumn.Width = new GridLength(MainGrid.ActualWidth - EXPAND_MARGIN, GridUnitType.Pixel);
                }

                //更新
                beforeExpandColumnWidth = MainGrid.ActualWidth - EXPAND_MARGIN - beforeHideColumnWidth;
            }
        }

        #endregion
    }
}
