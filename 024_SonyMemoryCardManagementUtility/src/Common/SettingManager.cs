/*
 * Reads and writes typed settings held behind SettingPath roots: two registry roots and an XML
 * file in the application data folder. A caller builds a SettingKey<T> by walking SubPath and
 * SubKey from a root. SettingManager then passes each read or write to that key's SettingKeyHolder
 * under one shared lock, and stores bools as the ints 0 and 1. Initialize can point the XML root
 * at another file, then checks the file by writing a timestamp and reading it back, and checks
 * that its version is 0. The class also reads installer values from the local-machine registry
 * root and manages a shortcut in the user's Startup folder.
 */
using System;
using System.Globalization;

using Microsoft.Win32;

namespace Sony.MemoryCardManagementUtility.Common
{
    public class SettingManager
    {
        #region Paths
        private const string RegistryRootPath = @"Software\Sony Corporation\SxSMemoryMediaUtility";
        private const string SharedXMLFileName = @"SxSMmUtil.xml";

        public static SettingPath RegistryCurrentUserRootPath =
            new RegistrySettingPath(RegistryRootPath, true);

        public static SettingPath RegistryLocalMachineRootPath =
            new RegistrySettingPath(RegistryRootPath, false);

        /// <summary>
        /// The field is not readonly, because Initialize may replace it with a path to another file
        /// name. Any key built by SubKey before that replacement was built from the earlier
        /// instance.
        /// </summary>
        public static SettingPath XMLFileLocalMachineRootPath =
            new XMLSettingPath(System.IO.Path.Combine(ApplicationDataPath.GetPath(), SharedXMLFileName), "root"); // NOTE: Don't dispose.
        #endregion

        #region Common value conter
        /// <summary>
        /// One lock serves every key and every root, so each single get or set runs alone. A
        /// sequence of calls, such as the check in checkXMLWritable, is not atomic as a whole.
        /// </summary>
        private static object lockObj = new object();

        /// <summary>
        /// A missing value stays null, and any nonzero int counts as true, so a stored 2 or -1
        /// reads back as true.
        /// </summary>
        private static bool? intAsBool(int? value)
        {
            if (!value.HasValue) return null;
            return value.Value != 0;
        }

        private static int boolAsInt(bool value)
        {
            return value ? 1 : 0;
        }
        #endregion

        #region GetValue
        public static string GetValue(SettingKey<string> key)
        {
            lock (lockObj)
            {
                return key.Holder.GetStringValue();
            }
        }

        public static int? GetValue(SettingKey<int> key)
        {
            lock (lockObj)
            {
                return key.Holder.GetIntValue();
            }
        }

        /// <summary>
        /// A bool is stored as an int, so this read goes through GetIntValue, and a missing value
        /// comes back as null rather than false.
        /// </summary>
        public static bool? GetValue(SettingKey<bool> key)
        {
            lock (lockObj)
            {
                return intAsBool(key.Holder.GetIntValue());
            }
        }
        #endregion

        #region SetValue
        public static void SetValue(SettingKey<string> key, string value)
        {
            lock (lockObj)
            {
                key.Holder.SetStringValue(value);
            }
        }

        public static void SetValue(SettingKey<int> key, int value)
        {
            lock (lockObj)
            {
                key.Holder.SetIntValue(value);
            }
        }

        public static void SetValue(SettingKey<bool> key, bool value)
        {
            lock (lockObj)
            {
                key.Holder.SetIntValue(boolAsInt(value));
            }
        }
        #endregion

        #region GetValueDefault
        /// <summary>
        /// The fallback is used only when the read gives null. A stored empty string is returned as
        /// it is.
        /// </summary>
        public static string GetValueDefault(SettingKey<string> key, string value)
        {
            return GetValue(key) ?? value;
        }

        public static int GetValueDefault(SettingKey<int> key, int value)
        {
            return GetValue(key) ?? value;
        }

        public static bool GetValueDefault(SettingKey<bool> key, bool value)
        {
            bool? readValue = GetValue(key);
            return readValue ?? value;
        }
        #endregion

        #region SetValueForCheck
        /// <summary>
        /// Returns whatever the holder reports. The base SettingKeyHolder returns false unless a
        /// subclass overrides this method.
        /// </summary>
        public static bool SetValueForCheck(SettingKey<string> key, string value)
        {
            lock (lockObj)
            {
                return key.Holder.SetStringValueForCheck(value);
            }
        }
        #endregion

        #region Force Operation
        /// <summary>
        /// Under the base SettingKeyHolder this does nothing. Only holders that override
        /// ForceInitialize act on it.
        /// </summary>
        public static void ForceInitialize<T>(SettingKey<T> key)
        {
            lock (lockObj)
            {
                key.Holder.ForceInitialize();
            }
        }
        #endregion

        #region Initialize
        /// <summary>
        /// The path is a file name joined to the application data folder. The version check runs
        /// only if the write check passes. Any exception, including one from ErrorAction, makes the
        /// result false.
        /// </summary>
        public static bool Initialize(string path = null, Action ErrorAction = null)
        {
            try
            {
                if (path is not null)
                {
                    XMLFileLocalMachineRootPath = new XMLSettingPath(System.IO.Path.Combine(ApplicationDataPath.GetPath(), path), "root");
                }
                return checkXMLWritable(ErrorAction) && checkXMLFileVersion();
            }
            catch(Exception)
            {
                return false;
            }

        }
        private const string XMLFileVersionKey = "@FileVersion";
        private const string XMLInitializedDateKey = "@InitializedDate";

        /// <summary>
        /// First writes "" as a probe. If that write fails and ErrorAction is given, it calls
        /// ErrorAction, force-initializes the key and writes "" again. It then reads back "",
        /// writes the current timestamp and returns true only if that timestamp reads back
        /// unchanged.
        /// </summary>
        private static bool checkXMLWritable(Action ErrorAction)
        {
            var InitializedDate = XMLFileLocalMachineRootPath.SubKey<string>(XMLInitializedDateKey);

            // Gives a 14-digit local time with one-second resolution. The invariant culture keeps
            // the digits the same on every system locale.
            string today = DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture.DateTimeFormat);

            // When no ErrorAction is given, a failed probe is not retried, and the read-back check
            // below settles the result.
            if (!SetValueForCheck(InitializedDate, ""))
            {
                if (ErrorAction is not null)
                {
                    SxSDebugLog.WriteLine("Creation of the setting file started.",
                        "Creation of the setting file started.");
                    ErrorAction();
                    ForceInitialize(InitializedDate);
                    SetValue(InitializedDate, "");
                    SxSDebugLog.WriteLine("Creation of the setting file completed.",
                        "Creation of the setting file completed.");
                }
            }
            // A null read-back also differs from "", so an unreadable value returns false here.
            if (GetValue(InitializedDate) != "")
            {
                return false;
            }
            SetValue(InitializedDate, today);
            return GetValue(InitializedDate) == today;
        }

        private static bool checkXMLFileVersion()
        {
            // The version is read as an int. A missing value is created as 0, and any other stored
            // number makes Initialize return false.
            var FileVersion = XMLFileLocalMachineRootPath.SubKey<int>(XMLFileVersionKey);
            if (GetValue(FileVersion) == null)
            {
                SetValue(FileVersion, 0);
            }
            return GetValue(FileVersion) == 0;
        }
        #endregion

        #region Installer settings
        // Value names under the installer's registry root (see the .reg file beside the exe).
        private const string MediaListKey = "MediaList";
        private const string MainInfoKey = "MainInfo";
        private const string JsonHashKey = "JsonHash";
        private const char SeperateChar = ',';

        /// <summary>
        /// The media names, in tab order. Each names a subkey of the installer's root.
        /// </summary>
        public static string[] GetMediaNameArray()
        {
            // The list is split on commas: "A,B" gives ["A","B"], and "" gives one empty element.
            // If the value is absent, GetValue returns null and Split throws, which reaches the
            // caller.
            return GetValue(RegistryLocalMachineRootPath.SubKey<string>(MediaListKey)).Split(SeperateChar);
        }

        /// <summary>
        /// [0] the media main's dll path, [1] its class name.
        /// </summary>
        public static string[] GetMainInfoArray(string media)
        {
            // Here media is a subpath under the root and MainInfo is the value inside it. A
            // missing value makes Split throw, as in GetMediaNameArray.
            return GetValue(RegistryLocalMachineRootPath.SubKey<string>(media, MainInfoKey)).Split(SeperateChar);
        }

        /// <summary>
        /// SHA-256 (uppercase hex) of mmu_1.json as installed; null when not installed.
        /// </summary>
        public static string GetJsonHashValue()
        {
            return GetValue(RegistryLocalMachineRootPath.SubKey<string>(JsonHashKey));
        }
        #endregion

        #region Start at logon
        private const string StartupKey = "StartUp";

        /// <summary>
        /// The path is computed again on each access, from the current user's Startup folder and
        /// the application name with ".lnk" added.
        /// </summary>
        private static string StartUpFilePath
        {
            get
            {
                return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), ApplicationDataPath.ApplicationName + ".lnk");
            }
        }

        public static bool GetStartupStatus()
        {
            // If no value is stored, this reports false.
            return GetValueDefault(XMLFileLocalMachineRootPath.SubKey<bool>(StartupKey), false);
        }

        public static void SetStartupStatus(bool value)
        {
            SetValue(XMLFileLocalMachineRootPath.SubKey<bool>(StartupKey), value);
        }

        /// <summary>
        /// Puts a shortcut to the running exe in the user's Startup folder.
        /// </summary>
        public static void CopyStartUpFile()
        {
            try
            {
                // WScript.Shell is created by ProgID and used through dynamic late binding. Any
                // COM or reflection failure is logged, not thrown.
                dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
                dynamic shortcut = shell.CreateShortcut(StartUpFilePath);
                shortcut.TargetPath = System.Reflection.Assembly.GetEntryAssembly().Location;
                shortcut.Save();
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine(ex.ToString(), ex.GetType().ToString());
            }
        }

        public static void DeleteStartUpFile()
        {
            try
            {
                // File.Delete does not throw when the file is missing. Other failures are logged.
                System.IO.File.Delete(StartUpFilePath);
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine(ex.ToString(), ex.GetType().ToString());
            }
        }
        #endregion
    }


    public abstract class SettingPath
    {
        protected abstract SettingPath SubPathInner(string sub);
        protected abstract SettingKey<T> SubKeyInner<T>(string key);

        /// <summary>
        /// Applies each name in order, starting from this path. It stops and returns null once a
        /// step gives null, and it returns this path when subs is empty.
        /// </summary>
        public SettingPath SubPath(params string[] subs)
        {
            SettingPath path = this;
            foreach (var subOne in subs)
            {
                path = path.SubPathInner(subOne);
                if (path is null) break;
            }
            return path;
        }

        /// <summary>
        /// The last name is the value and the names before it form the path. For example,
        /// SubKey&lt;int&gt;("minPosition","x") becomes
        /// SubPath("minPosition").SubKeyInner&lt;int&gt;("x"). Passing no names throws.
        /// </summary>
        public SettingKey<T> SubKey<T>(params string[] subs)
        {
            if (subs.Length < 1) throw new ArgumentOutOfRangeException();

            string key = subs[subs.Length - 1];
            var paths = new string[subs.Length - 1];
            Array.Copy(subs, paths, paths.Length);

            return SubPath(paths).SubKeyInner<T>(key);
        }
    }


    /// <summary>
    /// T only selects the SettingManager overload that is used; the holder does the typed storage.
    /// The constructor is internal, so only this assembly can create keys.
    /// </summary>
    public class SettingKey<T>
    {
        internal SettingKeyHolder Holder { get; set; }

        internal SettingKey(SettingKeyHolder holder)
        {
            this.Holder = holder;
        }
    }


    internal abstract class SettingKeyHolder
    {
        public abstract string GetStringValue();
        public abstract int? GetIntValue();
        public abstract void SetStringValue(string value);
        public abstract void SetIntValue(int value);
        /// <summary>
        /// Both defaults are weak: a forced initialize does nothing, and a checked write always
        /// reports failure. Each storage kind overrides them as it needs.
        /// </summary>
        public virtual void ForceInitialize() { }
        public virtual bool SetStringValueForCheck(string value) { return false; }
    }
}
