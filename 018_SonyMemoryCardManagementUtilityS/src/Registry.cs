/*
 * Declares the persisted settings for the SxS backup as typed keys under an SxS sub-path of the
 * local-machine settings root. Each key is created once, when the type loads, and is read or
 * written through SettingKey.
 */
using Sony.MemoryCardManagementUtility.Common;

namespace Sony.MemoryCardManagementUtility.SxS.BackUp
{
    /// <summary>
    /// レジストリのルート
    /// </summary>
    /// <remarks>本クラスは windows 固有</remarks>
    class Registry
    {
        private static SettingPath root = SettingManager.XMLFileLocalMachineRootPath.SubPath(@"SxS");

        /// DATAのCompareを行うか
        public static SettingKey<bool> IsVerifyRequired = root.SubKey<bool>(@"FileCompare");
        /// 次回バックアップ世代番号
        public static SettingKey<int> NextBackUpNumber = root.SubKey<int>(@"BackUpNumber");
        /// 前回のバックアップデート
        public static SettingKey<string> LastBackUpDate = root.SubKey<string>(@"BackUpDate");
        /// バックアップ先使用可能
        public static SettingKey<bool> IsBackUpDestinationEnabled0 = root.SubKey<bool>(@"BackUpEnable0");
        /// <summary>
        /// Each destination has its own enable flag, numbered 0 to 2 like the destination messages
        /// in MessageTable.
        /// </summary>
        public static SettingKey<bool> IsBackUpDestinationEnabled1 = root.SubKey<bool>(@"BackUpEnable1");
        public static SettingKey<bool> IsBackUpDestinationEnabled2 = root.SubKey<bool>(@"BackUpEnable2");
    }
}
