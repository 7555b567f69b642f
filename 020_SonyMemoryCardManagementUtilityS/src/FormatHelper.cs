/*
 * Takes one format request (drive letters, quick or full, file-system name, single or multi mode)
 * through confirmation and a progress-tracked run, and looks up registered media details for a
 * drive. RunFormat maps the file-system text to a FormatType and queues one task per drive on an
 * SxSFormat. It then asks for confirmation and hands that SxSFormat to a ProgressiveWindow shown
 * modally. The small get* helpers choose titles, messages and cancel codes by isMultiformat, so
 * both modes share one path. DriveChecker.Locked is set while a run is on screen. A finally block
 * clears it and rechecks the drive list.
 */
using system = global::System;

using System.Collections.Generic;
using Sony.MemoryCardManagementUtility.SxS.Main;

namespace Sony.MemoryCardManagementUtility.SxS.Format
{
    class FormatHelper
    {
        /// <summary>
        /// Holds the two text parts of the confirmation dialog: the warning lines shown at the top
        /// and the mode-specific body.
        /// </summary>
        private class MessagePair
        {
            public string TopMessage { get; set; }

            public string MainMessage { get; set; }

            public MessagePair(string top, string main)
            {
                TopMessage = top;
                MainMessage = main;
            }
        }

        private System.Windows.Window owner;

        private bool isMultiformat;
        private List<char> driveletters;
        private bool isBlankRequired;
        private string filesystem;

        private DriveList converter;

        /// <summary>
        /// Stores the request as given without validation; RunFormat reads these fields later, so
        /// the drive list and file-system text must be final before that call.
        /// </summary>
        public FormatHelper(bool isMultiformat, System.Windows.Window owner, List<char> driveletters, bool isBlankRequired, string filesystem, DriveList converter)
        {
            this.isMultiformat = isMultiformat;
            this.owner = owner;
            this.driveletters = driveletters;
            this.isBlankRequired = isBlankRequired;
            this.filesystem = filesystem;
            this.converter = converter;
        }

        private string getWindowTitle()
        {
            if (isMultiformat)
            {
                return Messages.MultiFormatTitle;
            }
            else
            {
                return Messages.FormatTitle;
            }
        }

        /// <summary>
        /// Chooses one of four confirmation texts by mode and by full (isBlankRequired) or quick
        /// format, inserting the file-system name into the chosen format string.
        /// </summary>
        private MessagePair getConfirmMessage()
        {
            string main = null;
            if (isMultiformat)
            {
                if (isBlankRequired)
                {
                    main = string.Format(Messages.MultiFullFormatConfirmMessage, filesystem);
                }
                else
                {
                    main = string.Format(Messages.MultiQuickFormatConfirmMessage, filesystem);
                }
            }
            else
            {
                if (isBlankRequired)
                {
                    main = string.Format(Messages.FullFormatConfirmMessage, filesystem);
                }
                else
                {
                    main = string.Format(Messages.QuickFormatConfirmMessage, filesystem);
                }
            }

            string top = Messages.CompletelyDeleteAreYouSureMessage + "\n" + Messages.StopOtherAppConfirmMessage;

            // The constructor takes (top, main), so the shared warning lines land in TopMessage and
            // the per-mode text in MainMessage.
            return new MessagePair(top, main);
        }

        private string getCancelMessage()
        {
            if (isMultiformat)
            {
                return Messages.CancelMessage;
            }
            else
            {
                return Messages.CancelMessage;
            }
        }

        /// <summary>
        /// Gives the error code the progress window reports on cancel, which differs between single
        /// and multi mode.
        /// </summary>
        private string getCancelCode()
        {
            if (isMultiformat)
            {
                return ErrorCode.MultiCancel;
            }
            else
            {
                return ErrorCode.SingleCancel;
            }
        }

        private string getRunningMessage()
        {
            if (isMultiformat)
            {
                return Messages.MultiFormattingMessage;
            }
            else
            {
                return Messages.FormattingMessage;
            }
        }

        /// <summary>
        /// Resolves a device path to its registered media record: the serial number is searched in
        /// the data-management store and the found id is read back. It returns null when there is
        /// no serial, the search fails, the id is ushort.MaxValue or the read fails, so callers
        /// must handle null for unregistered media.
        /// </summary>
        public static DataManagement.MediaInfo GetMediaInfo(DriveList converter, string drive)
        {
            string serialString = converter.GetSerialNumber(drive);
            if (serialString == null) return null;

            string serial = serialString;

            ushort id = 0;
            if (!DataManagement.DataManagementLib.SearchEx(serial, ref id)) return null;
            // A found id of ushort.MaxValue is treated as no match.
            if (id == ushort.MaxValue) return null;

            DataManagement.MediaInfo candidate = new DataManagement.MediaInfo();
            if (!DataManagement.DataManagementLib.Read(id, ref candidate)) return null;

            return candidate;
        }

        private string driveLetterToMediaName(char driveletter)
        {
            // Builds the device path form, so drive letter E becomes \\.\E:.
            DataManagement.MediaInfo candidate = GetMediaInfo(converter, @"\\.\" + driveletter.ToString() + ":");
            if (candidate == null)
            {
                // Unregistered media give an empty name, so the progress label for drive E becomes
                // " (E:)".
                return "";
            }


            return candidate.Data.Name;
        }

        /// <summary>
        /// Returns true once the user confirmed the run, not whether every drive formatted; false
        /// means an unknown file system, no drives, a readiness failure or a declined dialog.
        /// </summary>
        public bool RunFormat()
        {
            SxSFormat.FormatType filesystemType;
            // The file-system text must equal one of the three display strings exactly; anything
            // else ends the call before any task is queued.
            if (filesystem == Messages.FAT32Format)
            {
                filesystemType = SxSFormat.FormatType.FAT32;
            }
            else if (filesystem == Messages.UDFFormat)
            {
                filesystemType = SxSFormat.FormatType.UDF;
            }
            else if (filesystem == Messages.exFATFormat)
            {
                filesystemType = SxSFormat.FormatType.exFAT;
            }
            else
            {
                SxSErrorMessageBox.Show(getWindowTitle(), Messages.ReadyErrorMessage, ErrorCode.BeforeFormatError);
                return false;
            }

            if (driveletters.Count == 0)
            {
                SxSErrorMessageBox.Show(getWindowTitle(), Messages.NoMediaErrorMessage, ErrorCode.NoMediaError);
                return false;
            }

            bool iserror = false;

            SxSFormat benri = new SxSFormat();
            try
            {
                foreach (char driveletter in driveletters)
                {
                    benri.AddTask(driveletter, isBlankRequired, filesystemType);
                }
                // CheckReady runs after every task is added, so a failure on any drive is caught
                // below and blocks the confirmation dialog for the whole batch.
                benri.CheckReady();
            }
            catch (system::Exception e)
            {
                SxSErrorMessageBox.Show(getWindowTitle(), Messages.ReadyErrorMessage, ErrorCode.BeforeFormatError);

                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());

                iserror = true;
            }

            bool doexecute = false;
            bool locked = false;
            try
            {
                // After a readiness error the dialog and progress window are skipped, but Wait
                // below still runs.
                if (!iserror)
                {
                    MessagePair pair = getConfirmMessage();
                    var result = SxSMessageBox.Show(getWindowTitle(),
                        pair.TopMessage,
                        pair.MainMessage,
                        SxSMessageBox.SxSMessageBoxButton.Two, SxSMessageBox.SxSMessageIcon.Error,
                        topMessageBrush: Messages.ConfirmTopMessageBrush,
                        messageBrush: Messages.ConfirmMainMessageBrush);
                    if (result == true)
                    {
                        doexecute = true;

                        //進捗表示
                        Lib.Progress.ProgressiveWindow window = new Lib.Progress.ProgressiveWindow(benri);
                        // The window is built on the same SxSFormat that holds the queued tasks,
                        // and its message properties are set before Start is called.
                        window.Owner = owner;

                        window.CancelMessage = getCancelMessage();
                        window.CancelErrorCode = getCancelCode();

                        window.Title = getWindowTitle();
                        window.CancelButtonMessage = Messages.Cancel;

                        benri.RunningMessage = getRunningMessage();
                        benri.FinishedMessage = Messages.FormatFinishedMessage;

                        // Multi mode reports that some drives failed, single mode that all failed.
                        benri.SomeDriveErrorMessage = isMultiformat ? Messages.SomeErrorMessage : Messages.AllErrorMessage;

                        // Labels each drive as media name plus letter, for example Card1 (E:).
                        benri.DriveLetterToMessage = (char driveletter) => { return driveLetterToMediaName(driveletter) + " (" + driveletter.ToString() + ":)"; };

                        benri.IsMultiFormat = isMultiformat;

                        // The lock is taken just before Start and the local flag records it, so
                        // the finally block releases only a lock this call set.
                        DriveChecker.Locked = true;
                        locked = true;

                        //開始
                        window.Start();
                        // ShowDialog blocks until the progress window closes.
                        window.ShowDialog();
                    }

                }
                benri.Wait();
            }
            finally
            {
                if (locked)
                {
                    DriveChecker.Locked = false;
                    // After unlocking, the main drive list is rechecked so it reflects the drives
                    // after the run.
                    Main.Main.ReCheckAllDriveList();
                }
            }

            return doexecute;
        }
    }
}
