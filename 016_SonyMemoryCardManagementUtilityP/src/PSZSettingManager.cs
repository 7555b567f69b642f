/*
 * Reads and writes the PSZ program's settings through SettingManager, each value addressed as a
 * key under one of two cached root paths. Each root is built lazily on the first access and then
 * reused by every getter and setter. Installer values that hold lists are single strings split on
 * Settings.SeperateChar, whose default is a comma. User values carry fallbacks where the getter
 * supplies one, so a fresh install still gets usable numbers.
 */
using Sony.MemoryCardManagementUtility.Common;
using Sony.MemoryCardManagementUtility.PSZ.Main.Properties;
using System;

namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
    /// <summary>
    /// User settings live in the local-machine XML store. Installer settings are read from the
    /// local-machine registry, both under the "PSZ" root.
    /// </summary>
    public class PSZSettingManager
    {
        #region 定数
        /// <summary>
        /// Both roots sit under this subpath, and the key constants below are leaf names joined
        /// beneath it.
        /// </summary>
        static private string ROOT = "PSZ";

        static private string KEY_INDEX_LAST_SELECTED_FUNCTION = "SelectFunction";
        static private string KEY_REWRITINGLIFE_CAUTION = "RewritingLifeCaution";
        static private string KEY_EXPORT_FILE_PATH = "ExportPath";
        static private string KEY_TAB_LIST = "MediaTabList";
        static private string KEY_MEDIA_TAB_TITLE = "MediaTabTitleList";
        /// <summary>
        /// These strings are the stored key names, spelling included; changing one would stop
        /// existing values from being found.
        /// </summary>
        static private string KEY_FUNCTIONIFNO_LIST = "FuntionList";
        static private string KEY_COLUMNVISIBILLITY_ROOT = "ColumnVisibillity";
        static private string KEY_MEDIA_VISIBILLITY = "MediaVisibillity";
        #endregion

        #region プライベート
        static private SettingPath _basePath = null; // 設定可能な値のあるXMLファイルのルートパス データ
        static private SettingPath DynamicSettingPath // 設定可能な値のあるXMLファイルのルートパス データ
        {
            get
            {
                // Built on first access; if SubPath throws, the field stays null, this access
                // returns null, and the next access tries again.
                if (null == _basePath)
                {
                    try
                    {
                        _basePath = SettingManager.XMLFileLocalMachineRootPath.SubPath(ROOT);
                    }
                    catch (Exception)
                    {
                        _basePath = null;
                    }
                }

                return _basePath;
            }
            set
            {
            }
        }
        static private SettingPath _staticSettingBasePath = null; // 設定可能な値のあるレジストリのルートパス インストーラー データ
        static private SettingPath StaticSettingBasePath // 設定可能な値のあるレジストリのルートパス インストーラー データ
        {
            get
            {
                if (null == _staticSettingBasePath)
                {
                    // Unlike the XML root, a failure here is not caught and reaches the caller.
                    _staticSettingBasePath = SettingManager.RegistryLocalMachineRootPath.SubPath(ROOT);
                }

                return _staticSettingBasePath;
            }
            set
            {
            }
        }
        #endregion

        #region インストーラー設定
        static public string[] GetMediaTabList()
        {
            // The stored string is split as is; for example, "A,B" gives ["A", "B"], and an empty
            // string gives a single empty element.
            return SettingManager.GetValue(StaticSettingBasePath.SubKey<string>(KEY_TAB_LIST)).Split(Settings.Default.SeperateChar);
        }
        static public string[] GetTabHeaderArray()
        {
            return SettingManager.GetValue(StaticSettingBasePath.SubKey<string>(KEY_MEDIA_TAB_TITLE)).Split(Settings.Default.SeperateChar);
        }
        static public string[] GetFuctionTitleArray(string TabTitle)
        {
            // A tab's function list and each function's information sit one level down, in a
            // subkey named after the tab title.
            return SettingManager.GetValue(StaticSettingBasePath.SubKey<string>(TabTitle, KEY_FUNCTIONIFNO_LIST)).Split(Settings.Default.SeperateChar);
        }
        static public string GetFunctionInformation(string TabTitle, string FunctionName)
        {
            return SettingManager.GetValue(StaticSettingBasePath.SubKey<string>(TabTitle, FunctionName));
        }
        #endregion

        #region ユーザー設定
        static public void SetRewritingLifeCaution(int SetValue)
        {
            SettingManager.SetValue(DynamicSettingPath.SubKey<int>(KEY_REWRITINGLIFE_CAUTION), SetValue);
        }
        static public int GetRewritingLifeCaution()
        {
            // Falls back to 20 when no value is stored.
            return SettingManager.GetValueDefault(DynamicSettingPath.SubKey<int>(KEY_REWRITINGLIFE_CAUTION), 20);
        }
        static public void SetLastSelectedFunctionIndex(int SetValue)
        {
            SettingManager.SetValue(DynamicSettingPath.SubKey<int>(KEY_INDEX_LAST_SELECTED_FUNCTION), SetValue);
        }
        static public int GetLastSelectedFunctionIndex()
        {
            // Falls back to index 0 when no value is stored.
            return SettingManager.GetValueDefault(DynamicSettingPath.SubKey<int>(KEY_INDEX_LAST_SELECTED_FUNCTION), (int)0);
        }
        static public void SetExportFilePath(string SetValue)
        {
            SettingManager.SetValue(DynamicSettingPath.SubKey<string>(KEY_EXPORT_FILE_PATH), SetValue);
        }
        static public string GetExportFilePath(string DeaultPath)
        {
            // The caller supplies the path that is returned when none is stored.
            return SettingManager.GetValueDefault(DynamicSettingPath.SubKey<string>(KEY_EXPORT_FILE_PATH), DeaultPath);
        }
        static public void SetColumnVisibleState(string ColumnName, string SetValue)
        {
            // Each column gets its own key beneath the ColumnVisibillity group, named by
            // ColumnName, and its state is stored as a string rather than a bool.
            SettingManager.SetValue(DynamicSettingPath.SubKey<string>(KEY_COLUMNVISIBILLITY_ROOT, ColumnName), SetValue);
        }
        static public string GetColumnVisibleState(string ColumnName)
        {
            return SettingManager.GetValue(DynamicSettingPath.SubKey<string>(KEY_COLUMNVISIBILLITY_ROOT, ColumnName));
        }
        static public void SetMediaVisibleState(bool SetValue)
        {
            SettingManager.SetValue(DynamicSettingPath.SubKey<bool>(KEY_MEDIA_VISIBILLITY), SetValue);
        }
        static public bool? GetMediaVisibleState()
        {
            // The result is a nullable bool and no default is supplied, unlike the int getters
            // above.
            return SettingManager.GetValue(DynamicSettingPath.SubKey<bool>(KEY_MEDIA_VISIBILLITY));
        }
        #endregion
    }
}
