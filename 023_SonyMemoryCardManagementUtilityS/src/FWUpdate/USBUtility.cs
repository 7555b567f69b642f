/*
 * Looks up a disk device in WMI by its DeviceID, then walks up the Plug and Play device tree with
 * Configuration Manager calls to read the device IDs of its parent and grandparent nodes. It
 * returns the last backslash-separated segment of each ID. When the lookup fails or no disk
 * matches, empty strings are returned.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Management;

namespace Sony.MemoryCardManagementUtility.SxS.Main.FWUpdate
{
    /// <summary>
    /// USBのユーティリティ
    /// </summary>
    public static class USBUtility
    {
        /// <summary>
        /// 成功
        /// </summary>
        private const UInt32 CR_SUCCESS = 0;

        #region DLLImports

        /// <summary>
        /// These Configuration Manager functions are imported from setupapi.dll; with CharSet.Auto
        /// the string parameters are marshalled as Unicode on current Windows.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern int CM_Locate_DevNode(out UInt32 pdnDevInst, string pDeviceID, int ulFlags);

        [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern UInt32 CM_Get_Parent(out UInt32 pdnDevInst, UInt32 dnDevInst, int ulFlags);

        /// <summary>
        /// Writes the device instance ID of dnDevInst into the caller's buffer, whose length is
        /// given in characters.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Auto)]
        private static extern int CM_Get_Device_ID(UInt32 dnDevInst, IntPtr buffer, int bufferLen, int flags);

        #endregion

        #region シリアル番号取得

        /// <summary>
        /// シリアル番号の文字列を格納するクラス
        /// </summary>
        public class SerialStrings
        {
            /// <summary>
            /// コンストラクタ
            /// </summary>
            public SerialStrings()
            {
                // An empty result has both IDs set to empty strings rather than null.
                this.Myself = string.Empty;
                this.Parent = string.Empty;

            }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="value1"></param>
            /// <param name="value2"></param>
            public SerialStrings(string value1, string value2)
            {
                // In GetSerialString, value1 is the last segment of the disk's parent node ID and
                // value2 is that of the grandparent node.
                this.Myself = value1;
                this.Parent = value2;
            }

            /// <summary>
            /// USBチップのシリアル番号
            /// </summary>
            public string Myself { get; set; }

            /// <summary>
            /// SxSのシリアル番号
            /// </summary>
            public string Parent { get; set; }
        }

        /// <summary>
        /// デバイス名からシリアル番号を取得する
        /// </summary>
        /// <param name="pdrive"></param>
        /// <returns></returns>
        public static SerialStrings GetSerialString(string pdrive)
        {
            string manCardSerial = string.Empty;
            string mcReaderSerial = string.Empty;
            try
            {

                // Backslashes are doubled and single quotes escaped so that a device ID such as
                // \\.\PHYSICALDRIVE1 fits inside the quoted WQL string literal.
                ManagementObjectSearcher diskSearcher = new ManagementObjectSearcher();
                diskSearcher.Query.QueryString = "SELECT * FROM Win32_DiskDrive WHERE DeviceID = '" + pdrive.Replace("\\", "\\\\").Replace("'", "\\'") + "'";
                // If several disks match, the last one's IDs are kept; if none match, both stay
                // empty.
                foreach (ManagementObject mo in diskSearcher.Get())
                {
                    manCardSerial = GetParentDeviceID(mo["PNPDeviceID"].ToString());
                    mcReaderSerial = USBUtility.GetParentDeviceID(manCardSerial);
                }

                // Only the final segment after the last backslash is kept; for example "A\B\C"
                // becomes "C", and an empty ID stays empty.
                manCardSerial = manCardSerial != string.Empty ? manCardSerial.Split('\\').Last() : manCardSerial;
                mcReaderSerial = mcReaderSerial != string.Empty ? mcReaderSerial.Split('\\').Last() : mcReaderSerial;
            }

            catch (Exception ex)
            {
                // Errors are only logged; the method still returns a SerialStrings holding
                // whatever the two variables contain at that point.
                SxSDebugLog.WriteLine("[FWUpdate] Win32_DiskDrive error " + ex.ToString(), "WMI error.");
            }

            return new SerialStrings(manCardSerial, mcReaderSerial);
        }

        #region 親デバイスのシリアル番号取得

        /// <summary>
        /// 親ノードのIDを取得する
        /// </summary>
        /// <param name="childID"></param>
        /// <returns></returns>
        private static string GetParentDeviceID(string childID)
        {
            // Returns an empty string unless all three Configuration Manager calls return
            // CR_SUCCESS.
            string parentID = string.Empty;
            UInt32 devInstChild = 0;
            UInt32 devInstParent = 0;
            // The && short-circuits, so CM_Get_Parent runs only when the child node was located.
            if (CM_Locate_DevNode(out devInstChild, childID, 0) == CR_SUCCESS &&
                CM_Get_Parent(out devInstParent, devInstChild, 0) == CR_SUCCESS)
            {
                // The buffer holds 260 characters of the platform's default character size, and
                // the length passed to CM_Get_Device_ID is 260.
                IntPtr unsafeBuffer = Marshal.AllocHGlobal(260 * Marshal.SystemDefaultCharSize);
                if (CM_Get_Device_ID(devInstParent, unsafeBuffer, 260, 0) == CR_SUCCESS)
                {
                    // PtrToStringAuto reads the null-terminated ID in the platform's default
                    // character width, which matches the buffer size computed above.
                    parentID = Marshal.PtrToStringAuto(unsafeBuffer);
                    Marshal.FreeHGlobal(unsafeBuffer);
                }
            }

            return parentID;
        }
        #endregion

        #endregion
    }
}
