/*
 * Shows the connected media as a list kept sorted by drive text, and lets other threads add,
 * remove, rename, select and query entries. Add, Remove, Update, IsSelected, SetSelectedIndex and
 * the ListBoxEnabled setter first check whether they run on the list's dispatcher thread. If they
 * do not, they re-invoke themselves synchronously through Dispatcher.Invoke, so their work runs on
 * the UI thread. The list is bound to a single MediaChangeListSource. Edits raised through
 * Main.EditMediaInformationEvent reach Update, which renames or drops the entry whose name
 * matches.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Sony.MemoryCardManagementUtility.PSZ.Main;

namespace Sony.MemoryCardManagementUtility.SxS.Main
{
    /// <summary>
    /// MediaChangeListBox.xaml の相互作用ロジック
    /// </summary>
    public partial class MediaChangeListBox : UserControl
    {
        // 文言管理テーブル
        private string LABEL_TITLE;

        /// <summary>
        /// Matches IsSelected's signature so that the cross-thread branch can pass IsSelected to
        /// Dispatcher.Invoke and get its bool result back.
        /// </summary>
        private delegate bool IsSelectedDelegater(string Drive);

        /// <summary>
        /// Subscribers are attached directly to the inner ListBox, so handlers receive its
        /// SelectionChanged arguments and the inner ListBox as sender.
        /// </summary>
        public event SelectionChangedEventHandler SelectedIndexChange
        {
            add { MediaListBox.SelectionChanged += value; }
            remove { MediaListBox.SelectionChanged -= value; }
        }
        #region SatteliteMessage

        
        private void GetSatteliteMessage()
        {
            // Runs in the constructor before SetControlText, which copies this value into the
            // label.
            LABEL_TITLE = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0001");
        }

        private void SetControlText()
        {
            this.labelTitle.Content = this.LABEL_TITLE;
        }
        #endregion

        #region private variable
        
        /// <summary>
        /// Bound as the list's DataContext; items are added and removed here, not through
        /// MediaListBox.Items.
        /// </summary>
        private MediaChangeListSource ListBoxSource = new MediaChangeListSource();

        /// <summary>
        /// Ordinal ignore-case comparison used only by Add for ordering, so "e:" and "E:" sort as
        /// equal.
        /// </summary>
        private StringComparer strCmp = StringComparer.OrdinalIgnoreCase;

        #endregion

        #region consructor
        
        public MediaChangeListBox()
        {
            
            this.InitializeComponent();
            // Subscribing here routes media name edits raised anywhere through Main into Update
            // for the life of this control.
            Main.EditMediaInformationEvent += new EditMediaInformationEventHandler(this.Update);

            // Must follow InitializeComponent, because MediaListBox does not exist before the XAML
            // is loaded.
            this.MediaListBox.DataContext = this.ListBoxSource;
            this.GetSatteliteMessage();
            this.SetControlText();
        }
        #endregion

        public bool ListBoxEnabled
        {
            get
            {
                return this.MediaListBox.IsEnabled;
            }
            set
            {
                // Enables or disables both the inner list and the whole control, marshalling to
                // the UI thread when needed.
                if (this.MediaListBox.CheckAccess())
                {
                    this.MediaListBox.IsEnabled = value;
                    this.IsEnabled = value;
                }
                else
                {
                    this.MediaListBox.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                        new Action(delegate()
                                                        {
                                                            this.MediaListBox.IsEnabled = value;
                                                            this.IsEnabled = value;
                                                        }
                                                       ));
                }
            }
        }

        #region Item add

        /// <summary>
        /// 登録されているデバイスの内容を追加する
        /// </summary>
        /// <param name="value">追加するデバイスの情報</param>
        public void Add(MediaChangeListItem value)
        {
            // Inserts in ascending drive order. The loop counts the items whose drive sorts before
            // the new one and inserts at the first item that is not smaller. For example, with D:
            // and F: present, adding E: gives counter 1 and inserts at index 1. A drive equal to
            // an existing one goes in front of it.
            if (this.MediaListBox.CheckAccess())
            {
                lock (this.MediaListBox)
                {
                    int counter = 0;
                    bool isAdded = false;

                    foreach (MediaChangeListItem item in this.ListBoxSource)
                    {
                        if (strCmp.Compare(value.Drive, item.Drive) > 0)
                        {
                            ++counter;
                        }
                        else
                        {
                            // Changing the source while enumerating it is tolerated only because
                            // the break follows immediately.
                            this.ListBoxSource.Insert(counter, value);
                            isAdded = true;
                            break;
                        }
                    }

                    // Reached when the list is empty or every existing drive sorts before the new
                    // one.
                    if (!isAdded) this.ListBoxSource.Add(value);

                    // The first item is selected automatically. For later items the selection
                    // stays as it is and the rest of the application is notified instead.
                    if (this.ListBoxSource.Count == 1)
                    {
                        this.MediaListBox.SelectedIndex = 0;
                    }
                    else
                    {
                        Main.RaiseUpdateDaraSourceEvent();
                    }

                }
            }
            else
            {
                // Send priority runs the add ahead of other pending dispatcher work while the
                // calling thread waits.
                this.MediaListBox.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send,
                                                    new Action(delegate()
                                                    {
                                                        this.Add(value);
                                                    }
                                                   ));
            }
        }

        #endregion

        #region Item remove

        /// <summary>
        /// 削除するデバイスの指定
        /// </summary>
        /// <param name="drive">デバイスのドライブレター</param>
        public void Remove(string drive)
        {
            // Removes only the first entry whose drive equals the argument exactly; unlike Add,
            // the comparison here is case-sensitive. A drive that is not found leaves the list
            // unchanged.
            if (this.MediaListBox.CheckAccess())
            {
                lock (this.MediaListBox)
                {
                    // Walks the view's items but removes from the bound source, so the break after
                    // removing keeps the loop off the changed collection.
                    foreach (Object itemObject in this.MediaListBox.Items)
                    {
                        MediaChangeListItem item = itemObject as MediaChangeListItem;

                        if (item != null)
                        {
                            if (item.Drive == drive)
                            {
                                this.ListBoxSource.Remove(item);
                                this.MediaListBox.Items.Refresh();
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                this.MediaListBox.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                    new Action(delegate()
                                                    {
                                                        this.Remove(drive);
                                                    }
                                                   ));
            }
        }
        #endregion

        #region  Update メモリカードの捜査
        
        /// <summary>
        /// Finds the first entry whose Name equals CurrentMediaName. A null UpdateMediaName removes
        /// that entry; any other value renames it. If no name matches, nothing happens.
        /// </summary>
        public void Update(string CurrentMediaName, string UpdateMediaName)
        {
            if (this.MediaListBox.CheckAccess())
            {
                lock (this.MediaListBox)
                {
                    foreach (MediaChangeListItem item in this.ListBoxSource)
                    {
                        if (item != null)
                        {
                            if (item.Name == CurrentMediaName)
                            {
                                // BeginInit and EndInit bracket the change so the list applies it
                                // in one step.
                                this.MediaListBox.BeginInit();

                                if (UpdateMediaName == null)
                                {
                                    this.ListBoxSource.Remove(item);
                                }
                                else
                                {
                                    item.Name = UpdateMediaName;
                                }

                                if (this.MediaListBox.Items.NeedsRefresh)
                                {
                                    this.MediaListBox.Items.Refresh();
                                }

                                this.MediaListBox.EndInit();

                                
                                // Required: removing the item changes ListBoxSource, and
                                // continuing the foreach after that would throw.
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                this.MediaListBox.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                new Action(delegate()
                                                {
                                                    this.Update(CurrentMediaName, UpdateMediaName);
                                                }
                                               ));
            }
        }
        #endregion

        #region Count
        /// <summary>
        /// Reads the count under the same lock as Add, Remove and Update, without switching to the
        /// UI thread.
        /// </summary>
        public int Count()
        {
            lock (this.MediaListBox)
            {
                return this.ListBoxSource.Count;
            }
        }
        #endregion

        /// <summary>
        /// True only when the selected item is a MediaChangeListItem whose Drive matches exactly,
        /// including case.
        /// </summary>
        public bool IsSelected(string drive)
        {
            if (this.MediaListBox.CheckAccess())
            {
                if (this.MediaListBox.SelectedItem == null) return false;
                
                MediaChangeListItem item = this.MediaListBox.SelectedItem as MediaChangeListItem;

                return item!=null && item.Drive == drive;
            }
            else
            {
                // Dispatcher.Invoke returns the delegate's result boxed as object, hence the cast
                // to bool.
                IsSelectedDelegater dele=IsSelected;
                return (bool)this.MediaListBox.Dispatcher.Invoke(dele,drive);
            }
        }

        /// <summary>
        /// Empties the bound source directly on the caller's thread, with no dispatcher check and
        /// no lock.
        /// </summary>
        public void Clear()
        {
            ListBoxSource.Clear();
        }

        public void SetSelectedIndex(int index)
        {
            if (this.MediaListBox.CheckAccess())
            {
                this.MediaListBox.SelectedIndex = index;
            }
            else
            {
                this.MediaListBox.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                               new Action(delegate()
                                               {
                                                   this.SetSelectedIndex(index);
                                               }
                                              )
                                          );
            }
        }

        public MediaChangeListItem GetSelectedItem()
        {
            // Returns null for an empty list, and also when items exist but none is selected; the
            // cast throws if the selection holds any other type.
            if (this.ListBoxSource.Count == 0) return null;
            return (MediaChangeListItem)this.MediaListBox.SelectedItem;
        }

    }
}
