/*
 * Shows the media records returned by Read as MediaDataRow items in a WPF DataGrid, and keeps the
 * selection and column visibility across refreshes. GetDataGridSource is the only loader. While
 * DataContext is null it appends every record; otherwise it merges each record into the existing
 * rows by serial number. That is why Reset unbinds, clears, loads and then rebinds. The selection
 * survives reloads through a static list of serial numbers that SaveSelectedRow fills and
 * LoadSelectedRow drains, both taking the same two locks in the same order. Column visibility
 * round-trips through PSZSettingManager as Visibility name strings.
 */
using Microsoft.Win32;
using Sony.MemoryCardManagementUtility.PSZ.DataManagement;
using Sony.MemoryCardManagementUtility.PSZ.Main;
using Sony.MemoryCardManagementUtility.SxS.Library;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using static Sony.MemoryCardManagementUtility.PSZ.DataManagement.DataManagementLib;
using static Sony.MemoryCardManagementUtility.PSZ.Main.PSZMediaStatusLib;

namespace Sony.MemoryCardManagementUtility.PSZ.Library
{
    /// <summary>
    /// ライブラリの一覧
    /// </summary>
    public class LibraryDataGrid : DataGrid
    {
        #region Shared Variable
        /// <summary>
        /// 更新をロックするためのオブジェクト
        /// </summary>
        private object syncLock = new object();

        /// <summary>
        /// 現在表示している行を保持するリスト
        /// </summary>
        private ObservableCollection<MediaDataRow> DataGridSource = new ObservableCollection<MediaDataRow>();

        /// <summary>
        /// 選択中行を保持するリスト
        /// </summary>
        private static List<string> selectedSerialNumList = new List<string>();
        #endregion

        #region Property

        /// <summary>
        /// 表示件数
        /// </summary>
        public int Count
        {
            get
            {
                // A null source counts as an empty grid.
                if (DataGridSource == null)
                {
                    return 0;
                }

                return DataGridSource.Count;
            }

            private set { }
        }

        #endregion

        #region Public Method

        /// <summary>
        /// リストの中身を初期化
        /// 再度アイテムを取得
        /// </summary>
        public void Reset()
        {
            //現在選択中のアイテムを記録
            SaveSelectedRow();

            // Unbinding first sends GetDataGridSource down its append path, and the grid is
            // rebound only after the list has been fully rebuilt.
            this.DataContext = null;
            DataGridSource.Clear();

            GetDataGridSource();
            this.DataContext = DataGridSource;

            //記録しておいた選択中のアイテムを選択
            LoadSelectedRow();
        }

        /// <summary>
        /// リストの中身に影響を与えずアイテム情報の更新を行う
        /// メディア情報有無は変化しないため、追加の処理は行わない
        /// </summary>
        public void Update()
        {
            // When DataContext is already set this takes the merge path, replacing rows in place
            // by serial number; selection is not saved or restored here.
            GetDataGridSource();
        }
        #endregion

        #region Internal Method

        /// <summary>
        /// 引き渡されたメディア情報からライブラリへの登録状態の確認
        /// 未登録の場合は追加
        /// 登録済みの場合は情報を更新
        /// 
        /// DataManagerでの更新処理から呼ばれることを想定
        /// （ボリュームマウント発生に対して何か必要になった場合）
        /// </summary>
        internal void UpdateDataSourceEventMethod()
        {
            // CheckAccess is true only on the grid's dispatcher thread. Other threads re-enter
            // this method through a synchronous Dispatcher.Invoke, so the collection and selection
            // are touched only on the UI thread.
            if (CheckAccess())
            {
                SaveSelectedRow();

                GetDataGridSource();

                LoadSelectedRow();
            }
            else
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    UpdateDataSourceEventMethod();
                }));
            }
        }

        /// <summary>
        /// 書込コントローラの使用状況が変更されたときに呼ばれる処理
        /// 対象のアイテムのメディア情報のみを更新
        /// </summary>
        /// <param name="info">使用状況が変更された書込コントローラとメディアの情報</param>
        internal void UpdateMediaDataRow(DiskInformation info)
        {
            if(info == null)
            {
                return;
            }

            // A row whose SerialNumber equals the record's SerialNumberEx_1 is replaced; otherwise
            // the record is appended. Only the first matching row is replaced.
            bool isNewItem = true;

            for(int i = 0; i < DataGridSource.Count; i++)
            {
                //シリアル番号で照合
                if(DataGridSource[i].SerialNumber == info.Info.SerialNumberEx_1)
                {
                    // The row is swapped for a new MediaDataRow object rather than edited. A
                    // previously selected row object is then no longer in the list, which is why
                    // callers save and restore the selection by serial number.
                    DataGridSource[i] = null;

                    DataGridSource[i] = new MediaDataRow(info);

                    isNewItem = false;

                    break;
                }
            }

            if(isNewItem)
            {
                DataGridSource.Add(new MediaDataRow(info));
            }
        }

        /// <summary>
        /// 他クラスから明示的に更新要求があったときに呼ばれる処理
        /// 対象のアイテムのメディア情報のみでなく全情報を更新する
        /// </summary>
        /// <param name="row">更新対象のMediaDataRowインスタンス</param>
        internal void UpdateMediaDataRow(MediaDataRow row)
        {
            // Rows are located by the name they had before the edit, so BeforeMediaName must be
            // set; only the first row with that name is updated.
            if(row == null || row.BeforeMediaName == null)
            {
                return;
            }

            BeginInit();

            foreach (MediaDataRow data in DataGridSource)
            {
                if(data.MediaName == row.BeforeMediaName)
                {
                    // Only the editable fields are copied; serial number and media details of the
                    // existing row stay as they were.
                    data.MediaName = row.MediaName;
                    data.Comment = row.Comment;
                    data.FreeColumn1 = row.FreeColumn1;
                    data.FreeColumn2 = row.FreeColumn2;
                    data.FreeColumn3 = row.FreeColumn3;

                    break;
                }
            }

            // The values changed on existing objects, so the view is refreshed to show them.
            Items.Refresh();

            EndInit();
        }

        /// <summary>
        /// 現在選択されている行を取得し選択状態を保持する
        /// </summary>
        internal void SaveSelectedRow()
        {
            // Locks are always taken list first, then SyncRoot, the same order LoadSelectedRow
            // uses.
            lock (selectedSerialNumList)
            {
                lock (SelectedItems.SyncRoot)
                {
                    //選択がクリアされても対応できるように毎回リセット
                    selectedSerialNumList.Clear();

                    foreach (MediaDataRow row in SelectedItems)
                    {
                        selectedSerialNumList.Add(row.SerialNumber);
                    }
                }
            }
        }

        /// <summary>
        /// 保持しておいた選択行を復帰
        /// </summary>
        internal void LoadSelectedRow()
        {
            lock (selectedSerialNumList)
            {
                // With nothing saved, the current selection is left untouched rather than cleared.
                if(selectedSerialNumList.Count > 0)
                {
                    lock (SelectedItems.SyncRoot)
                    {

                        //選択行全クリア
                        SelectedItems.Clear();

                        // Each found serial is removed from the saved list, and the loop stops
                        // once the list is empty. Example: with saved A and B and rows A, C, B,
                        // the loop selects A, skips C, selects B and stops. Serials with no
                        // matching row stay in the list.
                        foreach (MediaDataRow dataRow in DataGridSource)
                        {
                            if (selectedSerialNumList.Count == 0)
                            {
                                break;
                            }

                            foreach (string serialNum in selectedSerialNumList)
                            {
                                //選択状態になっていた行の情報と一致するかをチェック
                                if(serialNum == dataRow.SerialNumber)
                                {
                                    SelectedItems.Add(dataRow);

                                    // Removing inside the foreach is followed directly by break,
                                    // so the enumeration is never continued after the change.
                                    selectedSerialNumList.Remove(serialNum);

                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 割り当たっているメディアアイテムを選択するようにする
        /// </summary>
        /// <param name="SerialNumber">割り当たっているメディアのシリアル番号</param>
        internal void MakeCurrentMediaRowSelected(string SerialNumber)
        {
            // With no rows there is nothing to select, and the saved list is left as it was.
            if (Items.Count == 0)
            {
                return;
            }

            lock (selectedSerialNumList)
            {
                // Replaces any saved selection, so only the given serial is restored.
                selectedSerialNumList.Clear();

                selectedSerialNumList.Add(SerialNumber);
            }

            LoadSelectedRow();
        }

        /// <summary>
        /// 表示状態をUserSettingに保存
        /// </summary>
        internal void SaveColumnVisibleStatus()
        {
            if(Columns != null)
            {
                // Columns of another type than CustomDataGridColumn are skipped.
                foreach (CustomDataGridColumn item in Columns.OfType<CustomDataGridColumn>())
                {
                    //ヘッダを列表示が変更できない種類は保存しない
                    if(item.HiddenHeaderText != null)
                    {
                        // Stored as the Visibility name, which VisibilityConverter reads back.
                        PSZSettingManager.SetColumnVisibleState(item.HiddenHeaderText, item.Visibility.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// 表示状態をUserSettingから取得
        /// </summary>
        internal void LoadColumnVisibleStatus()
        {
            if (Columns != null)
            {
                foreach (CustomDataGridColumn item in Columns.OfType<CustomDataGridColumn>())
                {
                    //ヘッダを列表示が変更できない種類は保存しない
                    if (item.HiddenHeaderText != null)
                    {
                        // Columns without a stored value get whatever VisibilityConverter returns
                        // for that setting.
                        string state = PSZSettingManager.GetColumnVisibleState(item.HiddenHeaderText);

                        item.Visibility = VisibilityConverter(state);
                    }
                }
            }
        }

        #endregion

        #region private method

        /// <summary>
        /// ライブラリに登録してあるメディア情報を全て取得し
        /// UI表示用の一覧に登録する
        /// </summary>
        private void GetDataGridSource()
        {
            DiskInformation[] diskInformation = null;

            // When Read fails, the current rows are kept unchanged.
            if (!Read(ref diskInformation))
            {
                return;
            }

            BeginInit();

            // A null DataContext means Reset is rebuilding the list; otherwise each record goes
            // through the serial-number merge.
            if (DataContext == null)
            {
                foreach (DiskInformation info in diskInformation)
                {
                    DataGridSource.Add(new MediaDataRow(info));
                }
            }
            else
            {
                foreach (DiskInformation info in diskInformation)
                {
                    UpdateMediaDataRow(info);
                }
            }

            if (this.Items.NeedsRefresh)
            {
                this.Items.Refresh();
            }

            EndInit();
        }

        /// <summary>
        /// 文字列で保存されている表示状態を
        /// 変換して返す
        /// </summary>
        /// <param name="state">表示／非表示状態の文字列</param>
        /// <returns>Visibility値</returns>
        private Visibility VisibilityConverter(string state)
        {
            // Only the exact names Visible and Hidden are recognised. For example, a stored
            // "Collapsed", a null or any other text all come back as Visible.
            if (state != null)
            {
                if (state == Visibility.Visible.ToString())
                {
                    return Visibility.Visible;
                }

                if (state == Visibility.Hidden.ToString())
                {
                    return Visibility.Hidden;
                }
            }

            return Visibility.Visible;
        }

        #endregion
    }
}
