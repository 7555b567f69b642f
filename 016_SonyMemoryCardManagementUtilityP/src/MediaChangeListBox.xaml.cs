/*
 * Wraps a ListBox whose DataContext is an observable collection of media items kept sorted by
 * Drive. Every public operation first checks whether it is on the list's dispatcher thread; if
 * not, it invokes itself there synchronously. Most operations also lock on the inner ListBox.
 * Items are added in sorted order and removed by a partial drive match. They are renamed or
 * removed when Main raises its media-edit event, and can be looked up by exact drive string.
 */
using System.Collections.ObjectModel;
using System;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
    public partial class MediaChangeListBox : UserControl
    {
        #region 変数定義

        #region デリゲート宣言
        /// <summary>
        /// Lets IsSelected be invoked on the UI thread and still hand back its Boolean result.
        /// </summary>
        private delegate Boolean IsSelectedDelegater(String Drive);
        #endregion

        /// <summary>
        /// ラベルの文言
        /// </summary>
        private String LABEL_TITLE;

        /// <summary>
        /// メディア変更リストのバインド元
        /// </summary>
        private MediaChangeListSource ListBoxSource = new MediaChangeListSource();

        /// <summary>
        /// 文字列比較オブジェクト
        /// </summary>
        private System.StringComparer strCmp = System.StringComparer.OrdinalIgnoreCase;

        #endregion

        #region
        /// <summary>
        /// 選択変更イベント
        /// </summary>
        public event SelectionChangedEventHandler SelectedIndexChange
        {
            // Subscribers attach directly to the inner ListBox's SelectionChanged, so they receive
            // its event arguments unchanged.
            add
            {
                MediaListBox.SelectionChanged += value;
            }
            remove
            {
                MediaListBox.SelectionChanged -= value;
            }
        }

        /// <summary>
        /// 画面ラベルを取得する。
        /// </summary>
        private void GetSatteliteMessage()
        {
            LABEL_TITLE = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0001");
        }

        /// <summary>
        /// 画面ラベルの文言を設定する。
        /// </summary>
        private void SetControlText()
        {
            this.labelTitle.Content = this.LABEL_TITLE;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MediaChangeListBox()
        {
            InitializeComponent();
            // Renames and removals requested through Main's media-edit event arrive in Update.
            Main.EditMediaInformationEvent += Update;

            // XAML bindings on MediaListBox resolve against this collection.
            MediaListBox.DataContext = ListBoxSource;

            GetSatteliteMessage();
            SetControlText();
        }
       
        /// <summary>
        /// 有効化
        /// </summary>
        public Boolean ListBoxEnabled
        {
            get
            {
                return MediaListBox.IsEnabled;
            }
            set
            {
                // Both the inner list and this whole control are enabled or disabled together.
                if (MediaListBox.CheckAccess())
                {
                    MediaListBox.IsEnabled = value;
                    this.IsEnabled = value;
                }
                else
                {
                    MediaListBox.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                new Action(() =>
                                {
                                    MediaListBox.IsEnabled = value;
                                    this.IsEnabled = value;
                                }));
                }
            }
        }

        /// <summary>
        /// 新しい項目追加
        /// </summary>
        /// <param name="value">追加する項目</param>
        public void Add(MediaChangeListItem value)
        {
            if (MediaListBox.CheckAccess())
            {
                lock (this.MediaListBox)
                {
                    Int32 index = 0;
                    Boolean added = false;
                    foreach (MediaChangeListItem listItem in this.ListBoxSource)
                    {
                        // Insertion sort: index counts the items whose Drive sorts before the new
                        // one. For example, with "D:" and "F:" present, adding "E:" passes "D:"
                        // (index 1) and is inserted before "F:". An equal Drive is inserted ahead
                        // of the existing item.
                        if (this.strCmp.Compare(value.Drive, listItem.Drive) > 0)
                        {
                            index++;
                        }
                        else
                        {
                            this.ListBoxSource.Insert(index, value);
                            added = true;
                            break;
                        }
                    }

                    // Reached when the list is empty or the new drive sorts after every item, so
                    // the item is appended.
                    if (added == false)
                    {
                        this.ListBoxSource.Add(value);
                    }

                    // The first item is selected automatically, and the method returns without
                    // raising Main's update event. Only later additions raise it.
                    if (ListBoxSource.Count == 1)
                    {
                        MediaListBox.SelectedIndex = 0;
                        return;
                    }

                    Main.RaiseUpdateDaraSourceEvent();
                }
            }
            else
            {
                // Send priority with Invoke runs the add synchronously, ahead of normal-priority
                // dispatcher work.
                MediaListBox.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send,
                            new Action(() =>
                            {
                                this.Add(value);
                            }));
            }
        }

        /// <summary>
        /// 項目削除(ドライブ名の一部だけでも指定を可能にしているが)
        /// </summary>
        /// <param name="drive">削除するdrive</param>
        public void Remove(String drive)
        {
            if (MediaListBox.CheckAccess())
            {
                lock (this.MediaListBox)
                {
                    foreach (object removeItem in MediaListBox.Items)
                    {
                        MediaChangeListItem item = removeItem as MediaChangeListItem;
                        // Contains makes this a substring match, so "E:" also removes an item
                        // whose combined Drive is "\\.\E:,\\.\F:". Only the first match is
                        // removed.
                        if (item != null && item.Drive.Contains(drive))
                        {
                            this.ListBoxSource.Remove(item);
                            MediaListBox.Items.Refresh();
                            // The break stops enumeration right after the source collection
                            // changed, before the loop moves on.
                            break;
                        }
                    }
                }
            }
            else
            {
                MediaListBox.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() =>
                {
                    this.Remove(drive);
                }));
            }
        }

        /// <summary>
        /// カードリーダ変更リストのメディアリスト更新(Copy_Page使用無)
        /// </summary>
        public void Update(String CurrentMediaName, String UpdateMediaName)
        {
            if (MediaListBox.CheckAccess())
            {
                lock (this.MediaListBox)
                {
                    foreach (MediaChangeListItem item in ListBoxSource)
                    {
                        // Matches by exact, case-sensitive Name. A null UpdateMediaName removes
                        // the item; any other value renames it.
                        if (item != null && item.Name == CurrentMediaName)
                        {
                            MediaListBox.BeginInit();
                            // 名前はユーザー入力で変更する
                            if (UpdateMediaName == null)
                            {
                                ListBoxSource.Remove(item);
                            }
                            else
                            {
                                item.Name = UpdateMediaName;
                            }

                            if (MediaListBox.Items.NeedsRefresh)
                            {
                                MediaListBox.Items.Refresh();  
                            }
                            MediaListBox.EndInit();
                            // Leaving the loop here keeps foreach from continuing over
                            // ListBoxSource after a removal.
                            break;
                        }
                    }
                }
            }
            else
            {
                MediaListBox.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                            new System.Action(() =>
                            {
                                this.Update(CurrentMediaName, UpdateMediaName);
                            }));
            }
        }

        /// <summary>
        /// リストボックスの内容物の数を取得する。
        /// </summary>
        public Int32 Count()
        {
            // Count is not marshalled to the UI thread; it only takes the lock.
            lock (this.MediaListBox)
            {
                return this.ListBoxSource.Count;
            }
        }

        /// <summary>
        /// 選択されているか
        /// </summary>
        /// <param name="drive">Driveの名前でSelectedされているか比較</param>
        /// <returns>選択されているならTrue、それ以外だとFalase</returns>
        public Boolean IsSelected(String drive)
        {
            if (MediaListBox.CheckAccess())
            {
                if (MediaListBox.SelectedItem != null)
                {
                    MediaChangeListItem selectedItem = MediaListBox.SelectedItem as MediaChangeListItem;
                    // Uses exact equality, unlike Remove's substring match and Add's
                    // case-insensitive ordering.
                    return (selectedItem != null && selectedItem.Drive == drive);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                IsSelectedDelegater callback = new IsSelectedDelegater(this.IsSelected);
                // Dispatcher.Invoke with a delegate returns object, which is unboxed to the
                // Boolean result.
                return (Boolean)MediaListBox.Dispatcher.Invoke(callback, new Object[]{drive});
            }
        }

        /// <summary>
        /// 項目をすべて削除する
        /// </summary>
        public void Clear()
        {
            if (MediaListBox.CheckAccess())
            {
                // Unlike the other mutators, Clear does not take the lock.
                this.ListBoxSource.Clear();
            }
            else
            {
                MediaListBox.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                new Action(() =>
                                {
                                    ListBoxSource.Clear();
                                })); 
            }
        }

        /// <summary>
        /// 選択状態のIndex変更
        /// </summary>
        /// <param name="index">Indexを代入</param>
        public void SetSelectedIndex(Int32 index)
        {
            if (MediaListBox.CheckAccess())
            {
                MediaListBox.SelectedIndex = index;
            }
            else
            {
                MediaListBox.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                new Action(() =>
                                {
                                    this.SetSelectedIndex(index);
                                }));
            }
        }

        /// <summary>
        /// 選択されているItemを取得する
        /// </summary>
        public MediaChangeListItem GetSelectedItem()
        {
            // An empty list returns null at once, without touching the ListBox or the dispatcher.
            if (this.ListBoxSource.Count == 0 )
            {
                return null;
            }
            else if (MediaListBox.CheckAccess())
            {
                return (MediaChangeListItem)this.MediaListBox.SelectedItem;
            }
            else
            {
                MediaChangeListItem selectedItem = null;
                // Invoke is synchronous, so selectedItem is set by the lambda before it is
                // returned.
                MediaListBox.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                new Action(() =>
                                {
                                    selectedItem = (MediaChangeListItem)this.MediaListBox.SelectedItem;
                                }));
                return selectedItem;
            }
        }

        /// <summary>
        /// 引数で与えられたドライブレター存在するか導く
        /// </summary>
        /// <param name="Drive">ドライブレター</param>
        /// <returns>ドライブレター指定のIndex(Findできなかった場合は-1を返している)</returns> 
        public Int32 GetIndex(String Drive)
        {
            // Stays -1 when no item's Drive equals the argument exactly.
            Int32 index = -1;
            if (MediaListBox.CheckAccess())
            {
                lock (MediaListBox)
                {
                    Int32 tempIndex = 0;
                    foreach (MediaChangeListItem listItem in this.ListBoxSource)
                    {
                        if (listItem != null && listItem.Drive == Drive)
                        {
                            index = tempIndex;
                            break;
                        }

                        tempIndex++;
                    }
                }
            }
            else
            {
                MediaListBox.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                            new Action(() =>
                            {
                                // The recursive call runs on the UI thread and writes the result
                                // into the captured index.
                                index = this.GetIndex(Drive);
                            }));
            }
            return index;
        }
        #endregion
    }

    /// <summary>
    /// メディア変更リストのバインド元
    /// </summary>
    public class MediaChangeListSource : ObservableCollection<MediaChangeListItem>
    {
    }
}
