/*
 * Confirms and carries out a format of one drive list entry, in the full or quick mode fixed at
 * construction. Run asks for Yes/No confirmation and stores the chosen mode. It then hands format
 * and cancel to a ProgressiveWork and rechecks all media once that work ends, even on an
 * exception. format calls the entry's Format with progress forwarding and cancel polling, holding
 * DriveChecker.Locked meanwhile. It then turns the outcome into a success or failure result for
 * ProgressiveWork.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sony.MemoryCardManagementUtility.Lib.Progress;
using Sony.MemoryCardManagementUtility.MSZ.Main;

namespace Sony.MemoryCardManagementUtility.MSZ.Format
{
    class FormatHelper
    {
        DriveListItem drive;
        bool isFullFormat;

        public FormatHelper(DriveListItem drive, bool isFullFormat)
        {
            this.drive = drive;
            this.isFullFormat = isFullFormat;
        }

        //execute
        public void Run()
        {
            //confirmation
            bool? result = SxSMessageBox.Show(
                MessageTable.Title,
                MessageTable.ConfirmTopMessage,
                MessageTable.ConfirmMainMessage,
                SxSMessageBox.SxSMessageBoxButton.YesNo,
                SxSMessageBox.SxSMessageIcon.Warning,
                MessageTable.Yes,
                MessageTable.No);

            // A No answer or a closed box (null) returns here, before the setting is saved and
            // without rechecking media.
            if (!result.GetValueOrDefault()) return;

            //run
            try
            {
                // Saved before formatting starts, so the mode is remembered even if the format
                // fails or is canceled; 0 means full and 1 quick, matching Format.ChangeDrive.
                Common.SettingManager.SetValue(Registry.FormatType, this.isFullFormat ? 0 : 1);

                ProgressiveWork work = new ProgressiveWork()
                {
                    ProgressText = MessageTable.ProgressMessage,
                    TitleText = MessageTable.Title,
                    CancelButtonText = MessageTable.Cancel,
                    CancelMessage = MessageTable.CancelMessage,
                    CancelCode = ErrorCode.Cancel
                };
                work.Run(
                    new ProgressiveWork.ProgressiveProcess(format),
                    new Action(cancel));
            }
            finally
            {
                // Runs whether work.Run returns normally or throws.
                AbstractDriveCheck.ReCheckAllMedia();
            }
        }

        private MSZAccess.FormatMode getAccessLibFormatMode()
        {
            return isFullFormat ? MSZAccess.FormatMode.Full : MSZAccess.FormatMode.Quick;
        }
        /// <summary>
        /// Returns null when the DriveInfo cannot be built, so DriveInfoInstance can be null after
        /// a successful format.
        /// </summary>
        private DriveInfo getDriveInfo()
        {
            try
            {
                return new DriveInfo(
                        Common.DriveName.ToDriveInfoStyle(this.drive.Drive));

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Set by the cancel action given to ProgressiveWork and read by the progress lambda in
        /// format; nothing here resets it to false.
        /// </summary>
        private bool isCanceled = false;
        private void cancel()
            => isCanceled = true;

        //format
        private ProgressiveWork.ExecuteResult format(ProgressiveWork.ProgressCallback callback)
        {
            // Stays false unless Format returns false or throws; the result built below depends
            // only on this flag.
            bool hasFailed = false;
            var result = new ProgressiveWork.ExecuteResult();

            // Filled during Format and stored on the drive entry only when the format succeeds.
            var mediaInformation = new MSZAccess.MediaInformation();

            try
            {
                var accessLibStartTime = DateTime.Now;
                /* 
                 * MUTEX LOCK BLOCK START
                 */
                DriveChecker.Locked = true;

                // DriveChecker.Locked stays true across this call and is reset in finally, even
                // when Format throws; a false return from Format counts as failure.
                hasFailed = !drive.Format(
                                        getAccessLibFormatMode(),
                                        (uint percent) =>
                                        {
                                            // The library's percent is passed as the current value
                                            // against a fixed maximum of 100, e.g. 40 becomes
                                            // callback(100, 40, null). After Cancel, false stops the erase.
                                            callback(100, (int)percent, null);
                                            return !isCanceled;
                                        },
                                        mediaInformation);

                var accessLibEndTime = DateTime.Now;

                // Timing is logged only when the PerformanceDebugMode setting is on, which
                // defaults to false; a call lasting 1.5 s logs "execution time : 1500ms".
                if (Common.SettingManager.GetValueDefault(Registry.PerformanceDebugMode, false))
                {
                    string logMessage = string.Format($"execution time : {(accessLibEndTime - accessLibStartTime).TotalMilliseconds }ms");
                    SxSDebugLog.WriteLine(logMessage, logMessage);
                }
            }
            catch (Exception e)
            {
                // Any exception during the format is logged and turned into a failure result
                // instead of being propagated to ProgressiveWork.
                SxSDebugLog.WriteLine(e.ToString());
                hasFailed = true;
            }
            finally
            {
                /* 
                 * MUTEX LOCK BLOCK END
                 */
                DriveChecker.Locked = false;
            }

            if (hasFailed)
            {
                result.Type = ProgressiveWork.ExecuteResultType.Fail;
                result.Message = MessageTable.FailedMessage;
                // Only a failure carries a code; on success Code is left unset.
                result.Code = ErrorCode.Failure;
            }
            else
            {
                // Replaces the entry's cached media and drive details with those read after
                // formatting.
                drive.MediaInformationInstance = mediaInformation;
                drive.DriveInfoInstance = getDriveInfo();

                result.Type = ProgressiveWork.ExecuteResultType.Success;
                result.Message = MessageTable.SuccessedMessage;
            }
            return result;
        }
    }
}
