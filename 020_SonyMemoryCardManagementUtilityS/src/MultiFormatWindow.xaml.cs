/*
 * Lets the user check several registered media, pick a file system and quick or full mode, then
 * starts a multi-drive format through FormatHelper. The list box shows text such as "Name (E:)",
 * and three tables tie that text back to the device path, the last selection state and the media
 * series. Checked drives are read from a checkbox inside each list item's template. The plain list
 * selection fills the detail panel from the media record. The quick flag and file-system index are
 * loaded from settings and saved back after OK, so the next opening starts with the last choice.
 */
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using Sony.MemoryCardManagementUtility.SxS.Main;
using Sony.MemoryCardManagementUtility.Common;
using Sony.MemoryCardManagementUtility.ProUI;

namespace Sony.MemoryCardManagementUtility.SxS.Format
{
    /// <summary>
    /// Logica di interazione per MultiFormatWindow.xaml
    /// </summary>
    public partial class MultiFormatWindow : Window
    {
        /// <summary>
        /// Gives access to the shared drive list used for every media lookup in this window.
        /// </summary>
        private Format formatControl;

        /// <summary>
        /// Name of the checkbox inside each list item's data template; it must match the template
        /// for the checked-state lookup to find it.
        /// </summary>
        private const string NameOfCheckBoxInsideOfList = "checkbox";

        /// <summary>
        /// Takes the character at index 4 as the drive letter; for a device path \\.\E: the
        /// characters are \, \, ., \, E, so index 4 is E. Strings shorter than five characters
        /// throw.
        /// </summary>
        private static char driveListElementToDriveLetter(string s)
        {
            return s[4];
        }

        /// <summary>
        /// Fills the display text and series through the ref parameters and returns true; with no
        /// media record it returns false and leaves both unchanged, so that drive is not listed.
        /// </summary>
        private bool getListText(string drive, ref string drivestr, ref string series)
        {
            string name;
            DataManagement.MediaInfo candidate = FormatHelper.GetMediaInfo(formatControl.driveList, drive);
            if (candidate == null) return false;
            name = candidate.Data.Name;
            series = candidate.Data.Series;

            char driveletter = driveListElementToDriveLetter(drive);
            drivestr = string.Format("{0} ({1}:)", name, driveletter.ToString());
            return true;
        }

        /// <summary>
        /// Maps display text back to the device path it was built from.
        /// </summary>
        private Dictionary<string, string> driveTextTable = new Dictionary<string, string>();
        /// <summary>
        /// Last known selected state per display text, compared by the multi-select handler.
        /// </summary>
        private Dictionary<string, bool> lastSelectedStatus = new Dictionary<string, bool>();

        /// <summary>
        /// Media series by drive letter, checked when OK is pressed.
        /// </summary>
        private Dictionary<char, string> driveSeriesTable = new Dictionary<char, string>();

        public MultiFormatWindow(Format formatControl)
        {
            this.formatControl = formatControl;

            // InitializeComponent must run first so the named controls exist before text and items
            // are set on them.
            InitializeComponent();

            setTextFromMessages();

            addDriveList();

            showNoInformation();
        }

        private void setTextFromMessages()
        {

            Title = Messages.MultiFormatTitle;
            labelNormalUsage.Content = Messages.MultiFormatDescription;
            
           
            labelNoteSeriesTitle.Content = Messages.SeriesTitle;
            labelNoteModelNameTitle.Content = Messages.ModelNameTitle;
            labelNoteCapacityTitle.Content = Messages.CapacityTitle;
            labelNoteLatestMediaInfoTitle.Content = Messages.LatestMediaInfoTitle;
            labelNoteRegisteredDateTitle.Content = Messages.RegisteredDateTitle;
            labelNoteRewritingLifeTitle.Content = Messages.RewritingLifeTitle;
            labelNoteCommentTitle.Content = Messages.CommentTitle;

            checkBoxQuick.Content = Messages.QuickFormatTitle;
            labelNoteFS.Content = Messages.FileSystemTitle;
            
            // A stored FormatType of 0, or none stored, leaves quick unchecked; any other value
            // checks it.
            int initialSetting = SettingManager.GetValueDefault(Registry.FormatType, 0);
            checkBoxQuick.IsChecked = initialSetting != 0;

            // The add order fixes the index as 0 FAT32, 1 UDF, 2 exFAT; that index is what is
            // saved to settings and restored below.
            comboBoxFS.Items.Add(Messages.FAT32Format);
            comboBoxFS.Items.Add(Messages.UDFFormat);
            comboBoxFS.Items.Add(Messages.exFATFormat);

            int initialFS = SettingManager.GetValueDefault(Registry.FileSystem, 0);
            // The default 0 selects FAT32 when nothing is stored.
            comboBoxFS.SelectedIndex = initialFS;

            buttonOK.Content = Messages.OK;
            buttonCancel.Content = Messages.Cancel;
            
        }

        /// <summary>
        /// Rebuilds the list items from the current drive list; the three tables are not cleared,
        /// so earlier entries remain and are overwritten only when the same key recurs.
        /// </summary>
        private void addDriveList()
        {
            listBoxDrives.Items.Clear();

            foreach (string str in formatControl.driveList.GetList())
            {
                string drivestr = "";
                string series = "";
                if (getListText(str, ref drivestr, ref series))
                {
                    // If two drives give the same display text, the later device path replaces the
                    // earlier one here, while both items are still added to the list.
                    driveTextTable[drivestr] = str;

                    listBoxDrives.Items.Add(drivestr);
                    lastSelectedStatus[drivestr] = false;

                    char driveletter = driveListElementToDriveLetter(str);
                    driveSeriesTable[driveletter] = series;
                }
            }
        }

        /// <summary>
        /// Depth-first search that tests each child before descending into it and returns the first
        /// element of the requested type, or null when none is found.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                {
                    return (childItem)child;
                }
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                    {
                        return childOfChild;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the item's container, finds the ContentPresenter inside it and the named checkbox
        /// in that presenter's template, then returns its IsChecked, which is a nullable bool.
        /// </summary>
        private bool? NormalListBox_IsChecked(NormalListbox listbox, int index)
        {
            var lbc = (System.Windows.Controls.ListBoxItem)listbox.ItemContainerGenerator.ContainerFromItem(listbox.Items[index]);

            var contentPresenter = this.FindVisualChild<System.Windows.Controls.ContentPresenter>(lbc);

            return ((Checkbox18x18Normal)contentPresenter.ContentTemplate.FindName(
                NameOfCheckBoxInsideOfList, contentPresenter)).IsChecked;
        }

        private List<object> NormalListBox_CheckedItems(NormalListbox listbox)
        {

            List<object> result = new List<object>();
            for (int index = 0; index < listbox.Items.Count; ++index)
            {
                var isChecked = NormalListBox_IsChecked(listbox, index);

                // Only an explicit true counts; false and null are left out.
                if (isChecked == true)
                {
                    result.Add(listbox.Items[index]);
                }
            }
            return result;
        }

        /// <summary>
        /// Turns each checked display text into its device path and then a drive letter, in list
        /// order.
        /// </summary>
        private List<char> getSelectedDriveList()
        {
            List<char> result = new List<char>();

            foreach (string obj in NormalListBox_CheckedItems(listBoxDrives))
            {
                result.Add(driveListElementToDriveLetter(driveTextTable[obj]));
            }

            return result;
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {

            // Any checked drive whose series is "HANNYU Media" requires exFAT; otherwise a message
            // is shown and the click ends before formatting.
            foreach(char driveletter in getSelectedDriveList())
            {
                if(driveSeriesTable[driveletter] == "HANNYU Media")
                {
                    if (comboBoxFS.Text != Messages.exFATFormat)
                    {
                        SxSMessageBox.Show(
                        this,
                        Messages.MultiFormatTitle,
                        Messages.MultiFormatHANNYU_exFAT,
                        SxSMessageBox.SxSMessageBoxButton.One,
                        SxSMessageBox.SxSMessageIcon.None, true);
                        return;
                    }
                }
            }

            // Full format is requested when quick is unchecked, and the combo text is passed as
            // the file-system name that RunFormat matches against the display strings.
            FormatHelper helper = new FormatHelper(true, this, getSelectedDriveList(), !checkBoxQuick.IsChecked.Value, comboBoxFS.Text, formatControl.driveList);

            bool refreshList = helper.RunFormat();

            // The choices are saved whether or not the format ran.
            SettingManager.SetValue(Registry.FormatType, checkBoxQuick.IsChecked == true ? 1 : 0);
            SettingManager.SetValue(Registry.FileSystem, comboBoxFS.SelectedIndex);

            // The list is rebuilt only when the user confirmed the format.
            if (refreshList) addDriveList();

        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        //listbox.selectedIndices相当の不器用な実装
        private void listBoxDrives_SelectionChanged_for_multiselect()
        {
            // Every known item starts as false and the current selection sets true; the first item
            // in enumeration order whose state differs from the stored one has its details shown.
            // For example, stored A true and B false with only B now selected shows A's details if
            // A is enumerated first.
            Dictionary<string, bool> newdictionary = new Dictionary<string, bool>();
            foreach (string key in lastSelectedStatus.Keys)
            {
                newdictionary[key] = false;
            }
            foreach (string selected in listBoxDrives.SelectedItems)
            {
                newdictionary[selected] = true;
            }

            foreach (string key in lastSelectedStatus.Keys)
            {
                if (lastSelectedStatus[key] != newdictionary[key])
                {
                    showInformation(driveTextTable[key]);
                    break;
                }
            }

            lastSelectedStatus = newdictionary;
        }

        private void listBoxDrives_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectedIndex -1 means nothing is selected, so the panel is cleared.
            if (listBoxDrives.SelectedIndex == -1)
            {
                showNoInformation();

            }
            else
            {
                // SelectedValue is the display text, which is looked up to its device path.
                showInformation(driveTextTable[(string)listBoxDrives.SelectedValue]);
            }
        }

        private void showNoInformation()
        {
            labelNormalSeries.Content = "";

            labelNoramlModelName.Content = "";

            labelNormalCapacity.Content = "";

            labelNormalLatestMediaInfo.Content = "";
            labelNormalRegisteredDate.Content = "";
            labelNormalRewritingLife.Content = "";

            textBlockComment.Text = "";
        }

        private void showInformation(string drive)
        {
            // A drive with no media record clears the panel so no stale details remain.
            DataManagement.MediaInfo candidate = FormatHelper.GetMediaInfo(formatControl.driveList, drive);
            if (candidate == null)
            {
                showNoInformation();
                return;
            }

            labelNormalSeries.Content = candidate.Data.Series;

            labelNoramlModelName.Content = candidate.Data.ModelName;

            // Shows the drive's free space, not its total size.
            labelNormalCapacity.Content = getFreeCapacityString(drive);

            labelNormalLatestMediaInfo.Content = Messages.GetDateString(candidate.Data.LastUpdatedDetail);
            labelNormalRegisteredDate.Content = Messages.GetDateString(candidate.Data.RegisteredDateDetail);
            labelNormalRewritingLife.Content = candidate.Data.LifetimeStatus;

            textBlockComment.Text = candidate.Data.Comment;
        }

        /// <summary>
        /// Returns "-" when the drive is not ready or DriveInfo throws; the exception is only
        /// logged.
        /// </summary>
        private string getFreeCapacityString(string drive)
        {
            string result = "-";
            try
            {
                System.IO.DriveInfo info = new System.IO.DriveInfo(DriveName.Normalize(drive));
                if (info.IsReady)
                {
                    result = ByteConverter.ToGB(info.TotalFreeSpace);
                }
            }
            catch (System.Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());

            }

            return result;
        }

        /// <summary>
        /// Lets the user drag the window by its title bar.
        /// </summary>
        private void titleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
