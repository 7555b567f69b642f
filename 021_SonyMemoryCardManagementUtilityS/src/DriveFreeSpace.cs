/*
 * Formats a drive's free space through ByteConverter.ToGB, returning "-" when the drive is null or
 * its free space cannot be read.
 */
#region Using

using System;

using Sony.MemoryCardManagementUtility.SxS.Main;
using Sony.MemoryCardManagementUtility.Common;

#endregion

namespace Sony.MemoryCardManagementUtility.SxS.Information
{
    internal class DriveFreeSpace
    {
        public static string GetString(System.IO.DriveInfo dInfo)
        {
            if (dInfo == null)
            {
                return "-";
            }
 
            long totalFreeSpace;

            try
            {
                // TotalFreeSpace throws for a drive that is not ready; that case is reported as
                // "-".
                totalFreeSpace = dInfo.TotalFreeSpace;
            }
            catch (Exception)
            {
                return "-";
            }

            return ByteConverter.ToGB(totalFreeSpace);
        }
    }
}
