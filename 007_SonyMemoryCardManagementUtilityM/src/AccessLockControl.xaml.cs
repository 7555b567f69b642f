/*
 * Shows the access-lock state of the selected memory card drive and lets the user toggle it.
 * AccessLock first fills the shared static MessageTable from satellite resources. It then reads
 * the drive's lock mode through AccessLockModeWrapper to set the status label and the single
 * action button. A click hands the current DriveListItem to AccessLockHelper, which picks the
 * opposite target mode, asks for a password through AccessLockEnableWindow when locking, writes
 * the mode to the card and reports the result; the control then refreshes. MessageTable and
 * ErrorCode hold the texts and codes that every dialog in this namespace reads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Sony.MemoryCardManagementUtility.Common;
using Sony.MemoryCardManagementUtility.MSZ.Main;

namespace Sony.MemoryCardManagementUtility.MSZ.AccessLock
{
    /// <summary>
    /// AccessLockControl.xaml の相互作用ロジック
    /// </summary>
    public partial class AccessLock : UserControl, IFunctions
    {
        /// <summary>
        /// Built from MessageTable, so it holds the resource texts only after setMessageTable has
        /// run.
        /// </summary>
        public FunctionData functionData { get; set; }
        /// <summary>
        /// Nothing here assigns it, so it stays null until the host sets it. Until then any lookup
        /// for a non-empty drive throws, and showInformation turns that into the invalid display.
        /// </summary>
        public DriveList driveList { get; set; }

        /// <summary>
        /// Reads Button and Description, so it must run after setMessageTable, as the constructor
        /// orders it.
        /// </summary>
        private void setFunctionData()
        {
            functionData = new FunctionData();
            functionData.title = MessageTable.Button;
            functionData.description = MessageTable.Description;
        }

        /// <summary>
        /// IFunctions entry point for a drive change; it does exactly what ChangeDrive does.
        /// </summary>
        public void UpdateControl(string drive)
        {
            ChangeDrive(drive);
        }

        private string drive;
        private AccessLockModeWrapper mode = AccessLockModeWrapper.FromLockMode(AccessLockModeWrapper.LockMode.Unlocked);

        /// <summary>
        /// The order matters: setMessageTable fills the static table that setTextFromMessageTable
        /// and setFunctionData both read. ChangeDrive("") then shows the invalid state without
        /// touching driveList, which the caller can only set after construction.
        /// </summary>
        public AccessLock()
        {
            InitializeComponent();
            
            setMessageTable();
            setTextFromMessageTable();
            setFunctionData();
            
            ChangeDrive("");
        }

        /// <summary>
        /// Replaces every MessageTable initial value with a localized string; Button and Title use
        /// the same key. Because MessageTable is static, AccessLockEnableWindow and RetryWindow
        /// show these texts only once some AccessLock has been constructed.
        /// </summary>
        private void setMessageTable()
        {
            SatelliteLibrary msgTable = new SatelliteLibrary(
                 Sony.MemoryCardManagementUtility.MSZ.SatelliteResource.MSSatelliteResource.ResourceManager, null);

            MessageTable.Button = msgTable.GetMessage("NormalMsg_02_0003_0000");
            MessageTable.Title = msgTable.GetMessage("NormalMsg_02_0003_0000");
            MessageTable.Description = msgTable.GetMessage("NormalMsg_02_0003_0001");

            MessageTable.UnLockedText = msgTable.GetMessage("NormalMsg_02_0003_0004");
            MessageTable.TemporaryUnLockedText = msgTable.GetMessage("NormalMsg_02_0003_0003");

            MessageTable.LockButtonText = msgTable.GetMessage("NormalMsg_02_0003_0007");
            MessageTable.UnLockButtonText = msgTable.GetMessage("NormalMsg_02_0003_0008");

            MessageTable.UsageText = msgTable.GetMessage("NormalMsg_02_0003_0002");
            MessageTable.NotifyURLText = msgTable.GetMessage("NormalMsg_02_0003_0012");
            MessageTable.URLText = msgTable.GetMessage("NormalMsg_02_0003_0013");

            MessageTable.DifferentPasswordsMessage = msgTable.GetMessage("ErrorMsg_02_0003_0004");
            MessageTable.TooLongPasswordMessage = msgTable.GetMessage("ErrorMsg_02_0003_0002");
            MessageTable.InvalidCharPasswordMessage = msgTable.GetMessage("ErrorMsg_02_0003_0003");
            MessageTable.RetryText = msgTable.GetMessage("NormalMsg_02_FFFF_000F");
            MessageTable.PasswordText = msgTable.GetMessage("NormalMsg_02_FFFF_000C");
            MessageTable.PasswordAgainText = msgTable.GetMessage("NormalMsg_02_0003_000C");
            MessageTable.WarningText = msgTable.GetMessage("NormalMsg_02_0003_0005");

            MessageTable.OK = msgTable.GetMessage("NormalMsg_00_0000_0009");
            MessageTable.Cancel = msgTable.GetMessage("NormalMsg_00_0000_000A");

            MessageTable.LockSuccessMessage = msgTable.GetMessage("NormalMsg_02_0003_000E");
            MessageTable.UnlockSuccessMessage = msgTable.GetMessage("NormalMsg_02_0003_0011");
            MessageTable.LockFailedMessage = msgTable.GetMessage("ErrorMsg_02_0003_0001");
            MessageTable.UnlockFailedMessage = msgTable.GetMessage("ErrorMsg_02_0003_0000");
            MessageTable.InvalidLockModeText = msgTable.GetMessage("NormalMsg_02_FFFF_0000");

            MessageTable.ErrorCodeFormat = msgTable.GetMessage("ErrorMsg_02_FFFF_0000");
        }

        private void setTextFromMessageTable()
        {
            textUsage.Text = MessageTable.UsageText;
            textURLNotify.Text = MessageTable.NotifyURLText;
            // The Uri constructor throws UriFormatException when URLText is not an absolute URI,
            // and nothing here catches it, so construction of the control would fail.
            hyperURL.NavigateUri = new Uri(MessageTable.URLText);
            textURLInner.Text = MessageTable.URLText;
        }

        /// <summary>
        /// Stores the normalized name and redraws; an empty name leads to the invalid display.
        /// </summary>
        public void ChangeDrive(string drive)
        {
            this.drive = DriveName.Normalize(drive);
            showInformation();
        }
        
        /// <summary>
        /// Looks the item up by device path: the normalized name prefixed with \\.\, so a name "E:"
        /// would become \\.\E:.
        /// </summary>
        private DriveListItem getDriveListItem()
        {
            return driveList.GetDriveListItem(@"\\.\" + drive);
        }

        /// <summary>
        /// Converts the item's raw library mode and status into a LockMode through
        /// AccessLockModeWrapper.Mode.
        /// </summary>
        private AccessLockModeWrapper.LockMode getCurrentMode()
        {
            DriveListItem dli = getDriveListItem();
            return AccessLockModeWrapper.
                FromAccessLib(dli.AccessLockMode, dli.AccessLockStatus).Mode;
        }
        
        /// <summary>
        /// Only two states enable the button: TemporaryUnlocked offers unlocking and Unlocked
        /// offers locking. An empty drive, a Locked card or any exception during lookup all set
        /// isInvalid, which writes the same text to label and button and disables the button.
        /// getCurrentMode runs again in each branch, so one refresh can look the item up twice.
        /// </summary>
        private void showInformation()
        {
            bool isInvalid = false;
            try
            {
                if (drive == "")
                {
                    isInvalid = true;
                }
                else if (getCurrentMode() == AccessLockModeWrapper.LockMode.TemporaryUnlocked)
                {
                    labelStatus.Content = MessageTable.TemporaryUnLockedText;
                    buttonStart.Content = MessageTable.UnLockButtonText;
                    enableControls(true);
                }
                else if (getCurrentMode() == AccessLockModeWrapper.LockMode.Unlocked)
                {
                    labelStatus.Content = MessageTable.UnLockedText;
                    buttonStart.Content = MessageTable.LockButtonText;
                    enableControls(true);
                }
                else
                {
                    isInvalid = true;
                }
            }
            catch(Exception ex)
            {
                SxSDebugLog.WriteLine(ex.ToString());
                isInvalid = true;
            }

            if (isInvalid)
            {
                labelStatus.Content = MessageTable.InvalidLockModeText;
                buttonStart.Content = MessageTable.InvalidLockModeText;
                enableControls(false);
            }
        }

        /// <summary>
        /// buttonStart is the only entry in the array, so this just toggles the action button.
        /// </summary>
        private void enableControls(bool isEnable)
        {
            foreach (Control control in new Control[] { 
                buttonStart })
            {
                control.IsEnabled = isEnable;
            }
        }
        
        /// <summary>
        /// The helper reads the lock mode when it is built, and Run blocks on modal dialogs.
        /// showInformation afterwards shows the mode the drive item reports after the change, or
        /// the invalid state if the lookup throws.
        /// </summary>
        private void buttonStart_Click(object sender, RoutedEventArgs e)
        {
            AccessLockHelper helper = new AccessLockHelper(getDriveListItem(),
                Window.GetWindow(this));
            helper.Run();
            showInformation();
        }

        /// <summary>
        /// Hands the link's absolute URI to Process.Start; any failure is only written to the debug
        /// log.
        /// </summary>
        private void hyperURL_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine(ex.ToString(), ex.GetType().ToString());
            }
        }
    }

    /// <summary>
    /// Performs one toggle of a card's access lock for a single DriveListItem. Build a new instance
    /// per click, because the target mode is fixed at construction.
    /// </summary>
    internal class AccessLockHelper
    {
        private DriveListItem drive;
        private Window owner;
        private AccessLockModeWrapper.LockMode newMode;
        
        /// <summary>
        /// The target is the opposite of the current state: Unlocked goes to TemporaryUnlocked,
        /// while TemporaryUnlocked or Locked both go to Unlocked.
        /// </summary>
        public AccessLockHelper(DriveListItem drive, Window owner)
        {
            this.drive = drive;
            this.owner = owner;
            this.newMode = AccessLockModeWrapper.
                FromAccessLib(drive.AccessLockMode, drive.AccessLockStatus).
                Mode == AccessLockModeWrapper.LockMode.Unlocked ?
                AccessLockModeWrapper.LockMode.TemporaryUnlocked :
                AccessLockModeWrapper.LockMode.Unlocked;
        }

        private AccessLockModeWrapper.LockMode getNewMode()
        {
            return newMode;
        }

        /// <summary>
        /// Any target other than Unlocked counts as a lock attempt. For example, an Unlocked card
        /// gets the target TemporaryUnlocked, so a failure gives LockFailedMessage here and code
        /// 5201 from getFailureCode.
        /// </summary>
        private string getFailureMessage()
        {
            return getNewMode() !=
                AccessLockModeWrapper.LockMode.Unlocked ? 
                MessageTable.LockFailedMessage :
                MessageTable.UnlockFailedMessage;
        }

        private string getFailureCode()
        {
            return getNewMode() != 
                AccessLockModeWrapper.LockMode.Unlocked ?
                ErrorCode.LockFailure :
                ErrorCode.UnlockFailure;
        }
                
        /// <summary>
        /// Writes the mode through the DriveListItem and returns false if the call is rejected or
        /// throws; exceptions are logged. DriveChecker.Locked stays true for the whole call, and
        /// the finally block clears it even on an exception. Only on success does it store the new
        /// MediaInformation and, unless unlocking, the password.
        /// </summary>
        private bool setAccessMode(AccessLockModeWrapper.LockMode mode, string password)
        {
            bool isSucceeded = false;

            try
            {
                DriveChecker.Locked = true;
                MSZAccess.MediaInformation mediaInfo = new MSZAccess.MediaInformation();
                if (drive.ChangeAccessLockMode(
                    AccessLockModeWrapper.FromLockMode(mode).AccessLibMode, 
                    mediaInfo, password))
                {
                    // When unlocking, the stored password is left unchanged.
                    if (mode != AccessLockModeWrapper.LockMode.Unlocked)
                        drive.Password = password;
                    drive.MediaInformationInstance = mediaInfo;
                    isSucceeded = true;
                }
            }
            catch(Exception ex)
            {
                SxSDebugLog.WriteLine(ex.ToString(), ex.GetType().ToString());
            }
            finally
            {
                DriveChecker.Locked = false;
            }

            return isSucceeded;            
        }

        /// <summary>
        /// An Unlocked target writes Unlocked with an empty password. A TemporaryUnlocked target
        /// asks for a password and writes Locked, which FromLockMode maps to AL_ON with AL_LOCK. On
        /// failure all media are rechecked before the error box, whose message and code follow the
        /// target.
        /// </summary>
        public void Run()
        {
            bool isSucceeded = false;

            try
            {
                if (getNewMode() == AccessLockModeWrapper.LockMode.Unlocked)
                {
                    isSucceeded = setAccessMode(AccessLockModeWrapper.LockMode.Unlocked, "");
                    if (isSucceeded)
                    {
                        SxSMessageBox.Show(MessageTable.Title, MessageTable.UnlockSuccessMessage,
                            SxSMessageBox.SxSMessageBoxButton.OK, SxSMessageBox.SxSMessageIcon.None);
                    }
                }
                else if (getNewMode() == AccessLockModeWrapper.LockMode.TemporaryUnlocked)
                {
                    AccessLockEnableWindow window = new AccessLockEnableWindow();
                    window.Owner = owner;
                    // ShowDialog blocks until the window closes; Password is non-null only when
                    // the entered password passed every check.
                    window.ShowDialog();
                    if (window.Password != null)
                    {
                        isSucceeded = setAccessMode(AccessLockModeWrapper.LockMode.Locked, window.Password);
                        if (isSucceeded)
                        {
                            SxSMessageBox.Show(MessageTable.Title, MessageTable.LockSuccessMessage,
                                SxSMessageBox.SxSMessageBoxButton.OK, SxSMessageBox.SxSMessageIcon.None);
                        }
                    }
                    else
                    {
                        // A cancelled dialog is not an error, so nothing is written to the card
                        // and no failure message appears.
                        isSucceeded = true;
                    }
                }
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine(ex.ToString(), ex.GetType().ToString());
            }

            if (!isSucceeded)
            {
                AbstractDriveCheck.ReCheckAllMedia();
                SxSErrorMessageBox.Show(MessageTable.Title, getFailureMessage(), getFailureCode());
            }
        }     
    }

    /// <summary>
    /// Converts between the access library's mode/status pair and the three-value LockMode used by
    /// the UI.
    /// </summary>
    internal class AccessLockModeWrapper
    {
        private MSZAccess.AccessLockMode mode;
        private MSZAccess.AccessLockStatus status;
        public enum LockMode { Unlocked, TemporaryUnlocked, Locked };

        public static AccessLockModeWrapper FromAccessLib(MSZAccess.AccessLockMode mode, 
             MSZAccess.AccessLockStatus status) 
        {
            return new AccessLockModeWrapper {
                mode = mode, status = status
            };
        }

        /// <summary>
        /// Unlocked maps to XDCAM_PDZTSP with AL_UNLOCK, TemporaryUnlocked to AL_ON with AL_UNLOCK,
        /// and any other value to AL_ON with AL_LOCK. Each LockMode comes back unchanged through
        /// Mode.
        /// </summary>
        public static AccessLockModeWrapper FromLockMode(LockMode mode)
        {
            AccessLockModeWrapper instance = new AccessLockModeWrapper();
            if (mode == LockMode.Unlocked)
            {
                instance.mode = MSZAccess.AccessLockMode.XDCAM_PDZTSP;
                instance.status = MSZAccess.AccessLockStatus.AL_UNLOCK;
            }
            else if (mode == LockMode.TemporaryUnlocked)
            {
                instance.mode = MSZAccess.AccessLockMode.AL_ON;
                instance.status = MSZAccess.AccessLockStatus.AL_UNLOCK;
            }
            else
            {
                instance.mode = MSZAccess.AccessLockMode.AL_ON;
                instance.status = MSZAccess.AccessLockStatus.AL_LOCK;
            }
            return instance;
        }

        /// <summary>
        /// The mode field decides first: XDCAM_PDZTSP means Unlocked whatever the status. Otherwise
        /// AL_LOCK means Locked, and any other status means TemporaryUnlocked.
        /// </summary>
        public LockMode Mode
        {
            get
            {
                if (mode == MSZAccess.AccessLockMode.XDCAM_PDZTSP)
                    return LockMode.Unlocked;
                else if(status == MSZAccess.AccessLockStatus.AL_LOCK)
                    return LockMode.Locked;
                else
                    return LockMode.TemporaryUnlocked;
            }
        }

        public MSZAccess.AccessLockMode AccessLibMode
        {
            get { return mode; }
        }

        public MSZAccess.AccessLockStatus AccessLibStatus
        {
            get { return status; }
        }
    }

    /// <summary>
    /// Shared, mutable texts for the whole namespace. Readers get these initial values until
    /// setMessageTable runs, and the resource strings after it.
    /// </summary>
    internal static class MessageTable
    {
        public static string Button = "***accesslockbutton";
        public static string Description = "***description";
        public static string Title = "***accesslocktitle";
        public static string UnLockedText = "***unlock";
        public static string TemporaryUnLockedText = "***tempunlock";
        public static string LockButtonText = "***dolock";
        public static string UnLockButtonText = "***dounlock";
        public static string UsageText = "***usage";
        public static string NotifyURLText = "***checkthis";
        public static string URLText = "***url";
        public static string DifferentPasswordsMessage = "***different";
        public static string TooLongPasswordMessage = "***toolong";
        public static string InvalidCharPasswordMessage = "***badchar";
        public static string RetryText = "***retry";
        public static string PasswordText = "***pass";
        public static string PasswordAgainText = "***passagain";
        public static string WarningText = "***warn";
        public static string OK = "***OK";
        public static string Cancel = "***cancel";
        public static string LockSuccessMessage = "***locksuccess";
        public static string UnlockSuccessMessage = "***unlocksuccess";
        public static string LockFailedMessage = "***failed";
        public static string UnlockFailedMessage = "***failed";
        public static string InvalidLockModeText = "***-";
        /// <summary>
        /// RetryWindow passes this to String.Format with the code as {0}; with this initial value,
        /// "5105" gives "***5105***".
        /// </summary>
        public static string ErrorCodeFormat = "***{0}***";
    }

    /// <summary>
    /// Codes shown in the error and retry dialogs. The first three pair with the password checks in
    /// AccessLockEnableWindow.checkError, the last two with AccessLockHelper.getFailureCode.
    /// </summary>
    internal static class ErrorCode
    {
        public static string DifferentPassword = "5103";
        public static string TooLongPassword = "5105";
        public static string InvalidCharPassword = "5104";
        public static string LockFailure = "5201";
        public static string UnlockFailure = "5202";
    }
}
