/*
 * Provides a WPF panel that formats the selected memory card drive in full or quick mode with a
 * FAT32, UDF or exFAT file system. The constructor loads localized text into the static Messages
 * class, labels the controls, restores the last mode and file system from saved settings, and
 * registers a menu item that opens a multi-drive format window. The host passes a drive path to
 * UpdateControl, which reads the media info and rebuilds the file system list, offering only exFAT
 * when the media series contains "HANNYU Media". The start button hands the drive letters and
 * choices to FormatHelper, then saves the choices as settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;


using Sony.MemoryCardManagementUtility.Common;
using Sony.MemoryCardManagementUtility.Lib;
using Sony.MemoryCardManagementUtility.ProUI;
using Sony.MemoryCardManagementUtility.SxS.Main;
using Sony.MemoryCardManagementUtility.SxS.DataManagement;

namespace Sony.MemoryCardManagementUtility.SxS.Format
{
    public partial class Format : UserControl, IFunctions
    {
        public Format()
        {
            InitializeComponent();
            // Order matters here: setTextFromMessages and setFunctionData read the Messages fields
            // that setMessages fills, and addMenuItem writes into the functionData object that
            // setFunctionData creates.
            setMessages();
            setTextFromMessages();
            setFunctionData();
            addMenuItem();
            // An empty path fails the device-path prefix test, so the inputs start disabled until
            // a drive is chosen.
            this.UpdateControl("");

            SxSDebugLog.WriteLine("SxSFormat Control created");
        }

        void setMessages()
        {
            // Each key is looked up in the satellite message library; the date formatter is also
            // routed through this library, so Messages.GetDateString only yields text after this
            // has run.
            var lib = Sony.MemoryCardManagementUtility.SxS.Main.Main.SatelliteMessage;
            Messages.FormatTitle = lib.GetMessage("NormalMsg_01_0002_0000");
            Messages.FormatDescription = lib.GetMessage("NormalMsg_01_0002_0002");
            Messages.FullFormatTitle = lib.GetMessage("NormalMsg_01_0002_0003");
            Messages.FullFormatUsage = lib.GetMessage("NormalMsg_01_0002_0004");
            Messages.QuickFormatTitle = lib.GetMessage("NormalMsg_01_0002_0005");
            Messages.QuickFormatUsage = lib.GetMessage("NormalMsg_01_0002_0006");
            Messages.FileSystemTitle = lib.GetMessage("NormalMsg_01_0002_0007");
            Messages.FAT32Format = lib.GetMessage("NormalMsg_01_0002_0008");
            Messages.UDFFormat = lib.GetMessage("NormalMsg_01_0002_0009");
            Messages.exFATFormat = lib.GetMessage("NormalMsg_01_0002_0017");
            Messages.StartButton = lib.GetMessage("NormalMsg_01_0002_000A");
            Messages.CompletelyDeleteAreYouSureMessage = lib.GetMessage("NormalMsg_01_0002_0016");
            Messages.StopOtherAppConfirmMessage = lib.GetMessage("NormalMsg_01_0002_0015");
            Messages.FullFormatConfirmMessage = lib.GetMessage("NormalMsg_01_0002_000B");
            Messages.QuickFormatConfirmMessage = lib.GetMessage("NormalMsg_01_0002_000C");
            Messages.MultiFullFormatConfirmMessage = lib.GetMessage("NormalMsg_01_0002_0012");
            Messages.MultiQuickFormatConfirmMessage = lib.GetMessage("NormalMsg_01_0002_0013");
            Messages.FormatFinishedMessage = lib.GetMessage("NormalMsg_01_0002_000E");
            Messages.CancelMessage = lib.GetMessage("ErrorMsg_01_0002_0001");
            Messages.ReadyErrorMessage = lib.GetMessage("ErrorMsg_01_0002_0000");
            Messages.FormattingMessage = lib.GetMessage("NormalMsg_01_0002_000D");
            Messages.MultiFormattingMessage = lib.GetMessage("NormalMsg_01_0002_0014");
            Messages.MultiFormatHANNYU_exFAT = lib.GetMessage("ErrorMsg_01_0002_0005");
            Messages.MultiFormatTitle = lib.GetMessage("NormalMsg_01_0002_000F");
            Messages.MultiFormatDescription = lib.GetMessage("NormalMsg_01_0002_0011");
            Messages.MultiFormatMenuTitle = lib.GetMessage("NormalMsg_01_0002_000F");
            Messages.SeriesTitle = lib.GetMessage("NormalMsg_01_FFFF_0002");
            Messages.ModelNameTitle = lib.GetMessage("NormalMsg_01_FFFF_0003");
            Messages.CapacityTitle = lib.GetMessage("NormalMsg_01_FFFF_0004");
            Messages.LatestMediaInfoTitle = lib.GetMessage("NormalMsg_01_FFFF_0005");
            Messages.RegisteredDateTitle = lib.GetMessage("NormalMsg_01_FFFF_0007");
            Messages.RewritingLifeTitle = lib.GetMessage("NormalMsg_01_FFFF_0008");
            Messages.CommentTitle = lib.GetMessage("NormalMsg_01_FFFF_0009");
            Messages.NoMediaErrorMessage = lib.GetMessage("ErrorMsg_01_0002_0004");
            Messages.AllErrorMessage = lib.GetMessage("ErrorMsg_01_0002_0002");
            Messages.SomeErrorMessage = lib.GetMessage("ErrorMsg_01_0002_0003");
            Messages.OK = lib.GetMessage("NormalMsg_00_0000_0009");
            Messages.Cancel = lib.GetMessage("NormalMsg_00_0000_000A");

            Messages.DateLongFormatter = datelong => lib.GetDateString(datelong);
        }


        void setTextFromMessages()
        {
            this.labelRadioButtonFullFormat.Content = Messages.FullFormatTitle;
            this.labelFullFormat.Content = Messages.FullFormatUsage;
            this.labelRadioButtonQuickFormat.Content = Messages.QuickFormatTitle;
            this.labelQuickFormat.Content = Messages.QuickFormatUsage;
            this.labelFS.Content = Messages.FileSystemTitle;
            this.buttonStart.Content = Messages.StartButton;

            // A saved FormatType of 0, or no saved value, selects full format; any other value
            // selects quick format.
            if (SettingManager.GetValueDefault(Registry.FormatType, 0) == 0)
            {
                this.radioButtonFullFormat.IsChecked = true;
            }
            else
            {
                this.radioButtonQuickFormat.IsChecked = true;
            }

            // The add order fixes what the saved FileSystem index means: 0 is FAT32, 1 is UDF, 2
            // is exFAT.
            this.comboBoxFS.Items.Add(Messages.FAT32Format);
            this.comboBoxFS.Items.Add(Messages.UDFFormat);
            this.comboBoxFS.Items.Add(Messages.exFATFormat);
            var savedInt = SettingManager.GetValueDefault(Registry.FileSystem, 0);
            this.comboBoxFS.SelectedIndex = savedInt;

        }









        /// <summary>
        /// Set by the host; UpdateControl and the start button pass it on to FormatHelper.
        /// </summary>
        public DriveList driveList { get; set; }
        public FunctionData functionData { get; set; }

        void setFunctionData()
        {
            functionData = new FunctionData();
            functionData.title = Messages.FormatTitle;
            functionData.description = Messages.FormatDescription;
        }


        void addMenuItem()
        {
            var menuItem = new NormalMenuItem();
            menuItem.Header = Messages.MultiFormatMenuTitle;
            menuItem.Padding = new Thickness(0);
            menuItem.Click += (sender, e) =>
            {

                // The window receives this control and is shown modally over the main window, so
                // the click handler waits until it closes.
                var win = new MultiFormatWindow(this);
                win.Owner = Application.Current.MainWindow;
                win.ShowDialog();
            };




            this.functionData.menu = new KeyValuePair<int, MenuItem>(2, menuItem);
        }


        void setControlsEnable(bool isEnable)
        {
            // The four inputs are switched together, so no choice can be made while no usable
            // media is selected.
            var controls = new Control[]{
                this.radioButtonFullFormat,
                this.radioButtonQuickFormat,
                this.comboBoxFS,
                this.buttonStart
            };

            foreach (var item in controls)
            {
                item.IsEnabled = isEnable;
            }


        }








        /// <summary>
        /// Drive letters the next format run targets; UpdateControl puts in at most one, while the
        /// debug handler may put in several.
        /// </summary>
        List<char> selectedDriveLetters = new List<char>();

        /// <summary>
        /// Media info from the last UpdateControl call that reached the lookup; null before that or
        /// when the lookup found nothing.
        /// </summary>
        MediaInfo currentMediaInfo;

        /// <summary>
        /// Remembered file system index in the three-item list order, kept so the choice survives
        /// the combo list being cleared and rebuilt.
        /// </summary>
        int m_fFormatFS;

        /// <summary>
        /// Stores the index to restore later; -1 is skipped because the combo reports it while its
        /// items are removed, which would otherwise erase the remembered choice.
        /// </summary>
        void SetIndexMem(int i)
        {
            // currentMediaInfo が null のときは何もしない
            if (this.currentMediaInfo == null) return;
            // HANNYU media の場合 m_fFormatFS を exFAT に変更する
            if (this.currentMediaInfo.Data.Series.Contains("HANNYU Media"))
            {
                m_fFormatFS = 2;
                return;
            }

            // -1 を除外して入れる
            if (i != -1)
            {
                m_fFormatFS = i;
            }
        }

        /// <summary>
        /// Maps the remembered index onto the current list: HANNYU media list only exFAT, so their
        /// index is 0; other media use the stored index as is, and -1 clears the selection.
        /// </summary>
        int GetIndexMem()
        {
            // currentMediaInfo が null のときは -1 を返す
            if (this.currentMediaInfo == null) return -1;
            // HANNYU media の場合 exFAT でのインデックス値を返す
            if (this.currentMediaInfo.Data.Series.Contains("HANNYU Media"))
            {
                return 0;
            }

            return m_fFormatFS;
        }

        /// <summary>
        /// Expects a device path such as \\.\E:, where drive[4] gives the letter E. Any other
        /// string, including empty, disables the inputs and returns at once, leaving
        /// currentMediaInfo unchanged. Every path returns false.
        /// </summary>
        public bool UpdateControl(string drive)
        {
            selectedDriveLetters.Clear();

            if (drive.StartsWith(@"\\.\"))
            {
                selectedDriveLetters.Add(drive[4]);
                setControlsEnable(true);
            }
            else
            {
                setControlsEnable(false);
                return false;
            }


            this.currentMediaInfo = FormatHelper.GetMediaInfo(this.driveList, drive);
            // The letter stays in selectedDriveLetters, but the inputs are disabled, so Start
            // cannot be pressed.
            if (this.currentMediaInfo == null)
            {
                setControlsEnable(false);
                return false;
            }

            // A one-item list means the previous media was HANNYU, where index 0 is exFAT, so 2 is
            // stored to name exFAT in the full list. Example: a HANNYU card, then a normal card: 2
            // is stored, three items are rebuilt, GetIndexMem returns 2, and exFAT stays selected.
            // This must follow the lookup above, since SetIndexMem checks the new media.
            this.SetIndexMem(this.comboBoxFS.Items.Count == 1 && this.comboBoxFS.SelectedIndex == 0 ? 2 : this.comboBoxFS.SelectedIndex);

            // Items are removed by their text, so each label must equal the string added earlier.
            this.comboBoxFS.Items.Remove(Messages.FAT32Format);
            this.comboBoxFS.Items.Remove(Messages.UDFFormat);
            this.comboBoxFS.Items.Remove(Messages.exFATFormat);

            if (!this.currentMediaInfo.Data.Series.Contains("HANNYU Media"))
            {
                this.comboBoxFS.Items.Add(Messages.FAT32Format);
                this.comboBoxFS.Items.Add(Messages.UDFFormat);
            }
            this.comboBoxFS.Items.Add(Messages.exFATFormat);

            this.comboBoxFS.SelectedIndex = GetIndexMem();

            return false;
        }

        private void buttonStart_Click(object sender, RoutedEventArgs e)
        {
            // The file system is passed as the displayed combo text, not its index, and the format
            // runs before the settings below are saved.
            var formatHelper = new FormatHelper(false, Window.GetWindow(this), selectedDriveLetters,
                radioButtonFullFormat.IsChecked.Value, comboBoxFS.Text, this.driveList);
            formatHelper.RunFormat();

            SettingManager.SetValue(Registry.FormatType, radioButtonFullFormat.IsChecked == true ? 0 : 1);
            if (this.currentMediaInfo != null)
            {
                // On HANNYU media exFAT sits at combo index 0, so the full-list index 2 is saved
                // to keep the setting in three-item order.
                if (this.currentMediaInfo.Data.Series.Contains("HANNYU Media"))
                {
                    // HANNYU media では exFat (2) のみ
                    SettingManager.SetValue(Registry.FileSystem, 2);
                }
                else
                {
                    SettingManager.SetValue(Registry.FileSystem, comboBoxFS.SelectedIndex);

                }

            }

        }

        /// <summary>
        /// Replaces the target list with each character of the debug text box, taken as a drive
        /// letter as is; "EF" selects drives E and F.
        /// </summary>
        private void buttonDebugChange_Click(object sender, RoutedEventArgs e)
        {
            var str = this.textBoxDebugInput.Text;

            this.selectedDriveLetters.Clear();
            foreach (var d in str)
            {
                this.selectedDriveLetters.Add(d);
            }
        }

        private void ComboBoxFS_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps m_fFormatFS in step with the user's choice; SetIndexMem itself handles -1 and
            // the HANNYU case.
            SetIndexMem(this.comboBoxFS.SelectedIndex);
        }
    }
}
