/*
 * Backs up one source folder tree to the valid entries in a list of destinations. Run checks that
 * at least one destination is valid and asks the user to confirm. It then derives a per-day backup
 * number from stored settings, configures a ParallelTreeCopy and runs its pre-copy check, turning
 * known exceptions into an error message. Only then does it save the settings and hand the copy to
 * a modal progress window. The treecopy field is created in Run and read by runBackup, and
 * startTime is set in runBackup and read by the finish callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sony.MemoryCardManagementUtility.Common;
using Sony.MemoryCardManagementUtility.Lib.Backup;
using Sony.MemoryCardManagementUtility.Lib.Progress;

namespace Sony.MemoryCardManagementUtility.MSZ.Backup
{
    internal class BackupHelper
    {
        string source;
        /// <summary>
        /// saveControlStatus reads entries 0, 1 and 2, so this list needs at least three entries by
        /// the time Run reaches that call.
        /// </summary>
        List<BackupPath> dests;
        /// <summary>
        /// Stays null until Run gets past the valid-destination check, and runBackup relies on it
        /// being set.
        /// </summary>
        ParallelTreeCopy treecopy;
        bool isVerifyRequired;
        /// <summary>
        /// Set just before the copy starts, and subtracted from the finish time in
        /// onFinishCallback.
        /// </summary>
        DateTime startTime;

        public BackupHelper(string source, bool isVerifyRequired, IEnumerable<BackupPath> dests)
        {
            this.source = source;
            this.isVerifyRequired = isVerifyRequired;
            // Copies the caller's sequence into a list, because positions matter: getValidPaths
            // and saveControlStatus address destinations by index.
            this.dests = new List<BackupPath>(dests);
            this.treecopy = null;
        }

        /// <summary>
        /// Builds the general failure message, listing every destination's MessagePath on its own
        /// line.
        /// </summary>
        static ErrorSpec completelyFailedErrorSpec(IEnumerable<BackupDestination> dests)
        {
            return new ErrorSpec(
                string.Format(MessageTable.BackUpFailedMessage, string.Join("\n", dests.Select(dest => dest.MessagePath))),
                ErrorCode.Failed);
        }

        /// <summary>
        /// Runs the delegate and returns null if it completes. Each listed exception type becomes
        /// an ErrorSpec with a message and code, and any other exception propagates to the caller.
        /// </summary>
        public static ErrorSpec CatchKnownExceptions(Action runDelegate)
        {
            ErrorSpec e = null;
            try
            {
                runDelegate();
            }
            catch (ExceptionNoBackUpNumberFound noNumberException)
            {
                e = completelyFailedErrorSpec(noNumberException.Destinations);
            }
            catch (ExceptionBadSource badSourceException)
            {
                e = completelyFailedErrorSpec(badSourceException.Cp.Destinations);
            }
            catch (ExceptionSamePath)
            {
                e = new ErrorSpec(MessageTable.SamePathError, ErrorCode.SamePath);
            }
            catch (ExceptionPathDependency)
            {
                e = new ErrorSpec(MessageTable.PathDependencyError, ErrorCode.PathDependency);
            }
            catch (ExceptionNotEnoughDisk notEnoughDiskException)
            {
                e = new ErrorSpec(string.Format(MessageTable.NotEnoughDiskError, notEnoughDiskException.Drive), ErrorCode.NotEnoughDiskError);
            }
            catch (ExceptionTooLongPath tooLongPathException)
            {
                e = new ErrorSpec(string.Format(MessageTable.TooLongPathError, tooLongPathException.Destination.MessagePath), ErrorCode.TooLongPathError);
            }
            catch (ExceptionUsedPath usedPathException)
            {
                e = completelyFailedErrorSpec(usedPathException.Cp.Destinations);
            }
            catch (ExceptionBadPath badPathException)
            {
                e = new ErrorSpec(string.Format(MessageTable.BadPathError, badPathException.Destination.MessagePath), ErrorCode.BadPath);
            }
            catch (ExceptionNoDestination)
            {
                e = new ErrorSpec(MessageTable.NoDestinationError, ErrorCode.Failed);
            }
            return e;
        }

        /// <summary>
        /// Display names are 1-based, so index 0 is formatted with the number 1.
        /// </summary>
        string getMessagePath(int numberFromZero)
        {
            return string.Format(MessageTable.BackUpDestinationName, numberFromZero + 1);
        }

        string getConfirmMessage()
        {
            return string.Format(MessageTable.BackUpConfirmMessage, string.Join("\n", getValidPaths().Select(dest => dest.MessagePath)));
        }

        /// <summary>
        /// Invariant culture keeps the "/" separators literal, so the stored string and today's
        /// string compare reliably whatever the user's locale is.
        /// </summary>
        string getBackupDateString(DateTime now)
        {
            return now.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The stored counter continues only when the stored date string equals today's. For
        /// example, a stored number of 3 with today's date yields 3, while any other stored date
        /// yields 0, restarting the count.
        /// </summary>
        int getNextBackupNumber(DateTime now)
        {
            string valueDefault = SettingManager.GetValueDefault(Registry.BackUpDate, "1970/01/01");
            string backupDateString = getBackupDateString(now);
            int num = 0;
            if (valueDefault == backupDateString)
            {
                num = SettingManager.GetValueDefault(Registry.BackUpNumber, 0);
            }
            return num;
        }

        /// <summary>
        /// Keeps each entry's original index i, so if entry 0 is invalid and entry 1 is valid, the
        /// only result is named with getMessagePath(1), which gives the number 2.
        /// </summary>
        List<BackupDestination> getValidPaths()
        {
            List<BackupDestination> list = new List<BackupDestination>();
            for (int i = 0; i < dests.Count; i++)
            {
                if (dests[i].IsValid)
                {
                    BackupDestination item = new BackupDestination(dests[i].Path, getMessagePath(i), i, dests[i].Path);
                    list.Add(item);
                }
            }
            return list;
        }

        string getFinishMessage()
        {
            string text = MessageTable.BackUpFinishedMessage;
            if (isVerifyRequired)
            {
                text = text + "\n" + MessageTable.VerifyFinishedMessage;
            }
            return text;
        }

        /// <summary>
        /// Records today's date with the number returned by SetDestinations, so a later backup on
        /// the same day continues from it.
        /// </summary>
        void saveControlStatus(DateTime now, int nextBackup)
        {
            SettingManager.SetValue(Registry.BackUpDate, getBackupDateString(now));
            SettingManager.SetValue(Registry.BackUpNumber, nextBackup);
            SettingManager.SetValue(Registry.BackUpEnable0, dests[0].IsChecked);
            SettingManager.SetValue(Registry.BackUpEnable1, dests[1].IsChecked);
            SettingManager.SetValue(Registry.BackUpEnable2, dests[2].IsChecked);
            SettingManager.SetValue(Registry.BackUpPath0, dests[0].Path);
            SettingManager.SetValue(Registry.BackUpPath1, dests[1].Path);
            SettingManager.SetValue(Registry.BackUpPath2, dests[2].Path);
        }

        public void Run(System.Windows.Window owner)
        {
            // With no valid destination the user only gets a warning, and no copy object is
            // created.
            if (dests.Count((x) => x.IsValid) == 0)
            {
                SxSMessageBox.Show(MessageTable.BackUpTitle, MessageTable.NoDestinationError, SxSMessageBox.SxSMessageBoxButton.OK, SxSMessageBox.SxSMessageIcon.Warning);
                return;
            }
            treecopy = new ParallelTreeCopy(source);
            treecopy.IsVerifyRequired = isVerifyRequired;
            bool? confirm = SxSMessageBox.Show(MessageTable.BackUpTitle, getConfirmMessage(), SxSMessageBox.SxSMessageBoxButton.YesNo, SxSMessageBox.SxSMessageIcon.Undefined);
            // A null result, such as a dialog closed without a choice, counts as No.
            if (!confirm.GetValueOrDefault())
            {
                return;
            }
            DateTime now = DateTime.Now;
            int nextBackup = getNextBackupNumber(now);
            // Both destination setup and the pre-copy check run inside the handler. The lambda
            // reassigns the captured nextBackup, so the saved value is the one SetDestinations
            // returned.
            ErrorSpec errorSpec = CatchKnownExceptions(delegate
            {
                nextBackup = Utility.SetDestinations(treecopy, getValidPaths(), now, nextBackup);
                treecopy.PreCopyCheck();
            });
            if (errorSpec != null)
            {
                SxSErrorMessageBox.Show(MessageTable.BackUpTitle, errorSpec.Message, errorSpec.Code);
                return;
            }
            // Settings are saved only after the pre-copy check succeeds and before the copy
            // starts, so they persist even if the copy is later cancelled or fails.
            saveControlStatus(now, nextBackup);
            runBackup(owner);
        }

        void runBackup(System.Windows.Window owner)
        {
            treecopy.FinishedMessage = getFinishMessage();
            treecopy.FailedMessage = MessageTable.BackUpFailedMessage;
            treecopy.FailedCode = ErrorCode.Failed;
            // Delegate.Combine appends this handler to any callbacks already attached rather than
            // replacing them.
            treecopy.OnFinish = (OnFinishCallBack)Delegate.Combine(treecopy.OnFinish, new OnFinishCallBack(onFinishCallback));
            ProgressiveWindow progressiveWindow = new ProgressiveWindow(treecopy);
            progressiveWindow.Owner = owner;
            progressiveWindow.CancelMessage = MessageTable.BackUpCancelMessage;
            progressiveWindow.CancelErrorCode = ErrorCode.Cancel;
            progressiveWindow.UnknownErrorCode = ErrorCode.Failed;
            progressiveWindow.CancelButtonMessage = MessageTable.Cancel;
            progressiveWindow.Title = MessageTable.BackUpTitle;
            // Taken immediately before Start, so the logged time covers the copy itself and not
            // the window setup.
            startTime = DateTime.Now;
            progressiveWindow.Start();
            // ShowDialog blocks until the progress window closes.
            progressiveWindow.ShowDialog();
        }

        void onFinishCallback(string finishMessage)
        {
            DateTime now = DateTime.Now;
            // Timing is logged only when the debug setting is on. A finish 2.5 seconds after
            // startTime logs "execution time : 2500ms".
            if (SettingManager.GetValueDefault(Registry.PerformanceDebugMode, false))
            {
                string text = string.Format("execution time : {0}ms", (now - startTime).TotalMilliseconds);
                SxSDebugLog.WriteLine(text, text);
            }
        }
    }
}
