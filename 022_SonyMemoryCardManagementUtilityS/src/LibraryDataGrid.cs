/*
 * Shows the media library as a WPF grid backed by an observable collection of MediaDataRow
 * objects, one per media info record. InializeDataGridSource registers the grid with
 * DataManagementLib as its IDataGridOperation target and fills the collection. After that, the
 * library calls Add, Update, UpdateBackUpLocation and Delete to change single rows, which are
 * found by serial number. Reset and UpdateDataSourceEventMethod rebuild or refresh the view, and
 * both wrap that work in SaveSelectedRow and LoadSelectedRow so the selection is kept by serial
 * number. Column visibility is saved and restored through SxSSettingManager, keyed by each
 * column's HiddenHeaderText.
 */
using Sony.MemoryCardManagementUtility.SxS.DataManagement;
using Sony.MemoryCardManagementUtility.SxS.Main;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Sony.MemoryCardManagementUtility.SxS.Library
{
    public class LibraryDataGrid : DataGrid, IDataGridOperation
    {
        private object syncLock = new object();
        /// <summary>
        /// Reset sets this collection as the DataContext, and every row change goes through it so
        /// its change notifications can update the view.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<MediaDataRow> DataGridSource = new System.Collections.ObjectModel.ObservableCollection<MediaDataRow>();

        void IDataGridOperation.Add(MediaInfo mediaInfo)
        {
            // A null record is logged and ignored rather than producing an empty row.
            if (mediaInfo == null)
            {
                SxSDebugLog.WriteLine("mediaInfo is null", "mediaInfo is null");
                return;
            }
            SxSDebugLog.WriteLine("IDataGridOperation.Add");
            this.BeginInit();
            DataGridSource.Add(new MediaDataRow(mediaInfo));
            this.EndInit();
        }

        void IDataGridOperation.Update(MediaInfo mediaInfo)
        {
            if (mediaInfo == null)
            {
                SxSDebugLog.WriteLine("mediaInfo is null", "mediaInfo is null");
                return;
            }
            SxSDebugLog.WriteLine("IDataGridOperation.Update");
            this.BeginInit();
            // Only the first row with a matching serial number is replaced; if none matches,
            // nothing changes and the miss is only logged.
            SerachDataGridSource(mediaInfo.Info.SerialNumberEx,
                new DoFunction(
                    (int i) =>
                    {
                        // The whole row object is replaced rather than changed in place, so the
                        // collection raises a replace notification for index i.
                        DataGridSource[i] = new MediaDataRow(mediaInfo);
                    }
            ));
            this.EndInit();
        }

        void IDataGridOperation.UpdateBackUpLocation(string SerialNumber, List<string> PathList)
        {
            SxSDebugLog.WriteLine("IDataGridOperation.UpdateBackUpLocation");
            this.BeginInit();
            SerachDataGridSource(SerialNumber,
                new DoFunction(
                    (int i) =>
                    {
                        DataGridSource[i].SetBackupLocationFromPathList(PathList);
                    }
            ));
            this.EndInit();
        }

        void IDataGridOperation.Delete(string SerialNumber)
        {
            SxSDebugLog.WriteLine("IDataGridOperation.Delete");
            this.BeginInit();
            SerachDataGridSource(SerialNumber,
                new DoFunction(
                    (int i) =>
                    {
                        // Removes only the first matching row; the scan returns right after, so
                        // the shifted indices are never read.
                        DataGridSource.RemoveAt(i);
                    }
            ));
            this.EndInit();
        }

        private delegate void DoFunction(int i);
        /// <summary>
        /// A linear scan that runs function on the index of the first row with an equal serial
        /// number and then stops; a miss is only written to the debug log, so callers get no
        /// failure signal.
        /// </summary>
        private void SerachDataGridSource(string SerialNumber, DoFunction function)
        {
            for (int i = 0; i < DataGridSource.Count; i++)
            {
                if (DataGridSource[i].SerialNumber == SerialNumber)
                {
                    function(i);
                    return;
                }
            }
            string msg = "SerialNumber " + SerialNumber + "is not found";
            SxSDebugLog.WriteLine(msg, msg);
        }

        public int Count
        {
            get
            {
                if (DataGridSource != null)
                {
                    return DataGridSource.Count;
                }
                return 0;
            }
            private set { }
        }

        /// <summary>
        /// This list is static, so every LibraryDataGrid instance shares the same pending
        /// selection; LoadSelectedRow removes each entry once it matches a row.
        /// </summary>
        private static List<string> selectedSerialNumList = new List<string>();

        /// <summary>
        /// Saves the selection by serial number, unbinds the grid while the collection is cleared
        /// and refilled, then rebinds the same collection and reselects the saved rows.
        /// </summary>
        public void Reset()
        {
            SaveSelectedRow();
            this.DataContext = null;
            DataGridSource.Clear();
            this.InializeDataGridSource();
            this.DataContext = DataGridSource;
            LoadSelectedRow();
        }

        public void Update()
        {
            this.GetDataGridSource();
        }

        /// <summary>
        /// Can be called from any thread: off the dispatcher thread it calls itself again
        /// synchronously through Dispatcher.Invoke, where CheckAccess then passes, so the save,
        /// refresh and restore steps run on the UI thread.
        /// </summary>
        internal void UpdateDataSourceEventMethod()
        {
            if (!this.CheckAccess())
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    UpdateDataSourceEventMethod();
                }));
                return;
            }

            SaveSelectedRow();
            GetDataGridSource();
            LoadSelectedRow();
        }

        /// <summary>
        /// Adds the selected serial numbers to the shared list without clearing it first, so
        /// LoadSelectedRow sees them along with any entries left unmatched by earlier calls.
        /// </summary>
        internal void SaveSelectedRow()
        {
            lock (selectedSerialNumList)
            {
                lock (this.SelectedItems.SyncRoot)
                {
                    foreach (MediaDataRow row in this.SelectedItems)
                    {
                        selectedSerialNumList.Add(row.SerialNumber);
                    }
                }
            }
        }

        internal void LoadSelectedRow()
        {
            lock (selectedSerialNumList)
            {
                // With nothing saved, the current selection is left as it is rather than cleared.
                if (selectedSerialNumList.Count != 0)
                {
                    lock (this.SelectedItems.SyncRoot)
                    {
                        this.SelectedItems.Clear();
                        foreach (var datarow in DataGridSource)
                        {
                            // Stops early once every saved serial number has been matched.
                            if (selectedSerialNumList.Count == 0)
                            {
                                return;
                            }

                            foreach (string serialNum in selectedSerialNumList)
                            {
                                if (serialNum == datarow.SerialNumber)
                                {
                                    this.SelectedItems.Add(datarow);
                                    selectedSerialNumList.Remove(serialNum);
                                    // The break right after Remove is required, because continuing
                                    // to enumerate a List after removing from it throws. For
                                    // example, saved A and B with rows A and C selects only A and
                                    // leaves B saved for a later call.
                                    break;/*break for*/
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces any saved selection with this one serial number, so LoadSelectedRow clears the
        /// selection and selects just that row if it exists; an empty grid returns early and leaves
        /// the saved list untouched.
        /// </summary>
        internal void MakeCurrentMediaRowSelected(string SerialNumber)
        {
            if (this.Items.Count == 0)
            {
                return;
            }

            lock (selectedSerialNumList)
            {
                selectedSerialNumList.Clear();
                selectedSerialNumList.Add(SerialNumber);
            }

            LoadSelectedRow();
        }

        //Libraryの列の表示状態を保存する
        internal void SaveColumnVisibleStatus()
        {
            if (Columns != null)
            {
                // Only CustomDataGridColumn columns with a HiddenHeaderText are stored, keyed by
                // that text, with the Visibility name such as "Hidden" as the value.
                foreach (CustomDataGridColumn item in Columns.OfType<CustomDataGridColumn>())
                {
                    if (item.HiddenHeaderText != null)
                    {
                        SxSSettingManager.SetColumnVisibleState(item.HiddenHeaderText, item.Visibility.ToString());
                    }
                }
            }
        }
        //Libraryの列の表示状態を復元する
        internal void LoadColumnVisibleStatus()
        {
            if (Columns != null)
            {
                foreach (CustomDataGridColumn item in Columns.OfType<CustomDataGridColumn>())
                {
                    if (item.HiddenHeaderText != null)
                    {
                        // VisibilityConverter turns the stored name back into a Visibility, so a
                        // key that was never saved yields Visible.
                        string state = SxSSettingManager.GetColumnVisibleState(item.HiddenHeaderText);
                        item.Visibility = VisibilityConverter(state);
                    }
                }
            }
        }

        /// <summary>
        /// Registers this grid first so that later library callbacks reach it. If ReadMediaInfo
        /// leaves data null, Read is tried instead, and a false result returns with no rows added.
        /// The collection is not cleared here, which is why Reset clears it beforehand.
        /// </summary>
        public void InializeDataGridSource()
        {
            //Delegate Setting.
            DataManagementLib.SetDataGridOperation(this);
            //data setting.
            MediaInfo[] data = null;
            DataManagementLib.ReadMediaInfo(ref data);
            if (data == null)
            {
                SxSDebugLog.WriteLine("ReadMediaInfo return null", "ReadMediaInfo return null");
                if (!DataManagementLib.Read<MediaInfo>(ref data)) { return; }
            }
            this.BeginInit();
            foreach (MediaInfo item in data)
            {
                DataGridSource.Add(new MediaDataRow(item));
            }
            this.EndInit();
        }

        private void GetDataGridSource()
        {
            // Refreshes the items view only when WPF reports it as stale; the collection itself is
            // not reloaded.
            if (this.Items.NeedsRefresh)
            {
                this.Items.Refresh();
            }
        }

        /// <summary>
        /// Maps only the exact names "Visible" and "Hidden"; null or any other text, for example
        /// "Collapsed", gives Visible, so a column is never restored as collapsed.
        /// </summary>
        private Visibility VisibilityConverter(string state)
        {
            if (state == null)
            {
                return Visibility.Visible;
            }
            if (state == Visibility.Visible.ToString())
            {
                return Visibility.Visible;
            }
            if (state == Visibility.Hidden.ToString())
            {
                return Visibility.Hidden;
            }
            return Visibility.Visible;
        }
    }
}
