/*
 * Defines the settings keys for the format feature under the MSZ path: the last chosen format mode
 * and the switch for timing logs.
 */
using Sony.MemoryCardManagementUtility.Common;


namespace Sony.MemoryCardManagementUtility.MSZ.Format
{
    class Registry
    {
        private static SettingPath MSZRoot
            = SettingManager.XMLFileLocalMachineRootPath.SubPath("MSZ");

        public static SettingKey<int> FormatType
            = MSZRoot.SubKey<int>("FormatFormatType");
        public static SettingKey<bool> PerformanceDebugMode
            = MSZRoot.SubKey<bool>("PerformanceDebugMode");
    }
}
