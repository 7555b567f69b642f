/*
 * Defines two integer setting keys, FormatFormatType and FormatFileSystem, both under a PSZ
 * sub-path of the local-machine XML settings root.
 */
using System;

using Common = Sony.MemoryCardManagementUtility.Common;

using RegPath = System.String;

namespace Sony.MemoryCardManagementUtility.PSZ.Format
{
    class Registry
    {
        static Common.SettingPath root = Common.SettingManager.XMLFileLocalMachineRootPath.SubPath("PSZ");

        public static Common.SettingKey<int> FormatType = root.SubKey<int>("FormatFormatType");

        public static Common.SettingKey<int> FileSystem = root.SubKey<int>("FormatFileSystem");
    }
}
