using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Sony.MemoryCardManagementUtility.MSZ.Main.Dialog;
using Sony.MemoryCardManagementUtility.ProUI;

namespace Sony.MemoryCardManagementUtility.MSZ.Main
{
    /// <summary>
    /// The list of MSZ cards. A new selection goes to the media main's functions, after the
    /// OnDriveListSelectChanging handlers have had the chance to refuse it.
    /// </summary>
    public class MediaChangeListBox : UserControl
    {
        /// <summary>The card last sent to the functions.</summary>
        public static DriveListItem LastSelectedListItem { get; set; }

        /// <summary>The password of the last card unlocked.</summary>
        public static string LastInputPassword { get; set; }

        public DriveList ItemSource { get; private set; }

        /// <summary>False while a change of selection must not reach the functions.</summary>
        public bool IsHandleSelectedChange { get; set; }

        private Main main;
        private ButtonDropdownVariableWidth MediaListBox;

        public MediaChangeListBox(Main main)
        {
            this.main = main;
            this.IsHandleSelectedChange = true;
            this.ItemSource = new DriveList();
            this.DataContext = this.ItemSource;

            Label labelTitle = new Label() { Content = Main.SatelliteMessage.GetMessage("NormalMsg_02_FFFF_0006"), VerticalAlignment = VerticalAlignment.Center };
            this.MediaListBox = new ButtonDropdownVariableWidth() { DisplayMemberPath = "DisplayName", Margin = new Thickness(4, 0, 4, 0) };
            // An empty Binding takes the whole DataContext, so the drop-down's items are this
            // DriveList.
            this.MediaListBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding());
            Button buttonProperty = new ButtonNormalNormalH26VariableWidth() { Content = Main.SatelliteMessage.GetMessage("NormalMsg_02_0000_000B") };

            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            Grid.SetColumn(this.MediaListBox, 1);
            Grid.SetColumn(buttonProperty, 2);
            grid.Children.Add(labelTitle);
            grid.Children.Add(this.MediaListBox);
            grid.Children.Add(buttonProperty);
            this.Content = grid;

            this.MediaListBox.SelectionChanged += MediaListBox_SelectionChanged;
            this.ItemSource.CollectionChanged += ItemSource_CollectionChanged;
            buttonProperty.Click += buttonProperty_Click;
        }

        public void SetSelectedIndex(int index)
        {
            // The index is set on this control's Dispatcher, so drive checks on other threads can
            // call this.
            Lib.Invoker.Invoke(this.Dispatcher, () => this.MediaListBox.SelectedIndex = index);
        }

        public void ChangeVolumeLabel(string drive, string label)
        {
            this.ItemSource.ChangeVolumeLabel(drive, label);
        }

        /// <summary>A card added to a list with nothing selected becomes the selection.</summary>
        private void ItemSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Queued so that the drop-down has taken the new item before the index is set.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // A selection that already exists is kept. Only an empty selection moves to
                    // the first card.
                    if (this.MediaListBox.SelectedIndex < 0 && this.ItemSource.Count > 0)
                        this.MediaListBox.SelectedIndex = 0;
                }));
            }
        }

        private void MediaListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // False while this control restores a refused selection, so that restoring raises no
            // second round.
            if (!this.IsHandleSelectedChange)
                return;

            CancelEventArgs ce = new CancelEventArgs();
            // A handler refuses the change by setting Cancel.
            Main.RaiseOnDriveListSelectChanging(this, ce);
            if (ce.Cancel)
            {
                // Back to the card selected before, without telling the functions.
                this.IsHandleSelectedChange = false;
                // If the card selected before has left the list, nothing ends up selected.
                this.MediaListBox.SelectedItem = this.ItemSource.Contains(LastSelectedListItem) ? LastSelectedListItem : null;
                // SelectionChanged runs during the assignment above, so the flag can be set back
                // straight away.
                this.IsHandleSelectedChange = true;
                return;
            }

            DriveListItem item = this.MediaListBox.SelectedItem as DriveListItem;
            // An empty selection reaches the functions as null rather than as a MediaChecker.
            this.main.ReflectItemToFunction(item == null ? null : new MediaChecker(item));
        }

        private void buttonProperty_Click(object sender, RoutedEventArgs e)
        {
            DriveListItem item = this.MediaListBox.SelectedItem as DriveListItem;
            // With nothing selected, the property button does nothing.
            if (item != null)
            {
                new PropertyDialog(item, this.ItemSource).ShowDialog();
            }
        }
    }
}
