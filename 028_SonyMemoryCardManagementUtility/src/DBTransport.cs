using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Sony.MemoryCardManagementUtility.Common;

namespace Sony.MemoryCardManagementUtility
{
    /// <summary>
    /// Backs up and restores the media database as a zip. The database is the files that the SxS
    /// and PSZ DataManagementLib keep at the top of the application data folder (SxS_* and PSZ_*,
    /// backup copies included); nothing else there (settings, debug logs) is touched.
    /// </summary>
    public static class DBTransport
    {
        private static readonly string[] DBFilePrefixes = { "SxS_", "PSZ_" };

        private static IEnumerable<string> GetDBFiles(string dir)
        {
            return Directory.GetFiles(dir).Where(path => DBFilePrefixes.Any(prefix =>
                Path.GetFileName(path).StartsWith(prefix, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Writes the database files of appDataDir into a new zip at zipPath.
        /// </summary>
        public static bool DBBackup(string zipPath, string appDataDir)
        {
            try
            {
                if (File.Exists(zipPath))
                {
                    File.Delete(zipPath);
                }
                using (ZipArchive zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
                {
                    foreach (string file in GetDBFiles(appDataDir))
                    {
                        zip.CreateEntryFromFile(file, Path.GetFileName(file));
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine(ex.ToString(), ex.GetType().ToString());
                return false;
            }
        }

        /// <summary>
        /// Replaces the database files of appDataDir with those ZipCheck extracted to
        /// extractedDir, then deletes extractedDir.
        /// </summary>
        public static bool DBRestore(string extractedDir, string appDataDir)
        {
            try
            {
                HashSet<string> restored = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (string file in GetDBFiles(extractedDir))
                {
                    File.Copy(file, Path.Combine(appDataDir, Path.GetFileName(file)), true);
                    restored.Add(Path.GetFileName(file));
                }
                // Database files made after the backup go, so the set is the backup's again.
                foreach (string file in GetDBFiles(appDataDir).ToList())
                {
                    if (!restored.Contains(Path.GetFileName(file)))
                    {
                        File.Delete(file);
                    }
                }
                Directory.Delete(extractedDir, true);
                return true;
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine(ex.ToString(), ex.GetType().ToString());
                return false;
            }
        }

        /// <summary>
        /// Extracts zipPath to a new temporary folder (tempDir, set once created) and accepts it
        /// only when it holds database files. The caller deletes tempDir when it is not used.
        /// </summary>
        public static bool ZipCheck(string zipPath, out string tempDir)
        {
            tempDir = null;
            try
            {
                string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                Directory.CreateDirectory(dir);
                tempDir = dir;
                ZipFile.ExtractToDirectory(zipPath, dir);
                return GetDBFiles(dir).Any();
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine(ex.ToString(), ex.GetType().ToString());
                return false;
            }
        }
    }
}
