using System;
using System.IO;
using System.Reflection;
using Sony.MemoryCardManagementUtility.Common;

namespace PSZTests
{
    /// <summary>
    /// Points ApplicationDataPath (and so the PSZ database) at one temporary folder. Other test
    /// classes move the debug root too, so each PSZ test calls Use before it starts.
    /// </summary>
    static class TempAppData
    {
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "psz-tests-" + Guid.NewGuid().ToString("N"));

        public static void Use()
        {
            Directory.CreateDirectory(Dir);
            ApplicationDataPath.SetDebugMode(true);
            typeof(ApplicationDataPath).GetField("DebugRootPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Dir);
        }
    }
}
