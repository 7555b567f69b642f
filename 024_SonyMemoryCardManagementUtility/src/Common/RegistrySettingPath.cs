/*
 * Maps the setting path and key model onto the Windows registry. A RegistrySettingPath holds a key
 * path and whether it lives under HKEY_CURRENT_USER or HKEY_LOCAL_MACHINE. Child paths append a
 * backslash-separated segment and keep the same hive. Each key holder names one value under its
 * parent's key and opens that key only for the length of one read or write. Errors are logged
 * through SxSDebugLog and swallowed.
 */
using System;
using Microsoft.Win32;
using Sony.MemoryCardManagementUtility;

namespace Sony.MemoryCardManagementUtility.Common
{
    internal class RegistrySettingPath : SettingPath
    {
        public bool IsUserLocal { get; set; }
        public string Path { get; set; }

        public RegistrySettingPath(string path, bool isUserLocal = true)
        {
            this.IsUserLocal = isUserLocal;
            this.Path = path;
        }

        protected override SettingPath SubPathInner(string sub)
        {
            // A path "Software\App" with sub "Window" becomes "Software\App\Window".
            return new RegistrySettingPath(this.Path + "\\" + sub, this.IsUserLocal);
        }

        protected override SettingKey<T> SubKeyInner<T>(string key)
        {
            return new SettingKey<T>(new RegistrySettingKeyHolder(this, key));
        }
    }

    internal class RegistrySettingKeyHolder : SettingKeyHolder
    {
        public RegistrySettingPath Parent { get; set; }
        public string Key { get; set; }

        public RegistrySettingKeyHolder(RegistrySettingPath parent, string key)
        {
            this.Parent = parent;
            this.Key = key;
        }

        private RegistryKey openSubKey(bool isWritable)
        {
            // IsUserLocal defaults to true in the path constructor, so the current user's hive is
            // used unless a caller passes false.
            RegistryKey root = (this.Parent.IsUserLocal ? Registry.CurrentUser : Registry.LocalMachine);
            // Opens an existing key only; OpenSubKey returns null instead of creating a key that
            // is absent.
            return root.OpenSubKey(this.Parent.Path, isWritable);
        }

        private T getValue<T>() 
        {
            T result = default(T);
            try
            {
                using (RegistryKey rk = this.openSubKey(false))
                {
                    // A missing key or value leaves the default, which is null for both string and
                    // int?.
                    if (rk != null)
                    {
                        object obj = rk.GetValue(this.Key);
                        if (obj != null)
                        {
                            // The stored object is cast directly. Reading a DWORD value as a
                            // string throws here, is logged, and returns null.
                            result = (T)obj;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine(ex.ToString(), ex.GetType().ToString());
            }

            return result;
        }

        private void setValue(Object obj)
        {
            try
            {
                using (RegistryKey rk = this.openSubKey(true))
                {
                    // openSubKey never creates keys, so for a missing key rk is null and this call
                    // throws; the error is logged and nothing is written.
                    rk.SetValue(this.Key, obj);
                }
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine(ex.ToString(), ex.GetType().ToString());
            }
        }

        public override string GetStringValue()
        {
            return this.getValue<string>();
        }

        public override int? GetIntValue()
        {
            return this.getValue<int?>();
        }

        public override void SetStringValue(string value)
        {
            this.setValue(value);
        }

        public override void SetIntValue(int value)
        {
            // A boxed int is passed, which the registry API stores as a DWORD.
            this.setValue(value);
        }
    }
}
