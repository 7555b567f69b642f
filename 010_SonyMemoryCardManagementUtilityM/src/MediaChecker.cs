using System;
using System.Windows;
using Sony.MemoryCardManagementUtility.MSZ.Main.Dialog;
using Sony.MemoryCardManagementUtility.MSZ.MSZAccess;

namespace Sony.MemoryCardManagementUtility.MSZ.Main
{
    /// <summary>
    /// The card selected in the media list: whether its access lock holds, and its unlocking.
    /// </summary>
    public class MediaChecker
    {
        public MediaChecker(DriveListItem target)
        {
            TargetDriveListItem = target;
        }

        public DriveListItem TargetDriveListItem { get; private set; }

        /// <summary>True while the card's lock is on and its password has not been given.</summary>
        public bool IsLocked
        {
            get
            {
                return TargetDriveListItem.AccessLockMode == AccessLockMode.AL_ON
                    && TargetDriveListItem.AccessLockStatus == AccessLockStatus.AL_LOCK;
            }
        }

        /// <summary>Asks for the password; true when the card was unlocked.</summary>
        public bool Unlock()
        {
            bool unlocked = false;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                unlocked = new PasswordDialog(TargetDriveListItem).ShowDialog() == true;
            }));
            return unlocked;
        }
    }
}
