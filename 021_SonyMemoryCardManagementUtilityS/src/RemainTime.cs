using System;
using System.Collections.Generic;

namespace Sony.MemoryCardManagementUtility.SxS.Information
{
    /// <summary>
    /// Estimates the recording minutes left on a card for each recording mode.
    /// </summary>
    public class RemainTime
    {
        /// <summary>
        /// Card geometry and free space the estimate is made from.
        /// </summary>
        public class SxSMediaParameter
        {
            public ushort Page_Bytes { get; set; }      // bytes per page
            public ushort PG_PageNum { get; set; }      // pages per page group
            public uint EB_PageNum { get; set; }        // pages per erase block
            public long TotalCapacity { get; set; }     // free erase blocks

            /// <summary>
            /// Bytes per erase block.
            /// </summary>
            public long EB_Bytes
            {
                get { return (long)Page_Bytes * EB_PageNum; }
            }
        }

        /// <summary>
        /// Recording modes and their total bit rate (Mbit/s).
        /// </summary>
        private static readonly Dictionary<string, int> BitRates = new Dictionary<string, int>()
        {
            { "50 Mbps", 50 }, { "35 Mbps", 35 }, { "25 Mbps", 25 }, { "18 Mbps", 18 },
        };

        /// <summary>
        /// Modes each file system records in; any other, or none, gets them all.
        /// </summary>
        private static readonly Dictionary<string, string[]> FormatKeys = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "FAT32", new[] { "35 Mbps", "25 Mbps", "18 Mbps" } },
            { "exFAT", new[] { "50 Mbps", "35 Mbps", "25 Mbps", "18 Mbps" } },
            { "UDF", new[] { "50 Mbps", "35 Mbps", "25 Mbps" } },
        };

        /// <summary>
        /// The recording modes for a drive format (DriveInfo.DriveFormat).
        /// </summary>
        public List<string> GetFormatKeys(string driveFormat)
        {
            string[] keys;
            if (driveFormat == null || !FormatKeys.TryGetValue(driveFormat, out keys))
            {
                return new List<string>(BitRates.Keys);
            }
            return new List<string>(keys);
        }

        /// <summary>
        /// Whole minutes that the free erase blocks hold in the given mode. Data is written in
        /// page groups, so pages past the last whole group of an erase block stay unused.
        /// </summary>
        public double Calc(string formatKey, SxSMediaParameter param)
        {
            long blockBytes = param.EB_Bytes;
            if (param.PG_PageNum != 0)
            {
                blockBytes = (param.EB_PageNum / param.PG_PageNum) * param.PG_PageNum * (long)param.Page_Bytes;
            }
            double seconds = (double)(param.TotalCapacity * blockBytes) * 8 / (BitRates[formatKey] * 1000000.0);
            return Math.Floor(seconds / 60);
        }
    }
}
