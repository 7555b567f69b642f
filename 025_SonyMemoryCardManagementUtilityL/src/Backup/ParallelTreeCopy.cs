/*
 * Copies one source tree into several destination folders, one file at a time across all
 * destinations, and can then compare every copy with the source. readSource lists the source once
 * and caches relative folder and file paths and the total size; PreCopyCheck, GetTotalTaskSize and
 * Run all read that cache. PreCopyCheck throws the first problem it finds with the entered
 * folders, the target folders, path lengths or free space per drive. Run creates the folders,
 * copies and optionally verifies each file on the destinations that are still alive, drops any
 * destination that fails, and reports through OnFinish or OnError. Cancel may be called while Run
 * is working and stops the current step through the shared work reference.
 */
using Sony.MemoryCardManagementUtility.Lib.Progress;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Sony.MemoryCardManagementUtility.Lib.Backup
{
    /// <summary>
    /// Copies one folder tree into several destination folders at once, file by file, and can
    /// compare every copy with the source afterwards. Run it through ProgressiveWindow.
    /// </summary>
    public class ParallelTreeCopy : IProgressive
    {
        // Windows path limits, less the terminating null; a folder also needs room for a file name.
        const int MaxFilePathLength = 259;
        const int MaxDirectoryPathLength = 247;

        string source;
        /// <summary>
        /// Relative to the source root, for example "A\b.mxf", so they can be combined with any
        /// destination folder.
        /// </summary>
        List<string> dirs;
        List<string> files;
        /// <summary>
        /// Sum of every file length; the disk check multiplies it by the number of destinations on
        /// one drive.
        /// </summary>
        long sourceSize;
        List<BackupDestination> succeeded = new List<BackupDestination>();
        /// <summary>
        /// Volatile because Cancel sets it while Run is looping.
        /// </summary>
        volatile bool isCanceled;
        /// <summary>
        /// The step currently running; guarded by workLock so Cancel can reach it.
        /// </summary>
        ICancelable work;
        object workLock = new object();

        public List<BackupDestination> Destinations { get; internal set; }
        public bool IsVerifyRequired { get; set; }
        /// <summary>
        /// Shown when every destination was copied.
        /// </summary>
        public string FinishedMessage { get; set; }
        /// <summary>
        /// Format whose {0} gets the MessagePath of each failed destination, one per line.
        /// </summary>
        public string FailedMessage { get; set; }
        public string FailedCode { get; set; }

        public OnProgressCallBack OnProgress { get; set; }
        public OnFinishCallBack OnFinish { get; set; }
        public OnErrorCallBack OnError { get; set; }

        public ParallelTreeCopy(string src)
        {
            source = src;
            Destinations = new List<BackupDestination>();
            FinishedMessage = "";
            FailedMessage = "";
            FailedCode = "";
        }

        /// <summary>
        /// Lists the source tree once; false if it cannot be read.
        /// </summary>
        bool readSource()
        {
            // files is assigned last, so a non-null value means a read finished completely and the
            // cached lists can be used again.
            if (files != null)
            {
                return true;
            }
            try
            {
                var root = new DirectoryInfo(source);
                // Length of the root plus one separator: for "D:\Card\" it is 7 + 1 = 8, so
                // "D:\Card\A\b.mxf" becomes "A\b.mxf"; for "D:\" it is 2 + 1 = 3.
                int rootLength = root.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Length + 1;
                var tree = Utility.GetTree(root);
                dirs = tree.OfType<DirectoryInfo>().Select(dir => dir.FullName.Substring(rootLength)).ToList();
                sourceSize = tree.OfType<FileInfo>().Sum(file => file.Length);
                files = tree.OfType<FileInfo>().Select(file => file.FullName.Substring(rootLength)).ToList();
                return true;
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                return false;
            }
        }

        static string fullPath(string path)
        {
            // Trailing separators are removed so "C:\Out\" and "C:\out" compare equal under the
            // case-insensitive checks; GetFullPath throws on malformed input, which the caller
            // turns into ExceptionBadPath.
            return Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }

        static bool isSameOrInside(string path, string folder)
        {
            // The separator is appended so "C:\Src2" is not treated as inside "C:\Src".
            return path.Equals(folder, StringComparison.OrdinalIgnoreCase)
                || path.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Throws the exception of the first reason why the backup cannot start.
        /// </summary>
        public void PreCopyCheck()
        {
            // The order of the checks decides which exception the caller sees when several
            // problems exist.
            if (Destinations.Count == 0)
            {
                throw new ExceptionNoDestination();
            }
            if (!readSource())
            {
                throw new ExceptionBadSource(this);
            }
            string src = fullPath(source);
            var entered = new List<string>();
            foreach (var dest in Destinations)
            {
                string input;
                try
                {
                    input = fullPath(dest.InputPath);
                }
                catch (Exception)
                {
                    throw new ExceptionBadPath(dest);
                }
                if (!Directory.Exists(input))
                {
                    throw new ExceptionBadPath(dest);
                }
                // Duplicates are found after normalising and ignoring case, so "C:\Out" and
                // "c:\out\" count as the same folder.
                if (entered.Contains(input, StringComparer.OrdinalIgnoreCase))
                {
                    throw new ExceptionSamePath();
                }
                // Only a destination equal to or below the source is rejected; a source inside a
                // destination passes.
                if (isSameOrInside(input, src))
                {
                    throw new ExceptionPathDependency();
                }
                entered.Add(input);
            }
            foreach (var dest in Destinations)
            {
                // dest.Path is the folder the copy will create, so an existing file or folder of
                // that name stops the backup.
                if (Directory.Exists(dest.Path) || File.Exists(dest.Path))
                {
                    throw new ExceptionUsedPath(this);
                }
                // "" is added so the destination folder itself is checked against the folder
                // limit, as well as every subfolder and file.
                if (new[] { "" }.Concat(dirs).Any(dir => Path.Combine(dest.Path, dir).Length > MaxDirectoryPathLength)
                    || files.Any(file => Path.Combine(dest.Path, file).Length > MaxFilePathLength))
                {
                    throw new ExceptionTooLongPath(dest);
                }
            }
            // Destinations on one drive share its free space.
            foreach (var drive in Destinations.GroupBy(dest => Path.GetPathRoot(fullPath(dest.Path)), StringComparer.OrdinalIgnoreCase))
            {
                long free;
                try
                {
                    free = new DriveInfo(drive.Key).AvailableFreeSpace;
                }
                catch (ArgumentException)
                {
                    // No drive letter (a network share): the copy itself reports a full disk.
                    continue;
                }
                // For example a 4 GB source with two destinations on D: needs 8 GB free there.
                if (free < sourceSize * drive.Count())
                {
                    throw new ExceptionNotEnoughDisk(drive.Key);
                }
            }
        }

        /// <summary>
        /// One step per file copied and, with verify, one per file compared.
        /// </summary>
        public long GetTotalTaskSize()
        {
            // For example 100 files with verify give 200 steps; an unreadable source gives 0.
            return readSource() ? files.Count * (IsVerifyRequired ? 2 : 1) : 0;
        }

        /// <summary>
        /// Destinations that hold a complete (and, with verify, checked) copy after Run.
        /// </summary>
        public List<BackupDestination> GetSucceedDestinations()
        {
            // A copy is returned so callers cannot change the internal list.
            return new List<BackupDestination>(succeeded);
        }

        public void Cancel()
        {
            // The flag is set before taking the lock, so a step published after this sees it at
            // the check that follows publishing.
            isCanceled = true;
            lock (workLock)
            {
                if (work != null)
                {
                    work.Cancel();
                }
            }
        }

        /// <summary>
        /// Runs one file step on the destinations still alive and drops those that failed it.
        /// Returns false once cancelled.
        /// </summary>
        bool runStep(List<BackupDestination> alive, Func<List<string>, ICancelable> create, Func<ICancelable, List<string>> run, string file)
        {
            // targets stays index-aligned with alive; that alignment maps failed paths back to
            // destinations below.
            var targets = alive.Select(dest => Path.Combine(dest.Path, file)).ToList();
            var step = create(targets);
            lock (workLock)
            {
                work = step;
            }
            // Checked after publishing the step, so a cancel is seen either through this flag or
            // through work.Cancel.
            if (isCanceled)
            {
                return false;
            }
            // run returns the target paths that failed for this file.
            var bad = run(step);
            if (isCanceled)
            {
                return false;
            }
            // Removing from alive means later files, including the verify pass, skip that
            // destination.
            var failedDests = alive.Where((dest, i) => bad.Contains(targets[i])).ToList();
            foreach (var dest in failedDests)
            {
                SxSDebugLog.WriteLine("backup failed " + Path.Combine(dest.Path, file));
                alive.Remove(dest);
            }
            if (OnProgress != null)
            {
                // Called once per file step, however many destinations took part.
                OnProgress(null);
            }
            return true;
        }

        public void Run()
        {
            // Cleared first, so a run that throws or is cancelled leaves no succeeded
            // destinations.
            succeeded.Clear();
            if (!readSource())
            {
                throw new ExceptionBadSource(this);
            }
            // Working copy: Destinations keeps every entry so the failed ones can be found at the
            // end.
            var alive = new List<BackupDestination>(Destinations);
            foreach (var dest in Destinations)
            {
                try
                {
                    // "" creates the destination folder itself; a failure in any folder drops that
                    // destination before any file is copied.
                    foreach (string dir in new[] { "" }.Concat(dirs))
                    {
                        Directory.CreateDirectory(Path.Combine(dest.Path, dir));
                    }
                }
                catch (Exception e)
                {
                    SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                    alive.Remove(dest);
                }
            }
            foreach (string file in files)
            {
                string src = Path.Combine(source, file);
                if (!runStep(alive, targets => new ParallelFileCopyEx(src, targets), step => ((ParallelFileCopyEx)step).Copy(), file))
                {
                    // A cancelled run returns here without calling OnFinish or OnError.
                    return;
                }
            }
            // Verification starts only after every file has been copied, and only on destinations
            // that survived the copy.
            if (IsVerifyRequired)
            {
                foreach (string file in files)
                {
                    string src = Path.Combine(source, file);
                    if (!runStep(alive, targets => new ParallelFileVerify(src, targets), step => ((ParallelFileVerify)step).Verify(), file))
                    {
                        return;
                    }
                }
            }
            succeeded.AddRange(alive);
            // Except compares by reference, so these are the entries removed from alive.
            var failed = Destinations.Except(alive).ToList();
            if (failed.Count == 0)
            {
                if (OnFinish != null)
                {
                    OnFinish(FinishedMessage);
                }
            }
            else if (OnError != null)
            {
                // Each failed MessagePath goes on its own line in place of {0}; with no OnError
                // set, failures are only written to the debug log.
                OnError(string.Format(FailedMessage, string.Join("\n", failed.Select(dest => dest.MessagePath))), FailedCode);
            }
        }
    }
}
