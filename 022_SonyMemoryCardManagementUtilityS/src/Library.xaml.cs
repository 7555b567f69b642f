/*
 * A user control that lists registered media in a data grid, with an information panel for the
 * selected row and buttons to customize columns, edit and delete. The constructor connects the
 * grid to the application-wide registry and data-source events and saves column visibility when
 * the main window closes. The Loaded handler then fetches localized strings and applies them to
 * the buttons and column headers, and the free-column headers are read from the stored common
 * fields. Grid refreshes save the selection, update, and then restore the selection, so the
 * selected row survives reloads. Clicking the expander rectangle collapses the information column
 * and widens the grid column; the widths are remembered for the restore and recomputed on resize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Sony.MemoryCardManagementUtility.SxS.Main;
using Sony.MemoryCardManagementUtility.SxS.DataManagement;

namespace Sony.MemoryCardManagementUtility.SxS.Library
{
    /// <summary>
    /// ライブラリインスタンス
    /// </summary>
    public partial class Library : UserControl, IFunctions
    {
        // 何番目の Column か
        private const int INDEX_HIDE_COLUMN = 2;
        /// <summary>
        /// Column 0 of ExspanderGrid holds the media grid and is widened; column 2 holds the
        /// information panel and is set to zero width while expanded.
        /// </summary>
        private const int INDEX_EXPAND_COLUMN = 0;

        // MainGrid の Margin
        private const double EXPAND_MARGIN = 28;

        #region 滑席より取得したメッセージ関連変数

        /// <summary>
        /// Widths are captured just before expanding and used to restore the layout.
        /// ExspanderGrid_SizeChanged reads a zero beforeExpandColumnWidth as never expanded and
        /// ignores resizes until the first expand.
        /// </summary>
        double beforeHideColumnWidth;
        double beforeExpandColumnWidth;
        /// <summary>
        /// True while the information column is hidden; only expandRect_MouseLeftButtonDown toggles
        /// it.
        /// </summary>
        bool IsExpanded = false;

        /// <summary>
        /// Localized strings that GetSatteliteMessage fills when the control loads; they stay null
        /// until then.
        /// </summary>
        String DATAGRID_TITLE;
        String BUTTON_CUSTOMIZE_CONTENT;
        String BUTTON_PROPERTY_CONTENT;
        String BUTTON_REMOVE_CONTENT;
        String MSG_CONFIRM_DELETE;
        String APPLICATION_TITLE;

        String COLUMN_HEADER_MEDIANAME;
        String COLUMN_HEADER_MODELNAME;
        String COLUMN_HEADER_SERIES;
        String COLUMN_HEADER_CAPACITY;
        String COLUMN_HEADER_REWRITING_LIFE;
        String COLUMN_HEADER_LASTUPDATE;
        String COLUMN_HEADER_LAST_BACKUP_DATE;
        String COLUMN_HEADER_COMMENT;
        String COLUMN_HEADER_BACKUPLOCATION1;
        String COLUMN_HEADER_BACKUPLOCATION2;
        String COLUMN_HEADER_BACKUPLOCATION3;
        String COLUMN_HEADER_FREECOLUMN1;
        String COLUMN_HEADER_FREECOLUMN2;
        String COLUMN_HEADER_FREECOLUMN3;

        #endregion

        /// <summary>
        /// ファンクション情報を取得もしくは設定します。
        /// </summary>
        public FunctionData functionData { get; set; }

        /// <summary>
        /// ドライブ情報を取得もしくは設定します。
        /// </summary>
        public DriveList driveList { get; set; }

        /// <summary>
        /// サテライトメッセージを取得します。
        /// </summary>
        void GetSatteliteMessage()
        {            
            // Each field is looked up by key from Main.Main.SatelliteMessage. The FREECOLUMN
            // strings are used only as hidden header text, because the visible free-column headers
            // come from the common field store.
            DATAGRID_TITLE = Main.Main.SatelliteMessage.GetMessage( "NormalMsg_01_0100_0001" );
            BUTTON_CUSTOMIZE_CONTENT = Main.Main.SatelliteMessage.GetMessage( "NormalMsg_01_0100_0004" );
            BUTTON_PROPERTY_CONTENT = Main.Main.SatelliteMessage.GetMessage( "NormalMsg_01_0100_0002" );
            BUTTON_REMOVE_CONTENT = Main.Main.SatelliteMessage.GetMessage( "NormalMsg_01_0100_0003" );
            MSG_CONFIRM_DELETE = Main.Main.SatelliteMessage.GetMessage( "NormalMsg_01_0100_0008" );

            APPLICATION_TITLE = Main.Main.SatelliteMessage.GetMessage( "NormalMsg_00_0000_0000" );

            COLUMN_HEADER_MEDIANAME = Main.Main.SatelliteMessage.GetMessage( "NormalMsg_01_FFFF_0001" );
            COLUMN_HEADER_MODELNAME = Main.Main.SatelliteMessage.GetMessage( "NormalMsg_01_FFFF_0003" );
            COLUMN_HEADER_SERIES = Main.Main.SatelliteMessage.GetMessage( "NormalMsg_01_FFFF_0002" );
            COLUMN_HEADER_CAPACITY = Main.Main.SatelliteMessage.GetMessage( "NormalMsg_01_FFFF_0004" );
            COLUMN_HEADER_REWRITING_LIFE = Main.Main.SatelliteMessage.GetMessage( "NormalMsg_01_FFFF_0008" );
            COLUMN_HEADER_LASTUPDATE = Main.Main.SatelliteMessage.GetMessage( "NormalMsg_01_FFFF_0006" );
            COLUMN_HEADER_LAST_BACKUP_DATE = Main.Main.SatelliteMessage.GetMessage( "NormalMsg_01_FFFF_000A" );
            COLUMN_HEADER_COMMENT = Main.Main.SatelliteMessage.GetMessage( "NormalMsg_01_FFFF_0009" );
            COLUMN_HEADER_BACKUPLOCATION1 = Main.Main.SatelliteMessage.GetMessage( "NormalMsg_01_FFFF_000B" );
            COLUMN_HEADER_BACKUPLOCATION2 = Main.Main.SatelliteMessage.GetMessage( "NormalMsg_01_FFFF_000C" );
            COLUMN_HEADER_BACKUPLOCATION3 = Main.Main.SatelliteMessage.GetMessage( "NormalMsg_01_FFFF_000D" );
            COLUMN_HEADER_FREECOLUMN1 = Main.Main.SatelliteMessage.GetMessage( "NormalMsg_01_FFFF_000E" );
            COLUMN_HEADER_FREECOLUMN2 = Main.Main.SatelliteMessage.GetMessage( "NormalMsg_01_FFFF_000F" );
            COLUMN_HEADER_FREECOLUMN3 = Main.Main.SatelliteMessage.GetMessage( "NormalMsg_01_FFFF_0010" );          
        }

        /// <summary>
        /// コントロールに表示文言を設定します。
        /// </summary>
        void SetControlText()
        {
            // This must run after GetSatteliteMessage; otherwise every label and header would be
            // set to null.
            this.LabelTitle.Content = DATAGRID_TITLE;
            this.buttonCustomize.Content = BUTTON_CUSTOMIZE_CONTENT;
            this.buttonDelete.Content = BUTTON_REMOVE_CONTENT;
            this.buttonEdit.Content = BUTTON_PROPERTY_CONTENT;

            this.ColMediaName.Header = COLUMN_HEADER_MEDIANAME;
            this.ColModelName.Header = COLUMN_HEADER_MODELNAME;
            this.ColSeries.Header = COLUMN_HEADER_SERIES;

            this.ColRewritingLife.Header = COLUMN_HEADER_REWRITING_LIFE;
            this.ColLastUpdate.Header = COLUMN_HEADER_LASTUPDATE;
            this.ColLastBackUp.Header = COLUMN_HEADER_LAST_BACKUP_DATE;
            this.ColComment.Header = COLUMN_HEADER_COMMENT;
            this.ColBackUpLocation1.Header = COLUMN_HEADER_BACKUPLOCATION1;
            this.ColBackUpLocation2.Header = COLUMN_HEADER_BACKUPLOCATION2;
            this.ColBackUpLocation3.Header = COLUMN_HEADER_BACKUPLOCATION3;            

            // Free-column headers are user-defined names, so they come from the stored common
            // fields and not from the message table.
            SetFreeColumnHeader();            

            // HiddenHeaderText always gets the localized name, including for the free columns,
            // whose visible header is user-defined.
            this.ColMediaName.HiddenHeaderText = COLUMN_HEADER_MEDIANAME;
            this.ColModelName.HiddenHeaderText = COLUMN_HEADER_MODELNAME;
            this.ColSeries.HiddenHeaderText = COLUMN_HEADER_SERIES;

            this.ColRewritingLife.HiddenHeaderText = COLUMN_HEADER_REWRITING_LIFE;
            this.ColLastUpdate.HiddenHeaderText = COLUMN_HEADER_LASTUPDATE;
            this.ColLastBackUp.HiddenHeaderText = COLUMN_HEADER_LAST_BACKUP_DATE;
            this.ColComment.HiddenHeaderText = COLUMN_HEADER_COMMENT;
            this.ColFreeColumn1.HiddenHeaderText = COLUMN_HEADER_FREECOLUMN1;
            this.ColFreeColumn2.HiddenHeaderText = COLUMN_HEADER_FREECOLUMN2;
            this.ColFreeColumn3.HiddenHeaderText = COLUMN_HEADER_FREECOLUMN3;
            this.ColBackUpLocation1.HiddenHeaderText = COLUMN_HEADER_BACKUPLOCATION1;
            this.ColBackUpLocation2.HiddenHeaderText = COLUMN_HEADER_BACKUPLOCATION2;
            this.ColBackUpLocation3.HiddenHeaderText = COLUMN_HEADER_BACKUPLOCATION3;            
        }

        public Library()
        {
            InitializeComponent();

            this.SetFunctionData();

            this.ResistedMediaDataGrid.Reset();

            // A registry change refreshes the grid and the chart; data-source updates go straight
            // to the grid's own handler.
            Main.Main.ChangeRegistryValueEvent += new ChangeRegistryValueEventHandler( ChangeRegistryValueOfRewritingLifeTime );
            Main.Main.UpdateDataSourceEvent += new UpdateDataSourceEventHandler( this.ResistedMediaDataGrid.UpdateDataSourceEventMethod );

            // Application.Current.MainWindow must already exist when this control is constructed.
            // Column visibility saved on close is loaded again in ResistedMediaDataGrid_Loaded.
            Application.Current.MainWindow.Closed += new EventHandler( this.MainWindow_Closed );
        }

        /// <summary>
        /// 現在接続中のメディアをハイライト表示します。
        /// </summary>
        /// <param name="drive">ドライブ名</param>
        /// <returns>成功か</returns>
        public Boolean UpdateControl( String drive )
        {
            // An empty drive name leaves the grid untouched but still reports success; the method
            // returns true on every path.
            if( string.IsNullOrEmpty( drive ) )
            {
                return true;
            }

            // The grid is refreshed before the serial-number lookup, so the selection applies to
            // the reloaded rows. driveList must be set before the method is called with a
            // non-empty drive.
            ResistedMediaDataGrid.Update();

            String serialNumber = this.driveList.GetSerialNumber( drive );
            // A drive with no known serial number keeps whatever row was already selected.
            if( serialNumber != null )
            {
                this.ResistedMediaDataGrid.MakeCurrentMediaRowSelected( serialNumber );
            }

            return true;
        }

        /// <summary>
        /// Function Dataを作成
        /// </summary>
        private void SetFunctionData()
        {
            this.functionData = new FunctionData();
            this.functionData.title = "LIBRARY";
            this.functionData.description = "LIBRARY";
        }

        /// <summary>
        /// 保証期間の設定値が変更されたときに伴い、要求値量と、静的情報コントロールを更新します。
        /// </summary>
        public void ChangeRegistryValueOfRewritingLifeTime()
        {
            // レジストリの値はデータマネジメントライブラリで取得します
            if( this.Dispatcher.CheckAccess() )
            {
                // The selection is saved before Update and restored after it so the reload keeps
                // the user's row; the information chart is then redrawn for the changed setting.
                this.ResistedMediaDataGrid.SaveSelectedRow();
                this.ResistedMediaDataGrid.Update();
                this.ResistedMediaDataGrid.LoadSelectedRow();
                this.information.UpdateChart();
            }
            else
            {
                // Off the UI thread, the method calls itself again synchronously through the
                // dispatcher, so the refresh above always runs on the UI thread before the caller
                // continues.
                this.Dispatcher.Invoke( System.Windows.Threading.DispatcherPriority.Normal,
                                        new Action( delegate()
                                        {
                                            this.ChangeRegistryValueOfRewritingLifeTime();
                                        } ) );
            }
        }

        private void SetFreeColumnHeader()
        {
            CommonField commonFieldValue = null;
            // ReadCommonField fills the reference; if it stayed null, the next line would throw.
            // FreeColumnName0 to FreeColumnName2 map to the three free columns.
            DataManagementLib.ReadCommonField( ref commonFieldValue );

            this.ColFreeColumn1.Header = commonFieldValue.FreeColumnName0;
            this.ColFreeColumn2.Header = commonFieldValue.FreeColumnName1;
            this.ColFreeColumn3.Header = commonFieldValue.FreeColumnName2;
        }

        private void expandRect_MouseLeftButtonDown( object sender, MouseButtonEventArgs e )
        {
            // ダブルクリックイベントではないので、毎回行う必要有り
            ColumnDefinition ColumnDefinitionExpand = this.ExspanderGrid.ColumnDefinitions[ INDEX_EXPAND_COLUMN ];
            ColumnDefinition ColumnDefinitionHide = this.ExspanderGrid.ColumnDefinitions[ INDEX_HIDE_COLUMN ];

            if( !this.IsExpanded )
            {
                // The actual widths are taken on every expand, so the restore brings back the
                // sizes the columns had just before, including any resize since the last toggle.
                this.beforeExpandColumnWidth = ColumnDefinitionExpand.ActualWidth;
                this.beforeHideColumnWidth = ColumnDefinitionHide.ActualWidth;

                ColumnDefinitionHide.Width = new GridLength( 0, GridUnitType.Pixel );

                this.information.Visibility = Visibility.Collapsed;

                // 情報系コントロールを非表示にします。
                this.information.IsChartVisible = false;
                this.information.IsSginalVisible = false;


                // The grid column takes the whole main grid less the margin; for example, a 1000
                // px MainGrid gives 972 px.
                ColumnDefinitionExpand.Width = new GridLength( this.MainGrid.ActualWidth - EXPAND_MARGIN, GridUnitType.Pixel );

                this.restoreRectimage.Visibility = Visibility.Visible;
                this.expandRectimage.Visibility = Visibility.Collapsed;

                this.IsExpanded = true;

                // A right border is drawn only while expanded and removed again on restore.
                this.ExpandbuttonBorder.BorderThickness = new Thickness( 0, 1, 1, 1 );
            }
            else
            {
                // Both columns get back their widths from before the expand;
                // ExspanderGrid_SizeChanged may have updated the expand width since then.
                ColumnDefinitionHide.Width = new GridLength( this.beforeHideColumnWidth, GridUnitType.Pixel );
                ColumnDefinitionExpand.Width = new GridLength( this.beforeExpandColumnWidth, GridUnitType.Pixel );

                this.information.Visibility = Visibility.Visible;

                // 情報系コントロールを表示にします。
                this.information.IsChartVisible = true;
                this.information.IsSginalVisible = true;

                this.restoreRectimage.Visibility = Visibility.Collapsed;
                this.expandRectimage.Visibility = Visibility.Visible;

                this.IsExpanded = false;

                this.ExpandbuttonBorder.BorderThickness = new Thickness( 0, 1, 0, 1 );
            }
        }

        #region EventListener

        private void ResistedMediaDataGrid_Loaded( object sender, RoutedEventArgs e )
        {
            // The handler detaches itself because Loaded can fire again when the grid re-enters
            // the visual tree; column visibility is loaded only the first time.
            this.ResistedMediaDataGrid.Loaded -= new RoutedEventHandler( ResistedMediaDataGrid_Loaded );
            this.ResistedMediaDataGrid.LoadColumnVisibleStatus();
        }

        /// <summary>
        /// メインウィンドウが閉じられる際に処理を行います。
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">イベント データ</param>
        private void MainWindow_Closed( object sender, EventArgs e )
        {
            this.ResistedMediaDataGrid.SaveColumnVisibleStatus();
        }

        private void ResistedMediaDataGrid_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            // When rows were added to the selection, the first added row drives the panel. When
            // rows were only removed, the first row still selected is shown, and with nothing
            // selected the panel is left for buttonDelete_Click to clear.
            if( 0 < e.AddedItems.Count )
            {
                // The cast requires every grid item to be a MediaDataRow.
                MediaDataRow mediaData = ( MediaDataRow )e.AddedItems[ 0 ];
                this.information.Update( mediaData.MediaName );
            }
            // 選択中のオブジェクトが存在しなくなるのは Delete 時のみ
            else if( 0 < ResistedMediaDataGrid.SelectedItems.Count )
            {
                MediaDataRow mediaData = ( MediaDataRow )ResistedMediaDataGrid.SelectedItems[ 0 ];
                this.information.Update( mediaData.MediaName );
            }
        }

        private void buttonEdit_Click( object sender, RoutedEventArgs e )
        {
            // Editing goes through the information panel's own edit handler, with the selected row
            // saved before it and restored after it.
            if( this.ResistedMediaDataGrid.SelectedItems.Count == 0 )
            {
                return;
            }

            this.ResistedMediaDataGrid.SaveSelectedRow();
            this.information.buttonEdit_Click();
            this.ResistedMediaDataGrid.LoadSelectedRow();
        }

        private void buttonDelete_Click( object sender, RoutedEventArgs e )
        {
            if( this.ResistedMediaDataGrid.SelectedItems.Count == 0 )
            {
                return;
            }

            // Only an explicit Yes (true) goes on; No or a dismissed box (false or null) cancels
            // the deletion.
            bool? result = SxSMessageBox.Show( BUTTON_REMOVE_CONTENT,
                                               MSG_CONFIRM_DELETE,
                                               SxSMessageBox.SxSMessageBoxButton.YesNo,
                                               SxSMessageBox.SxSMessageIcon.Information );
            if( result != true )
            {
                return;
            }

            // 一時的に DataGrid.SelectedItems を保存します。
            List<MediaDataRow> selectedItems = new List<MediaDataRow>();
            // The loop works on a copy so it does not depend on changes to SelectedItems that the
            // deletions or the raised events may cause.
            foreach( MediaDataRow item in this.ResistedMediaDataGrid.SelectedItems )
            {
                selectedItems.Add( item );
            }

            foreach( MediaDataRow item in selectedItems )
            {
                // A failed delete shows error 9999 and shuts the application down; rows deleted
                // earlier in the loop stay deleted.
                if( DataManagementLib.DeleteEx( item.SerialNumber ) == false )
                {
                    SxSErrorMessageBox.Show( APPLICATION_TITLE, string.Empty, "9999" );
                    ( ( App )System.Windows.Application.Current ).Shutdown();
                    return;
                }

                // Each successful delete is announced through Main.Main with the media name and
                // serial number.
                Main.Main.RaiseDeleteMediaInformation( item.MediaName, item.SerialNumber );
            }

            // The selection and the panel are cleared only after every selected row was deleted.
            this.ResistedMediaDataGrid.SelectedItems.Clear();
            this.information.Clear();

            try
            {
                // A DataTrance failure is only logged; the deletions above stay in place.
                DataManagementLib.service.DataTrance();
            }
            catch( Exception )
            {
                SxSDebugLog.WriteLine( "[RegisterMediaDialog:buttonOK_Click] Fail to DataTrance" );
            }
        }

        private void ResistedMediaDataGrid_IsVisibleChanged( object sender, DependencyPropertyChangedEventArgs e )
        {
            // The grid is refreshed each time it becomes visible, keeping the selected row; hiding
            // it does nothing.
            if( ( bool )e.NewValue )
            {
                this.ResistedMediaDataGrid.SaveSelectedRow();
                this.ResistedMediaDataGrid.Update();
                this.ResistedMediaDataGrid.LoadSelectedRow();
            }
        }

        private void UserControl_Loaded( object sender, RoutedEventArgs e )
        {
            // Strings are fetched here, so labels and headers are empty until the control first
            // loads. Each later Loaded repeats both calls.
            this.GetSatteliteMessage();
            this.SetControlText();
        }

        private void buttonCustomize_Click( object sender, RoutedEventArgs e )
        {
            // After OK, only the free-column headers are read again, from the stored common
            // fields, and the dialog receives the grid's column collection.
            CustomizeDialog dialog = new CustomizeDialog( this.ResistedMediaDataGrid.Columns );
            if( dialog.ShowDialog() == true )
            {
                // 各項目名を変更しているので
                CommonField commonFieldValue = null;
                DataManagementLib.ReadCommonField( ref commonFieldValue );

                ColFreeColumn1.Header = commonFieldValue.FreeColumnName0;
                ColFreeColumn2.Header = commonFieldValue.FreeColumnName1;
                ColFreeColumn3.Header = commonFieldValue.FreeColumnName2;
            }
        }

        private void ExspanderGrid_SizeChanged( object sender, SizeChangedEventArgs e )
        {
            // Only width changes matter, and only once the first expand has recorded widths.
            if( e.WidthChanged )
            {
                if( this.beforeExpandColumnWidth != 0 ) // 初期化時のイベント引数は反映しない
                {
                    ColumnDefinition ColumnDefinitionExpand = this.ExspanderGrid.ColumnDefinitions[ INDEX_EXPAND_COLUMN ];

                    if( this.IsExpanded )
                    {
                        // For example, with a 1000 px MainGrid and the 28 px margin, the expanded
                        // column is 972 px; collapsed with a saved 300 px info column, it is 672
                        // px.
                        ColumnDefinitionExpand.Width = new GridLength( this.MainGrid.ActualWidth - EXPAND_MARGIN, GridUnitType.Pixel );
                    }
                    else
                    {
                        ColumnDefinitionExpand.Width = new GridLength( this.MainGrid.ActualWidth - EXPAND_MARGIN - this.beforeHideColumnWidth, GridUnitType.Pixel );
                    }

                    // The stored width is recomputed in both states, so a restore after resizing
                    // fits the new window size.
                    this.beforeExpandColumnWidth = this.MainGrid.ActualWidth - EXPAND_MARGIN - this.beforeHideColumnWidth;// 開いている時に広げられる Column 幅を更新します。
                }
            }
        }

        #endregion
    }
}
