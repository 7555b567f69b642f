using System;
using System.IO;
using Sony.MemoryCardManagementUtility.Common;
using Sony.MemoryCardManagementUtility.MSZ.MSZAccess;

namespace Sony.MemoryCardManagementUtility.MSZ.Main
{
    /// <summary>
    /// Drive check of the MSZ media: an inserted MSZ card joins the media list, and a card taken
    /// out, or one that a check before this one has handled, leaves it.
    /// </summary>
    public sealed class DriveChecker : AbstractDriveCheck
    {
        /// <summary>
        /// volatile so that the double-checked lock in Instance never hands out a partly built
        /// object.
        /// </summary>
        private static volatile DriveChecker instance;
        private static object syncRoot = new Object();

        /// <summary>The media list that Initialize takes from the media main.</summary>
        internal static DriveList Drives { get; set; }

        /// <summary>While true, the main window passes no drive change on to the checks.</summary>
        public static bool Locked
        {
            get
            {
                // The state lives on MainWindow. This lock only orders the reads and writes made
                // through this property.
                lock (syncRoot)
                {
                    return MainWindow.DriveCheckState.Locked;
                }
            }
            set
            {
                lock (syncRoot)
                {
                    MainWindow.DriveCheckState.Locked = value;
                }
            }
        }

        public static DriveChecker Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new DriveChecker();
                        }
                    }
                }
                return instance;
            }
        }

        public static void Initialize(Main Main)
        {
            // Until this runs, Drives is null, so Check only passes the drive on and ReCheck does
            // nothing.
            Drives = Main.mediaChangeLbox.ItemSource;
        }

        private DriveChecker()
        {
            this.State = Priority.Normal;
        }

        /// <param name="drive">\\.\X:</param>
        public override void Check(string drive, DriveCheckArgs e)
        {
            DriveList drives = Drives;
            if (drives != null)
            {
                bool isListed = drives.Contains(drive);
                // A listed card leaves when it was taken out, or when a check before this one has
                // claimed the drive.
                if (isListed && (e.IsHandled || !e.IsInserted))
                {
                    drives.Remove(drive);
                }
                else if (!isListed && e.IsInserted && !e.IsHandled)
                {
                    // Only an inserted drive that is unlisted and unclaimed is read. A drive
                    // without an MSZ card is not added.
                    MediaInformation info = readMediaInformation(drive);
                    if (info != null)
                    {
                        // DriveInfoInstance is null when no DriveInfo can be built for the drive
                        // name.
                        drives.Add(new DriveListItem(drive) { MediaInformationInstance = info, DriveInfoInstance = getDriveInfo(drive) });
                    }
                }

                // Claims the drive, also for a card that was already listed, so later checks leave
                // it alone.
                if (e.IsInserted && drives.Contains(drive))
                {
                    e.IsHandled = true;
                }
            }
            // Always passed on, even without a list, so the rest of the chain still runs.
            this.CheckNext(drive, e);
        }

        /// <summary>Reads every listed card again; a card no longer there leaves the list.</summary>
        public override void ReCheck()
        {
            DriveList drives = Drives;
            if (drives == null)
                return;

            foreach (string drive in drives.GetDriveNameList())
            {
                // A card that reads as absent leaves the list. A read error counts as absent.
                MediaInformation info = readMediaInformation(drive);
                DriveListItem item = drives.GetDriveListItem(drive);
                if (info == null)
                {
                    drives.Remove(drive);
                }
                else if (item != null)
                {
                    item.MediaInformationInstance = info;
                    item.DriveInfoInstance = getDriveInfo(drive);
                }
            }
        }

        /// <summary>Null when the drive holds no MSZ card.</summary>
        private static MediaInformation readMediaInformation(string drive)
        {
            MediaInformation info = new MediaInformation();
            try
            {
                // False from the library means the drive holds no MSZ card. Errors are logged and
                // give the same null.
                return MSZAccessLib.GetMediaInformation(drive, info) ? info : null;
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine(ex.ToString(), ex.GetType().ToString());
                return null;
            }
        }

        private static DriveInfo getDriveInfo(string drive)
        {
            try
            {
                return new DriveInfo(DriveName.ToDriveInfoStyle(drive));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
