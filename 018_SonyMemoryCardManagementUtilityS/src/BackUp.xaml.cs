/*
 * Drives the backup panel for a selected card, whose source path, device name, three destination
 * folders, newest creation time and total size are loaded and shown in the panel. UpdateControl
 * resets two progress flags and calls initBackUpControl, which reloads drive info and destination
 * paths, then starts a background updateDriveData task. Each task carries a token object; the task
 * writes its result only if its token is still the current updaterId, so a drive switch discards a
 * stale search. Window activation or a visibility change re-runs initialization, and deactivation
 * cancels the running search. Start gathers the destination checkboxes and paths into a
 * BackupContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;


using Sony.MemoryCardManagementUtility.SxS.Main;
using Sony.MemoryCardManagementUtility.Common;
using Sony.MemoryCardManagementUtility.Lib;
using Sony.MemoryCardManagementUtility.ProUI;

namespace Sony.MemoryCardManagementUtility.SxS.BackUp
{
    /// <summary>
    /// Interaction logic for BackUp.xaml
    /// </summary>
    public partial class BackUp : UserControl, IFunctions
    {
        /// <summary>
        /// Kept for the life of the control, so a browse dialog opens at the folder last picked.
        /// </summary>
        System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        RegisteredDriveInfo driveinfo;
        /// <summary>
        /// Searches the source for its newest creation time; replaced each time the drive info is
        /// reloaded, and cancelled on deactivation.
        /// </summary>
        SxSDriveInfo newestfinder = null;
        /// <summary>
        /// Guards updaterId, which both the UI thread and the background search task read or write.
        /// </summary>
        object updaterLock = new object();
        /// <summary>
        /// Token of the search whose result may still be shown; a search compares its own token
        /// against it before writing labels.
        /// </summary>
        object updaterId;
        /// <summary>
        /// A bare colon marks "no drive selected"; updateMutableInfo checks for it and does
        /// nothing.
        /// </summary>
        const string WrongSourcePath = ":";
        string sourcePath = WrongSourcePath;
        /// <summary>
        /// True once drive info and destination paths are loaded for the current source;
        /// UpdateControl clears it so the next initialization reloads them.
        /// </summary>
        bool isUpdatedSource = false;
        /// <summary>
        /// True only after a search finished while active and completed; while false, each
        /// initialization starts a new search.
        /// </summary>
        bool isSearchFinished = false;

        bool isActive
        {
            get
            {
                // Stays false if the dispatcher call throws, so a failure counts as inactive and
                // no search runs.
                var result = false;
                try
                {
                    Invoker.Invoke(this.Dispatcher, false, () => result = Application.Current.MainWindow.IsActive && this.IsVisible);
                }
                catch (Exception e)
                {
                    SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                }
                return result;
            }
        }


        public BackUp()
        {
            InitializeComponent();

            folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();

            // The message table must be filled first, because the next two calls read its titles
            // and labels.
            setMessageTable();
            setFunctionData();
            setTextFromMessageTable();
            // Runs with no drive: sourcePath is still the colon sentinel, so the labels end up
            // showing the "not found" text.
            initBackUpControl("");
            Application.Current.MainWindow.Activated += (sender, e) => changeActivity();
            Application.Current.MainWindow.Deactivated += (sender, e) => changeActivity();
            Sony.MemoryCardManagementUtility.SxS.Main.Main.EditMediaInformationEvent += editMediaInformationEvent;

            SxSDebugLog.WriteLine("BackUp Control created");
        }

        /// <summary>
        /// Any media information edit refreshes the displayed device name; both arguments are
        /// ignored.
        /// </summary>
        private void editMediaInformationEvent(string unknown1, string unknown2)
        {
            updateMutableInfo();
        }

        void setTextFromMessageTable()
        {
            labelTitleBackupDestination.Content = MessageTable.BackUpDestination;
            checkBoxVerify.Content = MessageTable.IsVerifyNeeded;
            foreach(var button in new[] { buttonReferDir0, buttonReferDir1, buttonReferDir2 })
            {
                button.Content = MessageTable.ReferDir;
            }
            labelCreationDateTitle.Content = MessageTable.CreationDate;
            labelTotalSizeTitle.Content = MessageTable.TotalSize;
            buttonStart.Content = MessageTable.StartButton;
            // Stored settings seed the checkboxes; with nothing stored, verification starts off
            // and all three destinations start on.
            checkBoxVerify.IsChecked = SettingManager.GetValueDefault(Registry.IsVerifyRequired, false);
            checkBoxBackUp0.IsChecked = SettingManager.GetValueDefault(Registry.IsBackUpDestinationEnabled0, true);
            checkBoxBackUp1.IsChecked = SettingManager.GetValueDefault(Registry.IsBackUpDestinationEnabled1, true);
            checkBoxBackUp2.IsChecked = SettingManager.GetValueDefault(Registry.IsBackUpDestinationEnabled2, true);
        }

        void setMessageTable()
        {
            SatelliteLibrary lib = Sony.MemoryCardManagementUtility.SxS.Main.Main.SatelliteMessage;
            MessageTable.ApplicationTitle = lib.GetMessage("NormalMsg_00_0000_0000");
            MessageTable.BackUpTitle = lib.GetMessage("NormalMsg_01_0001_0000");
            MessageTable.BackUpDescription = lib.GetMessage("NormalMsg_01_0001_0002");
            MessageTable.BackUpDestination = lib.GetMessage("NormalMsg_01_0001_0005");
            MessageTable.IsVerifyNeeded = lib.GetMessage("NormalMsg_01_0001_0007");
            MessageTable.ReferDir = lib.GetMessage("NormalMsg_01_0001_0006");
            MessageTable.StartButton = lib.GetMessage("NormalMsg_01_0001_0008");
            MessageTable.CreationDate = lib.GetMessage("NormalMsg_01_0001_0003");
            MessageTable.TotalSize = lib.GetMessage("NormalMsg_01_0001_0004");
            MessageTable.BackUpConfirmMessage = lib.GetMessage("NormalMsg_01_0001_0009");
            MessageTable.BackUpFinishedMessage = lib.GetMessage("NormalMsg_01_0001_000B");
            MessageTable.BackUpFailedMessage = lib.GetMessage("ErrorMsg_01_0001_0003");
            MessageTable.DateTimeFormatter = (datetime) => lib.GetDateString(datetime);
            MessageTable.Cancel = lib.GetMessage("NormalMsg_00_0000_000A");
            // Searching and not-found both show a dash, so a running search looks the same as no
            // data.
            MessageTable.InfoNotFound = "-";
            MessageTable.InfoSearching = MessageTable.InfoNotFound;
            MessageTable.BackUpDestination0 = lib.GetMessage("NormalMsg_01_FFFF_000B");
            MessageTable.BackUpDestination1 = lib.GetMessage("NormalMsg_01_FFFF_000C");
            MessageTable.BackUpDestination2 = lib.GetMessage("NormalMsg_01_FFFF_000D");
            MessageTable.SamePathError = lib.GetMessage("ErrorMsg_01_0001_0004");
            MessageTable.PathDependencyError = lib.GetMessage("ErrorMsg_01_0001_0005");
            MessageTable.BadPathError = lib.GetMessage("ErrorMsg_01_0001_0006");
            MessageTable.TooLongPathError = lib.GetMessage("ErrorMsg_01_0001_0000");
            MessageTable.NotEnoughDiskError = lib.GetMessage("ErrorMsg_01_0001_0001");
            MessageTable.NoDestinationError = lib.GetMessage("ErrorMsg_01_FFFF_0007");
            MessageTable.BackUpCancelMessage = lib.GetMessage("ErrorMsg_01_0001_0002");
            MessageTable.NothingToDo = lib.GetMessage("ErrorMsg_01_0001_0007");
            MessageTable.VerifyFinishedMessage = lib.GetMessage("NormalMsg_01_0001_000C");
        }

        public FunctionData functionData { get; set; }
        public DriveList driveList { get; set; }

        /// <summary>
        /// Updates the control.
        /// </summary>
        /// <param name="drive">drive name equals to DeviceObject in Device Manager.</param>
        public bool UpdateControl(string drive)
        {
            // Both flags are cleared so initBackUpControl reloads drive info and restarts the
            // search for the new drive.
            isUpdatedSource = false;
            isSearchFinished = false;
            
            // An empty drive name selects the colon sentinel rather than a converted path.
            if (drive == "")
            {
                sourcePath = WrongSourcePath;
            }
            else
            {
                sourcePath = SxSDriveInfo.ConvertDriveString(drive);
            }

            Invoker.Invoke(Dispatcher, false, () =>
            {
                labelNormalCreationDate.Content = MessageTable.InfoSearching;
                labelNormalTotalSize.Content = MessageTable.InfoSearching;
            });

            initBackUpControl(drive);
            // Returns true on every path.
            return true;
        }

        void setFunctionData()
        {
            this.functionData = new FunctionData();
            this.functionData.title = MessageTable.BackUpTitle;
            this.functionData.description = MessageTable.BackUpDescription;
        }

        void setControlsEnable(bool isEnable)
        {
            foreach (var control in new Control[] { 
                buttonStart, checkBoxVerify,
                checkBoxBackUp0, checkBoxBackUp1, checkBoxBackUp2 })
            {
                control.IsEnabled = isEnable;
            }
        }

        /// <summary>
        /// Runs on a worker task and queries the source only while the window is active; otherwise
        /// the search counts as unsuccessful, so the next activation searches again.
        /// </summary>
        void updateDriveData(object id)
        {
            try
            {
                var isSearchSuccess = true;
                // Kept in a local, so a finder swapped in by a later initialization does not
                // change this run midway.
                var finder = newestfinder;
                var newestdate = default(DateTime?);
                var size = default(long?);
                if (isActive)
                {
                    size = Lib.Backup.Utility.GetRequiredSize(sourcePath);
                    if (!size.HasValue)
                    {
                        SxSDebugLog.WriteLine("cannot get required size");
                    }
                    newestdate = finder.NewestTime;
                }
                else
                {
                    isSearchSuccess = false;
                }

                var newesttext = newestdate.HasValue ? MessageTable.GetDateString(newestdate.Value) : MessageTable.InfoNotFound;
                // Bytes become whole megabytes by integer division: 3,221,225,472 bytes gives 3072
                // and shows as "3,072 MB", with any remainder dropped.
                var sizetext = size.HasValue ? string.Format("{0:#,0} MB", size.Value / 1024 / 1024) : MessageTable.InfoNotFound;
                // A finder whose search did not complete, for instance after being cancelled,
                // leaves the flag false so the search reruns.
                isSearchSuccess = isSearchSuccess && finder.IsSearchCompleted;
                
                lock (updaterLock)
                {
                    // A newer initialization replaced the token, so this result belongs to an
                    // earlier drive or search and is dropped.
                    if (this.updaterId != id)
                    {
                        SxSDebugLog.WriteLine("drive switch while searching");
                        return;
                    }
                    Invoker.Invoke(Dispatcher, true, () =>
                    {                        
                        labelNormalCreationDate.Content = newesttext;
                        labelNormalTotalSize.Content = sizetext;

                        this.isSearchFinished = isSearchSuccess;
                    }); 
                }
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
            }
        }

        /// <summary>
        /// Rebuilds drive info from a device path formed by prefixing the normalized source with
        /// \\.\ and updates only the name label.
        /// </summary>
        void updateMutableInfo()
        {
            if (sourcePath == WrongSourcePath)
            {
                return;
            }

            driveinfo = new RegisteredDriveInfo(@"\\.\" + DriveName.Normalize(sourcePath), driveList);

            Invoker.Invoke(Dispatcher, false, () =>
            {
                textTitleSxSName.Text = driveinfo.DeviceName;
            });
        }

        /// <summary>
        /// Two stages controlled by the flags: loading drive info and destinations when the source
        /// changed, and starting a search when no completed result exists.
        /// </summary>
        void initBackUpControl(String driveNameFromMain)
        {
            try
            {
                if (!isUpdatedSource)
                {
                    driveinfo = new RegisteredDriveInfo(driveNameFromMain, driveList);
                    newestfinder = new SxSDriveInfo(sourcePath);

                    var paths = driveinfo.ArchivePath;
                    // Pads the path list to three entries so indexes 0 to 2 below are valid; with
                    // one stored path, two empty strings are added.
                    while(paths.Count < 3)
                    {
                        paths.Add("");
                    }
                    Invoker.Invoke(Dispatcher, false, () =>
                    {
                        textBoxBackUp0.Text = paths[0];
                        textBoxBackUp1.Text = paths[1];
                        textBoxBackUp2.Text = paths[2];

                        textTitleSxSName.Text = driveinfo.DeviceName;
                    });

                    this.isUpdatedSource = true;
                }
                
                if (!isSearchFinished)
                {
                    if (driveinfo.IsAvailable)
                    { 
                        setControlsEnable(true);
                        // A fresh token is installed before the task starts, so any older task
                        // still running will find a mismatch and discard its result.
                        var nextUpdaterId = new object();
                        lock (updaterLock)
                        {
                            this.updaterId = nextUpdaterId;
                        }
                        Task.Factory.StartNew(() => updateDriveData(nextUpdaterId));
                    }
                    else
                    {
                        // Replacing the token here also silences any search still running for a
                        // previous drive.
                        lock (updaterLock)
                        {
                            this.updaterId = new object();
                        }
                        Invoker.Invoke(Dispatcher, false, () =>
                        {
                            labelNormalCreationDate.Content = MessageTable.InfoNotFound;
                            labelNormalTotalSize.Content = MessageTable.InfoNotFound;
                            setControlsEnable(false);
                        });
                    }
                }
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
            }
        }

        /// <summary>
        /// Seeds the dialog with the box's current folder when present and changes the box only
        /// when the user confirms with OK.
        /// </summary>
        void referBackUpDir(TextBox textbox)
        {
            if (textbox.Text != "")
            {
                folderBrowserDialog.SelectedPath = textbox.Text;
            }
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                textbox.Text = folderBrowserDialog.SelectedPath;
            }
        }

        void buttonReferDir0_Click(object sender, RoutedEventArgs e)
        {
            referBackUpDir(textBoxBackUp0);
        }

        void buttonReferDir1_Click(object sender, RoutedEventArgs e)
        {
            referBackUpDir(textBoxBackUp1);
        }

        void buttonReferDir2_Click(object sender, RoutedEventArgs e)
        {
            referBackUpDir(textBoxBackUp2);
        }

        /// <summary>
        /// Accepts 0, 1 or 2; any other index throws because the array holds exactly three
        /// destination names.
        /// </summary>
        static public String getMessagePath(int numberFromZero)
        {
            var messages = new[] { MessageTable.BackUpDestination0, MessageTable.BackUpDestination1, MessageTable.BackUpDestination2 };
            return messages[numberFromZero];
        }
          
        List<BackupDestinationControl> getBackupDestinationControls()
        {
            return new List<BackupDestinationControl> {
                        new BackupDestinationControl(textBoxBackUp0, checkBoxBackUp0),
                        new BackupDestinationControl(textBoxBackUp1, checkBoxBackUp1),
                        new BackupDestinationControl(textBoxBackUp2, checkBoxBackUp2) };
        }

        List<BackupDestinationStatus> getBackupDestinationStatuses()
        {
            return new List<BackupDestinationStatus>(getBackupDestinationControls().Select(x => x.GetStatus()));
        }

        void buttonStart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Snapshot of each destination's checkbox and path at the moment Start is clicked.
                var context = new BackupContext(sourcePath, getBackupDestinationStatuses());
                context.IsVerifyRequired = checkBoxVerify.IsChecked.GetValueOrDefault();
                context.Driveinfo = driveinfo;
                context.Owner = Window.GetWindow(this);
                context.StartBackUp();
            }
            catch (Exception exception)
            {
                var confirmMessageFormat = MessageTable.BackUpFailedMessage;
                // The failure text is formatted with all three destination names, whichever
                // destination caused the error.
                var confirmMessage = string.Format(confirmMessageFormat, getMessagePath(0), getMessagePath(1), getMessagePath(2));
                SxSDebugLog.WriteLine(exception.ToString(), exception.GetType().ToString());
                SxSErrorMessageBox.Show(MessageTable.BackUpTitle, confirmMessage, ErrorCode.Failed);
            }
        }

        /// <summary>
        /// Each input is enabled only when its checkbox is both enabled and checked; an
        /// indeterminate checkbox counts as unchecked.
        /// </summary>
        void reflectCheck(CheckBox check, params Control[] inputs)
        {
            foreach(var input in inputs)
            {
                input.IsEnabled = check.IsEnabled && check.IsChecked.GetValueOrDefault();
            }
        }

        void checkBoxesStatusChanged()
        {
            reflectCheck(checkBoxBackUp0, textBoxBackUp0, buttonReferDir0);
            reflectCheck(checkBoxBackUp1, textBoxBackUp1, buttonReferDir1);
            reflectCheck(checkBoxBackUp2, textBoxBackUp2, buttonReferDir2);
        }

         /// <summary>
         /// Overload with the routed-event handler signature; it only forwards to the shared
         /// refresh.
         /// </summary>
         void checkBoxesStatusChanged(object sender, RoutedEventArgs e)
        {
             checkBoxesStatusChanged();
        }

         /// <summary>
         /// Overload with the dependency-property-changed signature; it forwards to the same shared
         /// refresh.
         /// </summary>
         void checkBoxesStatusChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            checkBoxesStatusChanged();
        }

        void DebugCancel_Click(object sender, RoutedEventArgs e)
        {
            newestfinder.Cancel();
        }

        /// <summary>
        /// On activation the source path is converted back to a drive name and reinitialized, which
        /// resumes any unfinished search; on deactivation the current search is cancelled.
        /// </summary>
        void changeActivity()
        {
            try
            {
                if (isActive)
                {
                    initBackUpControl(SxSDriveInfo.ConvertReverseDriveString(sourcePath));
                }
                else if (newestfinder != null)
                {
                    newestfinder.Cancel();
                }
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
            }
        }

        /// <summary>
        /// Becoming hidden or shown changes isActive, so this runs the same activation check as
        /// window activation.
        /// </summary>
        void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            changeActivity();
        }
    }
}
