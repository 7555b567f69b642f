using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Sony.MemoryCardManagementUtility.Common;

namespace PSZTests
{
    /// <summary>
    /// Points ApplicationDataPath (and so the PSZ database) and the settings file at one temporary
    /// folder. Other test classes move the debug root and the settings file too (some into
    /// folders they delete, where settings are silently lost), so each PSZ test calls Use first.
    /// The SxS tests root the data folder in their own folders through RootAt.
    /// </summary>
    static class TempAppData
    {
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "psz-tests-" + Guid.NewGuid().ToString("N"));

        public static void Use()
        {
            RootAt(Dir);
            UseSettingsFile();
        }

        /// <summary>
        /// Creates dir and makes it ApplicationDataPath (debug mode).
        /// </summary>
        public static void RootAt(string dir)
        {
            Directory.CreateDirectory(dir);
            ApplicationDataPath.SetDebugMode(true);
            typeof(ApplicationDataPath).GetField("DebugRootPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, dir);
        }

        // Mono may set up SettingManager as soon as a method naming it is compiled, so only these
        // name it, and they run after the data folder is rooted.
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void UseSettingsFile()
        {
            if (!SettingManager.Initialize("SxSMmUtil.xml"))
            {
                throw new InvalidOperationException("settings file in " + Dir + " not writable");
            }
        }

        /// <summary>
        /// The database update flag that DataManagementLib keeps in the settings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetUpdating(bool value)
        {
            SettingManager.SetValue(SettingManager.XMLFileLocalMachineRootPath.SubPath("Common").SubKey<bool>("UpdateStatus"), value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool? Updating()
        {
            return SettingManager.GetValue(SettingManager.XMLFileLocalMachineRootPath.SubPath("Common").SubKey<bool>("UpdateStatus"));
        }
    }
}
