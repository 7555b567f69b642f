/*
 * Reads one drive through the native format wrapper and turns each member disk it reports into a
 * DiskInformation record, with the disk's health and two raw S.M.A.R.T. values worked out by
 * DiskSmartUtility. GetDiskInformation is the entry point, and GetRAIDSetting maps the wrapper's
 * RAID mode onto the program's own enum. An unreadable drive and an exception both come back as
 * null, so callers can tell a failure apart from an empty list.
 */
using System;
using System.Collections.Generic;

using Sony.PSFUtilWrapper;
using static Sony.MemoryCardManagementUtility.PSZ.Main.PSZMediaStatusLib;
using static Sony.MemoryCardManagementUtility.PSZ.Main.StorageIdentify;

namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
    /// <summary>
    /// Reads a drive through the native wrapper and describes each member disk, its health judged
    /// from its S.M.A.R.T. values.
    /// </summary>
    public static class PSFUtilWrapperTool
    {
        /// <summary>
        /// One member disk of a drive (two for a T-Box pair).
        /// </summary>
        public class DiskInformation
        {
            /// <summary>
            /// Vendor, product, series, total sectors, sector size and RAID are read once per drive
            /// and repeated in every disk's record; serial, firmware and model differ per disk.
            /// </summary>
            public string VendorID;
            public string ProductID;
            public StorageSeries Series;
            public string SerialNo;
            public string FWVersion;
            public string DiskModelName;
            public ulong TotalSector;
            public int SectorSize;
            public RAIDSetting Raid;
            public PSZMediaStatus DiskStatus;
            public ulong BFRawValue;
            public ulong C0RawValue;
        }

        /// <summary>
        /// ドライブのディスク情報を取得します。
        /// </summary>
        /// <param name="drive">ドライブ名</param>
        /// <returns>ディスクごとの情報。読めなかった場合はnull</returns>
        public static List<DiskInformation> GetDiskInformation(string drive)
        {
            try
            {
                // Both wrappers are disposed when the block ends, including on the early null
                // return.
                using (PSFFormatWrapper format = new PSFFormatWrapper())
                using (PSFUtilInfoWrapper info = format.getDiskInfo(drive))
                {
                    if (info == null)
                    {
                        return null;
                    }

                    string vendorID = info.getVendorID();
                    string productID = info.getProductID();
                    // The RAID mode is read once for the drive and shared by every disk record.
                    RAIDSetting raid = GetRAIDSetting((__RaidMode)info.GetRaidMode());
                    __DiskSpecificInformation[] disks = info.getDiskInfos();

                    List<DiskInformation> result = new List<DiskInformation>();
                    // The loop is bounded by both the reported disk count and the array length, so
                    // a count larger than the array never indexes past its end; for example, a
                    // count of 2 with a one-element array gives a single pass.
                    for (int i = 0; i < info.getNumOfDisk() && i < disks.Length; i++)
                    {
                        // A skipped entry leaves no gap, so the result can be shorter than the
                        // disk count, or even empty.
                        if (disks[i] == null)
                        {
                            continue;
                        }
                        // The native arrays hold empty slots.
                        DiskSmartUtility smart = new DiskSmartUtility(disks[i].model,
                            Array.FindAll(disks[i].smarts, a => a != null),
                            Array.FindAll(disks[i].thresholds, t => t != null),
                            MediaIdentify.IsSSD(productID));

                        result.Add(new DiskInformation()
                        {
                            VendorID = vendorID,
                            ProductID = productID,
                            Series = MediaIdentify.IsSupport(vendorID, productID),
                            SerialNo = disks[i].serial,
                            FWVersion = disks[i].fwVersion,
                            DiskModelName = disks[i].model,
                            TotalSector = info.getTotalSectors(),
                            SectorSize = info.getSectorSize(),
                            Raid = raid,
                            DiskStatus = smart.State,
                            BFRawValue = smart.BFRawValue,
                            C0RawValue = smart.C0RawValue,
                        });
                    }
                    return result;
                }
            }
            catch (Exception e)
            {
                // Exceptions from the wrapper or the S.M.A.R.T. evaluation are logged with the
                // drive name and become null, the same result as an unreadable drive.
                SxSDebugLog.WriteLine("[PSFUtilWrapperTool] Fail to get disk information: " + drive);
                SxSDebugLog.WriteLine(e.ToString());
                return null;
            }
        }

        private static RAIDSetting GetRAIDSetting(__RaidMode mode)
        {
            switch (mode)
            {
                case __RaidMode.RAID0:
                    return RAIDSetting.RAID0;
                case __RaidMode.RAID1:
                    return RAIDSetting.RAID1;
                case __RaidMode.JBOD:
                    return RAIDSetting.JBOD;
                case __RaidMode.RaidNotSupported:
                    return RAIDSetting.NotSupported;
                // Any mode without a case here maps to Unknown instead of failing.
                default:
                    return RAIDSetting.Unknown;
            }
        }
    }
}
