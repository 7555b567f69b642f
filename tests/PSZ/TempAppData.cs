using System;
using System.IO;
using Sony.MemoryCardManagementUtility.Common;

namespace PSZTests
{
    /// <summary>
    /// Points ApplicationDataPath (and so the XML settings and the PSZ database) at a new
    /// temporary folder: debug mode roots it at the working directory of its first use.
    /// </summary>
    static class TempAppData
    {
        public static readonly string Dir;

        static TempAppData()
        {
            string dir = Path.Combine(Path.GetTempPath(), "psz-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string old = Environment.CurrentDirectory;
            Environment.CurrentDirectory = dir;
            ApplicationDataPath.SetDebugMode(true);
            Dir = ApplicationDataPath.GetPath();
            Environment.CurrentDirectory = old;
        }
    }
}
