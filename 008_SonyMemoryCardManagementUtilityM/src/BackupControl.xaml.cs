/*
 * Provides the backup page control. It reads the chosen source drive, loads up to three saved
 * destination folders and their enable flags from settings, lets the user edit or browse for them,
 * and passes a snapshot of these choices to BackupHelper when Start is pressed. MessageTable
 * strings start as placeholders and are replaced from a satellite resource while the control is
 * built, before any label copies them. UpdateControl and ChangeDrive trigger a refresh: the drive
 * name is normalized, settings are reloaded if the drive is ready, and otherwise the inputs are
 * disabled. Small converters format the volume label, drive letter and used size for data binding.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MessageBox = System.Windows.Forms.MessageBox;
using Path = System.IO.Path;
using System.Windows.Resources;
using System.Collections.Generic;
using Sony.MemoryCardManagementUtility.Common;
using Sony.MemoryCardManagementUtility.MSZ.Main;


namespace Sony.MemoryCardManagementUtility.MSZ.Backup
{
    /// <summary>
    /// Snapshot of one destination row, taken when it is built; later edits to the checkbox or text
    /// box do not change it.
    /// </summary>
    class BackupPath
    {
        public bool IsChecked
        {
            get;
            set;
        }

        public string Path
        {
            get;
            set;
        }

        /// <summary>
        /// An indeterminate (null) checkbox state is read as unchecked.
        /// </summary>
        public BackupPath(CheckBox check, TextBox text)
        {
            this.IsChecked = check.IsChecked.GetValueOrDefault();
            this.Path = text.Text;
        }

        /// <summary>
        /// A row counts only when it is ticked and its text is non-empty; text of spaces still
        /// passes because only the empty string is rejected.
        /// </summary>
        public bool IsValid
        {
            get { return this.IsChecked && this.Path != ""; }
        }
    }

    /// <summary>
    /// Result codes kept as strings so that they can be paired with a message in ErrorSpec.
    /// </summary>
    static class ErrorCode
    {
        public static string TooLongPathError = "1001";
        public static string NotEnoughDiskError = "1002";
        public static string Cancel = "1003";
        public static string Failed = "1004";
        public static string SamePath = "1005";
        public static string PathDependency = "1006";
        public static string BadPath = "1007";
        public static string ApplicationFatalError = "9999";
    }

    /// <summary>
    /// Placeholder texts that setMessageTable overwrites with localized resource strings; the
    /// converters read these fields each time they format a value, so they show whatever text is
    /// current.
    /// </summary>
    static class MessageTable
    {
        public static string BackUpTitle = "***backtitle";
        public static string BackUpDescription = "***desc";
        public static string BackUpDestination = "***dest";
        public static string ReferDir = "***refer";
        public static string StartButton = "***start";
        public static string TotalSize = "***total";
        public static string BackUpConfirmMessage = "***confirm";
        public static string BackUpFinishedMessage = "***finish";
        public static string BackUpFailedMessage = "***failed";
        public static string InfoSearching = "***search";
        public static string InfoNotFound = "***notfound";
        public static string Cancel = "***cancel";
        public static string BackUpDestinationName = "***dest no.{0}";
        public static string Byte = "***Byte";
        public static string Verify = "***verify";
        public static string VerifyFinishedMessage = "***verifyfinish";
        public static string SamePathError = "***Esame";
        public static string PathDependencyError = "***Edepend";
        public static string BadPathError = "***Ebad";
        public static string TooLongPathError = "***Elong";
        public static string NotEnoughDiskError = "***Esize";
        public static string NoDestinationError = "***Enothing";
        public static string BackUpCancelMessage = "***Ecancel";
        public static string DefaultVolumeLabel = "***removable";
    }

    /// <summary>
    /// Pairs a user-facing message with one of the ErrorCode strings.
    /// </summary>
    class ErrorSpec
    {
        public string Message
        {
            get;
            set;
        }

        public string Code
        {
            get;
            set;
        }

        public ErrorSpec(string message, string code)
        {
            this.Message = message;
            this.Code = code;
        }
    }

    /// <summary>
    /// An empty volume label is shown as the localized default label; any other label passes
    /// through unchanged.
    /// </summary>
    class VolumeLabelConverter : Lib.Converter.SimpleConverter<string>
    {
        protected override object Map(string value)
        {
            return (value == "") ? MessageTable.DefaultVolumeLabel : value;
        }
    }

    /// <summary>
    /// Produces text like " (E:)" from the normalized drive name, with a leading space so it can
    /// follow the volume label directly.
    /// </summary>
    class DriveLetterConverter : Lib.Converter.SimpleConverter<string>
    {
        protected override object Map(string value)
        {
            return " (" + DriveName.Normalize(value) + ")";
        }
    }

    class TotalSizeConverter : Lib.Converter.SimpleConverter<DriveInfo>
    {
        protected override object Map(DriveInfo value)
        {
            // Used space is total minus free. For example, 8,000,000,000 total and 2,000,000,000
            // free gives 6,000,000,000 bytes, and integer division by 1024 twice gives 5722 MB,
            // with the fraction dropped.
            long bytes = value.TotalSize - value.TotalFreeSpace;
            return String.Format("{0:#,0}{1}   {2:#,0} MB", bytes, MessageTable.Byte, bytes / 1024 / 1024);
        }
    }
	
	/// <summary>
	/// Typed setting keys under the MSZ sub-path of the local-machine settings root;
	/// showInformation reads the three path and enable pairs as the defaults for the destination
	/// rows.
	/// </summary>
	class Registry
    {
        static SettingPath MSZRoot =
         SettingManager.XMLFileLocalMachineRootPath.SubPath("MSZ");
        public static SettingKey<String> BackUpPath0 =
            MSZRoot.SubKey<String>("BackUpPath0");
        public static SettingKey<String> BackUpPath1 =
            MSZRoot.SubKey<String>("BackUpPath1");
        public static SettingKey<String> BackUpPath2 =
            MSZRoot.SubKey<String>("BackUpPath2");
        public static SettingKey<bool> BackUpEnable0 =
            MSZRoot.SubKey<bool>("BackUpEnable0");
        public static SettingKey<bool> BackUpEnable1 =
            MSZRoot.SubKey<bool>("BackUpEnable1");
        public static SettingKey<bool> BackUpEnable2 =
            MSZRoot.SubKey<bool>("BackUpEnable2");
        public static SettingKey<int> BackUpNumber =
            MSZRoot.SubKey<int>("BackUpNumber");
        public static SettingKey<String> BackUpDate =
            MSZRoot.SubKey<String>("BackUpDate");
        public static SettingKey<bool> PerformanceDebugMode =
            MSZRoot.SubKey<bool>("PerformanceDebugMode");
 
    }

    public partial class Backup : UserControl, Main.IFunctions
    {
        /// <summary>
        /// One dialog instance is reused, so it keeps its last SelectedPath between browse clicks.
        /// </summary>
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;

        public FunctionData functionData { get; set; }
        public DriveList driveList { get; set; }
        
        private void setFunctionData()
        {
            functionData = new FunctionData();
            functionData.title = MessageTable.BackUpTitle;
            functionData.description = MessageTable.BackUpDescription;
        }

        /// <summary>
        /// The drive is switched first, and then DataContext is set to the matching list item so
        /// that the bound converters show that drive's label, letter and size.
        /// </summary>
        public void UpdateControl(string drive)
        {
            ChangeDrive(drive);
            this.DataContext = driveList.GetDriveListItem(drive);
        }

        string sourcePath = "";

        /// <summary>
        /// The order matters: setMessageTable must run before setTextFromMessageTable and
        /// setFunctionData, because both copy MessageTable values at that moment and would
        /// otherwise keep the placeholders.
        /// </summary>
        public Backup()
        {
            InitializeComponent();
            this.setMessageTable();
            this.setTextFromMessageTable();
            this.setFunctionData();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.checkBoxesStatusChanged();
            // Starts with no source drive selected, so showInformation decides the initial enabled
            // state.
            ChangeDrive("");
        }

        /// <summary>
        /// Overwrites every MessageTable field from the satellite resource manager; since the
        /// fields are static, each new Backup instance replaces them for all users of the table.
        /// </summary>
        private void setMessageTable()
        {
            SatelliteLibrary resourceManager = new SatelliteLibrary(global::Sony.MemoryCardManagementUtility.MSZ.SatelliteResource.MSSatelliteResource.ResourceManager, null);
            MessageTable.BackUpTitle = resourceManager.GetMessage("NormalMsg_02_0001_0000");
            MessageTable.BackUpDescription = resourceManager.GetMessage("NormalMsg_02_0001_0001");
            MessageTable.BackUpDestination = resourceManager.GetMessage("NormalMsg_02_0001_0005");
            MessageTable.ReferDir = resourceManager.GetMessage("NormalMsg_02_0001_0006");
            MessageTable.StartButton = resourceManager.GetMessage("NormalMsg_02_FFFF_000D");
            MessageTable.TotalSize = resourceManager.GetMessage("NormalMsg_02_FFFF_000A");
            MessageTable.BackUpConfirmMessage = resourceManager.GetMessage("NormalMsg_02_0001_0008");
            MessageTable.BackUpFinishedMessage = resourceManager.GetMessage("NormalMsg_02_0001_000A");
            MessageTable.BackUpFailedMessage = resourceManager.GetMessage("ErrorMsg_02_0001_0003");
            MessageTable.InfoSearching = resourceManager.GetMessage("NormalMsg_02_FFFF_0000");
            MessageTable.InfoNotFound = resourceManager.GetMessage("NormalMsg_02_FFFF_0000");
            MessageTable.Cancel = resourceManager.GetMessage("NormalMsg_00_0000_000A");
            MessageTable.BackUpDestinationName = resourceManager.GetMessage("NormalMsg_02_0001_000C");
            MessageTable.Byte = resourceManager.GetMessage("NormalMsg_02_FFFF_0005");
            MessageTable.Verify = resourceManager.GetMessage("NormalMsg_02_0001_0007");
            MessageTable.VerifyFinishedMessage = resourceManager.GetMessage("NormalMsg_02_0001_000B");
            MessageTable.SamePathError = resourceManager.GetMessage("ErrorMsg_02_0001_0004");
            MessageTable.PathDependencyError = resourceManager.GetMessage("ErrorMsg_02_0001_0005");
            MessageTable.BadPathError = resourceManager.GetMessage("ErrorMsg_02_0001_0006");
            MessageTable.TooLongPathError = resourceManager.GetMessage("ErrorMsg_02_0001_0000");
            MessageTable.NotEnoughDiskError = resourceManager.GetMessage("ErrorMsg_02_0001_0001");
            MessageTable.NoDestinationError = resourceManager.GetMessage("ErrorMsg_02_0001_0007");
            MessageTable.BackUpCancelMessage = resourceManager.GetMessage("ErrorMsg_02_0001_0002");
            MessageTable.DefaultVolumeLabel = resourceManager.GetMessage("NormalMsg_02_FFFF_0002");
        }

        /// <summary>
        /// Copies the localized text once; the labels do not follow later changes to MessageTable.
        /// </summary>
        private void setTextFromMessageTable()
        {
            labelTitleBackupDestination.Content = MessageTable.BackUpDestination;
            labelTotalSizeTitle.Content = MessageTable.TotalSize;
            checkIsVerifyRequired.Content = MessageTable.Verify;
            buttonReferDir0.Content = MessageTable.ReferDir;
            buttonReferDir1.Content = MessageTable.ReferDir;
            buttonReferDir2.Content = MessageTable.ReferDir;
            buttonStart.Content = MessageTable.StartButton;
        }

        private void referBackUpDir(TextBox textbox)
        {
            // テキストボックスに値がないと前回選択したフォルダに戻らないため
            // テキストボックスに現在のフォルダを初期値とする
            if (textbox.Text != "")
            {
                this.folderBrowserDialog.SelectedPath = textbox.Text;
            }
            // The text box changes only on OK, so a cancelled dialog leaves the current path as it
            // was.
            if (this.folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                textbox.Text = folderBrowserDialog.SelectedPath;
            }
        }

        private void buttonReferDir0_Click(object sender, RoutedEventArgs e)
        {
            this.referBackUpDir(this.textBoxBackUp0);
        }
        private void buttonReferDir1_Click(object sender, RoutedEventArgs e)
        {
            this.referBackUpDir(this.textBoxBackUp1);
        }
        private void buttonReferDir2_Click(object sender, RoutedEventArgs e)
        {
            this.referBackUpDir(this.textBoxBackUp2);
        }

        private void reflectCheck(CheckBox check, params Control[] inputs)
        {
            foreach (Control input in inputs)
            {
                // An input is usable only when its checkbox is both enabled and ticked, so
                // disabling the checkbox also disables its text box and browse button.
                input.IsEnabled = check.IsEnabled && check.IsChecked.GetValueOrDefault();
            }
        }

        // チェックボックスの状態でテキストボックス・参照ボタンの有効・無効の制御を行う
        private void checkBoxesStatusChanged()
        {
            this.reflectCheck(this.checkBoxBackUp0, this.textBoxBackUp0, this.buttonReferDir0);
            this.reflectCheck(this.checkBoxBackUp1, this.textBoxBackUp1, this.buttonReferDir1);
            this.reflectCheck(this.checkBoxBackUp2, this.textBoxBackUp2, this.buttonReferDir2);
        }

        // XAMLにリンクさせるためのもの
        private void checkBoxesStatusChanged(object sender, RoutedEventArgs e)
        {
            this.checkBoxesStatusChanged();
        }

        // XAMLにリンクさせるためのもの
        private void checkBoxesStatusChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.checkBoxesStatusChanged();
        }

        /// <summary>
        /// All three rows are returned, ticked or not; each row's IsValid says whether it should be
        /// used.
        /// </summary>
        private IEnumerable<BackupPath> getAllBackupPaths()
        {
            return new BackupPath[]{
                new BackupPath(checkBoxBackUp0, textBoxBackUp0),
                new BackupPath(checkBoxBackUp1, textBoxBackUp1),
                new BackupPath(checkBoxBackUp2, textBoxBackUp2),
            };
        }

        private bool isVerifyRequired()
        {
            return this.checkIsVerifyRequired.IsChecked.GetValueOrDefault();
        }

        /// <summary>
        /// The helper receives the current source path, the verify flag and fresh row snapshots,
        /// and runs with the containing window as its owner.
        /// </summary>
        private void buttonStart_Click(object sender, RoutedEventArgs e)
        {
            BackupHelper backup = new BackupHelper(sourcePath, isVerifyRequired(), getAllBackupPaths());
            backup.Run(Window.GetWindow(this));
        }
		
		/// <summary>
		/// Every drive change normalizes the name and then fully reloads what is shown.
		/// </summary>
		public void ChangeDrive(string s)
        {
            this.sourcePath = DriveName.Normalize(s);
            this.showInformation();
        }

        /// <summary>
        /// Only the root of the source path is used, for example "E:\" from "E:\Folder". The
        /// DriveInfo constructor throws on an invalid root, and showInformation catches this.
        /// </summary>
        private DriveInfo getSourceDriveInfo()
        {
            return new DriveInfo(Path.GetPathRoot(sourcePath));
        }

        /// <summary>
        /// The empty check short-circuits, so no DriveInfo is built when no drive is set.
        /// </summary>
        private bool isShowableDrive()
        {
            return sourcePath != "" && getSourceDriveInfo().IsReady;
        }
		
		/// <summary>
		/// Each call reloads the rows from settings and replaces anything typed since the last
		/// load. The controls are disabled when the drive is missing or not ready, or when any step
		/// throws.
		/// </summary>
		private void showInformation()
        {
            bool disabled = false;
            try
            {
                if (!isShowableDrive())
                {
                    disabled = true;
                }
                else
                {
                    // レジストリから情報をコントロール類に書く
                    checkBoxBackUp0.IsChecked = SettingManager.GetValueDefault(Registry.BackUpEnable0, true);
                    checkBoxBackUp1.IsChecked = SettingManager.GetValueDefault(Registry.BackUpEnable1, true);
                    checkBoxBackUp2.IsChecked = SettingManager.GetValueDefault(Registry.BackUpEnable2, true);
                    // Paths default to empty and enable flags default to true, so on first use all
                    // three rows are ticked but have no folder, which makes them invalid until a
                    // path is entered.
                    textBoxBackUp0.Text = SettingManager.GetValueDefault(Registry.BackUpPath0, "");
                    textBoxBackUp1.Text = SettingManager.GetValueDefault(Registry.BackUpPath1, "");
                    textBoxBackUp2.Text = SettingManager.GetValueDefault(Registry.BackUpPath2, "");
                    enableControls(true);
                }
                // Runs on both branches so that the text boxes and browse buttons match the
                // checkboxes that were just loaded.
                this.checkBoxesStatusChanged();
            }
            catch (Exception exception)
            {
                // Exceptions are logged rather than shown, and the page falls back to its disabled
                // state.
                disabled = true;
                SxSDebugLog.WriteLine(exception.ToString());
            }
            if (disabled)
            {
                enableControls(false);
            }
        }

        /// <summary>
        /// Only the checkboxes, the verify option and Start are switched here; the text boxes and
        /// browse buttons follow their checkboxes through reflectCheck.
        /// </summary>
        private void enableControls(bool isEnable)
        {
            Control[] controls = new Control[] {
                    this.checkIsVerifyRequired, this.buttonStart,
                    this.checkBoxBackUp0, this.checkBoxBackUp1,
                    this.checkBoxBackUp2 };

            foreach (Control control in controls)
            {
                control.IsEnabled = isEnable;
            }
        }
    }
}
