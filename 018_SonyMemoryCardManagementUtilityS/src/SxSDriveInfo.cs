/*
 * Finds the newest creation time among the video clip files on a memory card drive and caches it.
 * The constructor keeps a DirectoryInfo for an existing path. The first read of NewestTime runs
 * search, which checks that the drive's format can be read and then calls searchCore. searchCore
 * scans fixed clip folders and feeds each file list to findNewest. Cancel sets a flag that aborts
 * the scan with CancelException. A cancelled or failed scan is not marked as cached, so the next
 * read searches again. Static helpers convert between device-style and root-style drive strings.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Sony.MemoryCardManagementUtility.Lib;
using Sony.MemoryCardManagementUtility.Lib.Backup;

namespace Sony.MemoryCardManagementUtility.SxS.BackUp
{
    class SxSDriveInfo
    {
        /// <summary>
        /// Serves as both the done flag and the lock object. A scan inside NewestTime therefore
        /// runs one at a time, and IsSearchCompleted waits while a scan runs.
        /// </summary>
        private Wrapper<bool> isCached = new Wrapper<bool>(false);
        /// <summary>
        /// Cancel sets this without taking the lock, so a running scan sees it at its next file.
        /// </summary>
        private bool isCanceled = false;

        private DateTime newestTime;
        private DirectoryInfo root;

        public SxSDriveInfo(string path)
        {
            if (Directory.Exists(path))
            {
                try
                {
                    root = new DirectoryInfo(path);
                }
                catch (Exception)
                {
                }
            }
            // If the path is missing or DirectoryInfo throws, root stays null. search then returns
            // at once, and NewestTime yields null.
            newestTime = DateTime.MinValue;
        }

        public bool IsSearchCompleted
        {
            get
            {
                lock (isCached)
                {
                    return isCached.data;
                }
            }
        }

        public void Cancel()
        {
            isCanceled = true;
        }

        /// <summary>
        /// 新しい記録日時を取得する。
        /// 値が無かった（mxf ファイルではない、等）場合 null を返す。
        /// </summary>
        public DateTime? NewestTime
        {
            get
            {
                lock (isCached)
                {
                    if (!isCached.data)
                    {
                        // Clears any earlier cancel before a fresh scan, so a Cancel made before
                        // this read has no effect.
                        isCanceled = false;
                        try
                        {
                            search(root);
                            isCached.data = true;
                        }
                        catch (Exception)
                        {
                            // Resets the time and leaves isCached false, so the next read rescans
                            // from scratch.
                            newestTime = DateTime.MinValue;
                        }
                    }
                }
                if (newestTime == DateTime.MinValue)
                {
                    return null;
                }
                else
                {
                    return newestTime;
                }
            }
        }

        /// <summary>
        /// [\\.\d:] -> [d:\]
        /// </summary>
        public static string ConvertDriveString(string drivestr)
        {
            if (drivestr.StartsWith(@"\\.\"))
            {
                // Takes the character after the prefix: \\.\E: gives E:\.
                return drivestr[4] + @":\";
            }
            else
            {
                throw new Exception("bad drive str [" + drivestr + "]");
            }
        }

        /// <summary>
        /// [d:\] -> [\\.\d:]
        /// </summary>
        public static string ConvertReverseDriveString(string drivestr)
        {
            if (drivestr.StartsWith(@"\\.\"))
            {
                throw new Exception("bad drive str [" + drivestr + "]");
            }
            else
            {
                // Uses only the first character: E:\ gives \\.\E:.
                return @"\\.\" + drivestr[0] + @":";
            }
        }

        private void findNewest(string[] paths)
        {
            foreach (string path in paths)
            {
                if (isCanceled)
                {
                    SxSDebugLog.WriteLine("drive search canceled");
                    throw new CancelException();
                }
                DateTime tmp;
                if (Directory.Exists(path))
                {
                    // Directories and files both contribute their creation time.
                    tmp = new DirectoryInfo(path).CreationTime;
                }
                else
                {
                    tmp = new FileInfo(path).CreationTime;
                }
                if (tmp > newestTime)
                {
                    newestTime = tmp;
                }
            }
        }

        const string SIGNATURE_FAT32 = "FAT32";
        const string SIGNATURE_UDF = "UDF";

        private bool isFAT32(string filesystem)
        {
            return filesystem == SIGNATURE_FAT32;
        }

        private bool isUDF(string filesystem)
        {
            // variants: Cd-Rom UDF, UDF
            return filesystem.EndsWith(SIGNATURE_UDF);
        }

        private void search(DirectoryInfo dir)
        {
            if (root == null)
            {
                return;
            }
            // Reading DriveFormat throws when the volume cannot be read. In that case search
            // returns normally, so the empty result is cached and NewestTime returns null.
            var di = new DriveInfo(System.IO.Path.GetPathRoot(root.ToString()));
            try { var tmp = di.DriveFormat; }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                return;
            }
            string rootString = di.Name;
            searchCore(rootString);

        }

        private void searchCore(string drive)
        {
            // Checks three clip layouts, each searched recursively: BPAV\CLPR for .avi and .mp4,
            // Clip for .mxf, and XDROOT\Clip for .mxf and .mov.
            string videoDirAVCHD = System.IO.Path.Combine(drive, @"BPAV", @"CLPR");
            string videoDirXAVC = System.IO.Path.Combine(drive, @"Clip");
            string videoDirXAVCL = System.IO.Path.Combine(drive, @"XDROOT", @"Clip");

            if (Directory.Exists(videoDirAVCHD))
            {
                // Each pattern has its own try. An unreadable folder, or a CancelException from
                // findNewest, skips only that pattern.
                try
                {
                    string[] tmpfiles = Directory.GetFiles(videoDirAVCHD, @"*.avi", SearchOption.AllDirectories);
                    findNewest(tmpfiles);
                }
                catch (Exception) { }
                try
                {
                    string[] tmpfiles = Directory.GetFiles(videoDirAVCHD, @"*.mp4", SearchOption.AllDirectories);
                    findNewest(tmpfiles);
                }
                catch (Exception) { }
            }
            if (Directory.Exists(videoDirXAVC))
            {
                try
                {
                    string[] tmpfiles = Directory.GetFiles(videoDirXAVC, @"*.mxf", SearchOption.AllDirectories);
                    findNewest(tmpfiles);
                }
                catch (Exception) { }
            }
            if (Directory.Exists(videoDirXAVCL))
            {
                try
                {
                    string[] tmpfiles = Directory.GetFiles(videoDirXAVCL, @"*.mxf", SearchOption.AllDirectories);
                    findNewest(tmpfiles);
                }
                catch (Exception) { }
                try
                {
                    string[] tmpfiles = Directory.GetFiles(videoDirXAVCL, @"*.mov", SearchOption.AllDirectories);
                    findNewest(tmpfiles);
                }
                catch (Exception) { }
            }
            // Rethrows a pending cancel that the catches above swallowed. Without this check, a
            // cancelled scan would be cached as complete.
            if (isCanceled)
            {
                SxSDebugLog.WriteLine("drive search canceled");
                throw new CancelException();
            }
        }
    }
}
