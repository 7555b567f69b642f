/*
 * Turns a drive's total free space into a display string, switching from GB to TB formatting at 1
 * TiB, and returns "-" when the drive is null or its free space cannot be read.
 */
using System;
using System.IO;
using Sony.MemoryCardManagementUtility.Common;

namespace Sony.MemoryCardManagementUtility.PSZ.Information
{
    class DriveFreeSpace
    {
        /// <summary>
        /// プロパティとして保持しなくていいだろう
        /// </summary>
        /// <returns></returns>
        public static string GetString(DriveInfo dInfo)
        {
            if (dInfo == null)
            {
                return "-";
            }

            long freeSpaceByte = 0L;

            // 空き容量を取ってくる（取れなかったら "-"）
            try
            {
                freeSpaceByte = dInfo.TotalFreeSpace;
            }
            catch (Exception)
            {
                return "-";
            }

            // 文字に戻して返す
            // 1099511627775(1048575.999...MB) と 1099511627776(1048576MB) をGBとTBの分岐にする
            // 小数第三位まで照合するとそうなる
            if (freeSpaceByte > 1099511627775)
            {
                return ByteConverter.ToTB(freeSpaceByte);
            }
            else
            {
                return ByteConverter.ToGB(freeSpaceByte);
            }
        }
    }
}
