/*
 * Reads the tab and function layout from a static settings tree, and reads and writes per-machine
 * choices (last selected function index, media visibility) in a dynamic one. Both trees sit under
 * the ROOT subpath. Each root path is built on first use and cached in a static field. Lists are
 * stored as one string and split on the configured SeperateChar, ',' by default, so "A,B" yields
 * two entries.
 */
using System;
using Sony.MemoryCardManagementUtility.Common;

namespace Sony.MemoryCardManagementUtility.MSZ.Main
{
    /// <summary>
    /// XMLを更新するクラス
    /// </summary>
	/*
	 * Sony_Pro_Mem_SDK_PG_List_MSZ_SMS_Ver1_0_CS.xls
	 * A.1 静的ファイル（XMLファイル）
	 */
	public class MSSettingManager
	{
        private static String ROOT = "MSZ";
        private static String KEY_INDEX_LAST_SELECTED_FUNCTION = "SelectFunction";
        private static String KEY_TAB_LIST = "MediaTabList";
        private static String KEY_MEDIA_TAB_TITLE = "MediaTabTitleList";
        private static String KEY_FUNCTIONIFNO_LIST = "FuntionList";
        private static String KEY_MEDIA_VISIBILLITY = "MediaVisibillity";

        // ユーザ環境設定値の格納ファイルの基点ルート
        private static SettingPath _basePath = null;

        // アプリケーション既定値の格納ファイルの基点ルート
        private static SettingPath _staticSettingBasePath = null;

        /// <summary>
        /// The path is built once and cached. If SubPath throws, the exception is swallowed, null
        /// is returned, and the next access tries again.
        /// </summary>
        private static SettingPath DynamicSettingPath
        {
            get
            {
                if (_basePath == null)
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
            // Assigned values are discarded, so the path can only come from the getter.
            set{}
        }

        /// <summary>
        /// Unlike DynamicSettingPath, exceptions from SubPath are not caught here and reach the
        /// caller. A successful result is cached.
        /// </summary>
        private static SettingPath StaticSettingBasePath
        {
            get
            {
                if (_staticSettingBasePath == null)
                {
                    _staticSettingBasePath = SettingManager.RegistryLocalMachineRootPath.SubPath(ROOT);
                }
                return _staticSettingBasePath;
            }
            set{}
        }

        /* ● GetMediaTabList
         * 画面に必要なリストを取得
         *  引数：なし
         *  応答：String[]＝String[0]＝画面名
         */
        public static string[] GetMediaTabList()
        {
            // The stored string is split on SeperateChar: "A,B,C" gives three tab names, and an
            // empty string gives one empty entry.
            return SettingManager.GetValue(StaticSettingBasePath.SubKey<string>(KEY_TAB_LIST)).Split(Properties.Settings.Default.SeperateChar);
        }

        /* ● GetTabHeaderArray
         * 画面に必要なリストを取得
         *  引数：なし
         *  応答：String[]＝String[0]＝画面名
         */
        public static string[] GetTabHeaderArray()
        {
            // Header message keys are stored in the same order as GetMediaTabList, because Main
            // pairs the two arrays by index.
            return SettingManager.GetValue(StaticSettingBasePath.SubKey<string>(KEY_MEDIA_TAB_TITLE)).Split(Properties.Settings.Default.SeperateChar);
        }

        /* ● GetFuctionTitleArray
         * 機能名のリストを取得
         *  引数：TabTitle＝画面名
         *  応答：String[]＝String[0]＝機能名
         */
        public static string[] GetFuctionTitleArray(string TabTitle)
        {
            // Function titles are read under the tab's own subkey, so each tab name selects its
            // own list.
            return SettingManager.GetValue(StaticSettingBasePath.SubKey<string>(TabTitle, KEY_FUNCTIONIFNO_LIST)).Split(Properties.Settings.Default.SeperateChar);
        }

        /* ● GetFunctionInformation
         * 機能に必要な情報を取得
         *  引数：TabTitle＝画面名　FunctionName＝機能名
         *  応答：string＝機能情報
         */
        public static string GetFunctionInformation(string TabTitle, string FunctionName)
        {
            // Returns one raw record, which Main splits into fields at IndexFunctionName,
            // IndexFunctionDLLName and IndexFunctionClass (0, 1 and 2 by default).
            return SettingManager.GetValue(StaticSettingBasePath.SubKey<string>(TabTitle, FunctionName));
        }
        
        /* ● SetLastSelectedFunctionIndex
         * 最後に選択した機能のインデックスを保存
         *  引数：SetValue＝機能のインデックス
         *  応答：なし
         */
        public static void SetLastSelectedFunctionIndex(Int32 SetValue)
        {
            SettingManager.SetValue(DynamicSettingPath.SubKey<Int32>(KEY_INDEX_LAST_SELECTED_FUNCTION), SetValue);
        }

        /* ● GetLastSelectedFunctionIndex
         * 最後に選択した機能のインデックスを取得
         *  引数：なし
         *  応答：Int32＝機能のインデックス
         */
        public static Int32 GetLastSelectedFunctionIndex()
        {
            // 0 is passed as the default for when no index has been stored.
            return SettingManager.GetValueDefault(DynamicSettingPath.SubKey<Int32>(KEY_INDEX_LAST_SELECTED_FUNCTION), 0);
        }


        /* ● SetMediaVisibleState
         * メディアの表示有無を保存
         *  引数：SetValue＝表示有無
         *  応答：なし
         */
        public static void SetMediaVisibleState(bool SetValue)
        {
            // Main.IsVisible calls this only when the visibility value actually changes.
            SettingManager.SetValue(DynamicSettingPath.SubKey<Boolean>(KEY_MEDIA_VISIBILLITY), SetValue);
        }

        /* ● GetMediaVisibleState
         * LocalMachine の表示有無を取得
         *  応答：Boolean＝表示有無 or null＝存在しない
         */
        public static bool? GetMediaVisibleState()
        {
            // A null result means no value is stored, and Main treats that the same as true.
            return SettingManager.GetValue(DynamicSettingPath.SubKey<Boolean>(KEY_MEDIA_VISIBILLITY)) ;
        }

    }
}
