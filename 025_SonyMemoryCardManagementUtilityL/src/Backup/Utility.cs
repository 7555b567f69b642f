using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Sony.MemoryCardManagementUtility.Lib.Backup
{
    /// <summary>
    /// Helpers shared by the backup screens.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// Backup folders of one day are numbered from 000 to this value.
        /// </summary>
        public const int MaxBackUpNumber = 999;

        /// <summary>
        /// Name of the backup folder made in every destination, e.g. 20240102_003.
        /// </summary>
        public static string GetBackUpFolderName(DateTime date, int number)
        {
            return date.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "_" + number.ToString("000", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gives cp one destination per entry of dests: the folder of the first backup number, from
        /// startBackUpNumber on, that is free in every destination. Returns that number.
        /// </summary>
        public static int SetDestinations(ParallelTreeCopy cp, List<BackupDestination> dests, DateTime now, int startBackUpNumber)
        {
            for (int number = startBackUpNumber; number <= MaxBackUpNumber; number++)
            {
                string folder = GetBackUpFolderName(now, number);
                var numbered = new List<BackupDestination>();
                foreach (var dest in dests)
                {
                    string path;
                    try
                    {
                        path = Path.Combine(dest.Path, folder);
                    }
                    catch (ArgumentException)
                    {
                        throw new ExceptionBadPath(dest);
                    }
                    numbered.Add(new BackupDestination(path, dest.MessagePath, dest.Number, dest.InputPath));
                }
                if (numbered.All(dest => !Directory.Exists(dest.Path) && !File.Exists(dest.Path)))
                {
                    cp.Destinations = numbered;
                    return number;
                }
            }
            throw new ExceptionNoBackUpNumberFound(dests);
        }

        /// <summary>
        /// Total bytes of the files under path, or null if the tree cannot be read.
        /// </summary>
        public static long? GetRequiredSize(string path)
        {
            try
            {
                return GetTree(new DirectoryInfo(path)).OfType<FileInfo>().Sum(file => file.Length);
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                return null;
            }
        }

        /// <summary>
        /// Every folder and file under root, each folder before its contents. System folders, such
        /// as the recycle bin of a drive, are left out.
        /// </summary>
        internal static List<FileSystemInfo> GetTree(DirectoryInfo root)
        {
            var list = new List<FileSystemInfo>();
            foreach (var entry in root.GetFileSystemInfos())
            {
                var dir = entry as DirectoryInfo;
                if (dir != null && (dir.Attributes & FileAttributes.System) != 0)
                {
                    continue;
                }
                list.Add(entry);
                if (dir != null)
                {
                    list.AddRange(GetTree(dir));
                }
            }
            return list;
        }
    }
}
