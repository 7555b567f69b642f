/*
 * Shows a properties dialog for one DriveListItem, with a capacity bar built from the drive's free
 * and total size and an editable volume label. The constructor binds the item, keeps the DriveList
 * used for renaming, sets the owner on the main window's thread and fills the label box.
 * Window_Loaded then draws the graph and records the label as loaded into CurrentVolumeLabel. OK
 * compares the box against that recorded value and, only for a changed label that passes
 * CheckText, writes it to the drive and to the DriveList before closing with true.
 */
namespace Sony.MemoryCardManagementUtility.MSZ.Main.Dialog
{
    using System;
    using System.Windows;
    using Sony.MemoryCardManagementUtility.Lib;
    using Sony.MemoryCardManagementUtility.MSZ.MSZAccess;
    using static Sony.MemoryCardManagementUtility.MSZ.Main.Main;

    /// <summary>
    /// PropertyDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class PropertyDialog : Window
    {
        /// <summary>
        /// DriveList
        /// </summary>
        private DriveList driveListInstance;

        /// <summary>
        /// ボリュームラベル
        /// </summary>
        private string CurrentVolumeLabel { get; set; }

        /// <summary>
        /// PropertyDialogコンストラクタ
        /// </summary>
        /// <param name="CurrentListItem">DriveListItem</param>
        /// <param name="DriveList">DriveList</param>
        public PropertyDialog(DriveListItem CurrentListItem, DriveList DriveList)
        {
            this.InitializeComponent();
            this.DataContext = CurrentListItem;
            // Used only by the OK handler, which tells the list about a renamed drive.
            this.driveListInstance = DriveList;

            if (System.Windows.Application.Current.MainWindow.Dispatcher.CheckAccess())
            {
                this.Owner = System.Windows.Application.Current.MainWindow;
            }
            else
            {
                System.Windows.Application.Current.MainWindow.Dispatcher.Invoke(new Action(() =>
                {
                    this.Owner = System.Windows.Application.Current.MainWindow;
                }));
            }

            this.Title = SatelliteMessage.GetMessage("NormalMsg_02_0000_000B");

            // The box is filled here, but CurrentVolumeLabel is only captured in Window_Loaded.
            // Before the window loads, the two can differ.
            this.textBoxVolumeLabel.Text = CurrentListItem.VolumeLabel;
        }

        #region プライベートメソッド

        /// <summary>
        /// Memoryのキャパシティのグラフを作る
        /// </summary>
        private void WriteCapacityGraph()
        {
            // No bound item means no capacity data, so the bar is hidden rather than drawn with
            // zero widths.
            if (this.DataContext == null)
            {
                this.GraphGrid.Visibility = Visibility.Hidden;
                return;
            }

            DriveListItem dli = this.DataContext as DriveListItem;
            if (dli == null)
            {
                this.GraphGrid.Visibility = Visibility.Hidden;
                return;
            }
            else
            {
                double systemSpace = 0.000;
                try
                {
                    // Free space as a fraction of the total. For example, 8 GB free of 32 GB gives
                    // 0.25.
                    double freeSpace = ((double)dli.DriveInfoInstance.TotalFreeSpace) / ((double)dli.DriveInfoInstance.TotalSize);
                    double usedSpace;

                    // Reliabilityモードが Off 以外の場合は半分をシステム領域として表示する
                    if (dli.ReliabilityMode != ReliabilityMode.Off)
                    {
                        // Any mode other than Off reserves half the bar for system space, and free
                        // and used share the other half. With 0.25 free this gives free 0.125,
                        // used 0.375 and system 0.5, which sum to 1.
                        systemSpace = (double)0.5;

                        // 空き容量と使用量を残り半分に収める
                        freeSpace = freeSpace / 2;
                        usedSpace = (double)0.5 - freeSpace;

                        //「ファイルシステム領域」文字を表示する。
                        this.labelFileSystemOnSystemSpace.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // With ReliabilityMode Off, system space stays 0 and 0.25 free gives 0.75
                        // used.
                        usedSpace = (double)1.0 - freeSpace;
                    }

                    // カラムの大きさを動的に決める感じです。
                    this.FreeSpaceColumn.Width = new GridLength(freeSpace, GridUnitType.Star);
                    this.UsedSpaceColumn.Width = new GridLength(usedSpace, GridUnitType.Star);
                    this.SystemSpaceColumn.Width = new GridLength(systemSpace, GridUnitType.Star);

                    this.GraphGrid.Visibility = Visibility.Visible;
                }
                catch (Exception)
                {
                    // Any failure, for example reading the DriveInfo sizes, hides the whole bar
                    // instead of showing partial columns.
                    this.GraphGrid.Visibility = Visibility.Hidden;
                }
            }
        }
        #endregion

        #region コントロールイベント
        
        /// <summary>
        /// OKボタンのClickイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // The comparison is against the label recorded at load, so reverting an edit also
            // counts as unchanged and closes with false.
            if(this.CurrentVolumeLabel != this.textBoxVolumeLabel.Text)
            {
                // If CheckText rejects the text, no result is set and the dialog stays open for
                // correction.
                if (textBoxVolumeLabel.CheckText(this.Title))
                {
                    DriveListItem diCurrentListItem = this.DataContext as DriveListItem;
                    if (diCurrentListItem != null)
                    {
                        try
                        {
                            // 文字入れ
                            diCurrentListItem.DriveInfoInstance.VolumeLabel = this.textBoxVolumeLabel.Text;
                            // The drive's label is written first. If this DriveList update then
                            // throws, the drive already carries the new label while the dialog
                            // reports false.
                            this.driveListInstance.ChangeVolumeLabel(diCurrentListItem.Drive, this.textBoxVolumeLabel.Text);
                            this.DialogResult = true;
                        }
                        catch (Exception ex)
                        {
                            // A rename failure shows code 0100 before the dialog closes with
                            // false.
                            SxSErrorMessageBox.Show(this.Title, SatelliteMessage.GetMessage("ErrorMsg_02_0000_0006"), "0100");
                            SxSDebugLog.WriteLine(ex.ToString(), ex.GetType().ToString());
                            this.DialogResult = false;
                        }
                    }
                }
            }
            else 
            {
                // 変更されていないとき
                this.DialogResult = false;
            }
        }

        /// <summary>
        /// Cancelボタンのclickイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel closes with false even if the label box was edited; the drive's label is left
            // as it was.
            this.DialogResult = false;
        }

        /// <summary>
        /// ダイアログが生成されたときのイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ControlContentHelper.Set(this.MediaInformationGrid.Children);
            ControlContentHelper.Set(this.MediaCapacityGrid.Children);
            ControlContentHelper.Set(this.DriveLetterGird.Children);
            ControlContentHelper.Set(this.ButtonGrid.Children);

            // The graph is drawn after the helper has processed the grids. The label is recorded
            // next, so OK compares against what the box held once the window finished loading.
            this.WriteCapacityGraph();

            // ボリュームラベルの初期値をメンバ変数に保存しておく。
            this.CurrentVolumeLabel = this.textBoxVolumeLabel.Text;
        }
        #endregion
    }
}
