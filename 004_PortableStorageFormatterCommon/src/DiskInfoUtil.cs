using System;
using System.Management;
using Sony.PSFUtilWrapper;

namespace PortableStorageFormatter.Common
{
    /// <summary>
    /// DiskInfoを操作するクラス
    /// </summary>
    public class DiskInfoUtil
    {
        //ベンダ情報格納用配列
        private static string[] targetVendor = { "Phison" };
        //閾値情報格納用配列
        private static string[][] thresholdList = { new string[] { "Phison", "5", "0" } };

        //DiskInfo制御クラス
        PSFUtilInfoWrapper diskInfoClass = null;

        /// <summary>
        /// デバイスのインデックスを指定して初期処理を行う。
        /// </summary>
        /// <param name="driveIndex">デバイスのインデックス</param>
        public DiskInfoUtil(string driveIndex)
        {
            PSFFormatWrapper formatClass = new PSFFormatWrapper();
            // For driveIndex "2" the wrapper is queried with "PHYSICALDRIVE2"; the resulting
            // object serves every later size and scheme call.
            diskInfoClass = formatClass.getDiskInfo("PHYSICALDRIVE" + driveIndex);
        }

        /// <summary>
        /// ディスクの総容量を取得します。
        /// </summary>
        /// <returns>ディスクの総容量</returns>
        public ulong GetDiskSize()
        {
            int sectorSize = diskInfoClass.getSectorSize();
            ulong totalSector = diskInfoClass.getTotalSectors();

            // Both factors are widened to ulong before multiplying; for example, 512 bytes ×
            // 3907029168 sectors gives 2000398934016 bytes.
            return (ulong)sectorSize * (ulong)totalSector;
        }

        /// <summary>
        /// パーティション管理マスタを取得します。
        /// </summary>
        /// <returns>パーティション管理マスタ</returns>
        public ushort GetPartitionMgr()
        {
            // The scheme value is narrowed to ushort, the type of the PSFConst PARTITION_OTHER,
            // MBR and GPT constants.
            return (ushort)diskInfoClass.getPartitionSystem();
        }

        /// <summary>
        /// マウントされていないパーティションの有無情報を取得します。
        /// </summary>
        /// <param name="diskDrive">ディスクドライブオブジェクト</param>
        /// <param name="layout">ドライブのレイアウト情報を考慮するか</param>
        /// <returns>マウントされていないパーティションの有無情報</returns>
        public ushort GetNoMountPartition(ManagementObject diskDrive, bool layout)
        {
            // Partition count as reported by the Win32_DiskDrive object, before any EFI
            // adjustment.
            int partition = int.Parse(diskDrive["Partitions"].ToString());

            int logicalDiskCnt = 0;
            // Counts mounted volumes by following each Win32_DiskPartition to its related
            // Win32_LogicalDisk entries.
            foreach(ManagementObject disk in diskDrive.GetRelated("Win32_DiskPartition"))
            {
                foreach(ManagementObject logicalDisk in disk.GetRelated("Win32_LogicalDisk"))
                {
                    logicalDiskCnt++;
                }
            }

            // With layout set, EFI system partitions, which normally carry no drive letter, are
            // taken out of the count so they do not look unmounted.
            if(layout)
            {
                //ドライブのレイアウト情報をDiskControllerから取得
                DriveLayoutInfo? layoutInfo = DiskController.GetDriveLayoutInfo(@"\\.\PHYSICALDRIVE" + diskDrive["Index"].ToString());

                // EFI partition Guidを定義
                Guid EFIPartition = new Guid("c12a7328-f81f-11d2-ba4b-00a0c93ec93b");

                // GPTパーティション情報の配列に関する処理
                if (layoutInfo != null && layoutInfo?.gpt != null && layoutInfo?.gpt.gpt != null)
                {
                    // gptのpartitionType内にEFIPartitionが格納されているかを比較
                    foreach (PartitionInfoGpt element in layoutInfo.gpt.gpt)
                    {
                        // Each GPT entry with the EFI system partition type GUID lowers the count
                        // by one, never below zero.
                        if ((Guid)element.partitionType == EFIPartition)
                        {
                            // EFIのpartitionが存在したら、partitionを-1
                            partition = partition > 0 ? partition - 1 : partition;
                        }
                    }
                }
            }

            // For example, two partitions, one of them EFI, and one mounted volume give 1 == 1 and
            // "not exist" when layout is true, but 2 != 1 and "exist" when it is false.
            if (partition == logicalDiskCnt) {
                return PSFConst.NOMOUNTPARTITION_NOT_EXIST; }
            else{
                return PSFConst.NOMOUNTPARTITION_EXIST;
            }
        }
    
        /// <summary>
        /// 交換表示指示情報取得有無情報を取得します。
        /// </summary>
        /// <param name="vendorName">ベンダ名</param>
        /// <returns>交換表示指示情報取得有無情報</returns>
        public ushort GetNeedShowExchange(out string vendorName)
        {
            vendorName = null;
            // vendorName is always null and the result is always "not needed".
            return PSFConst.NEEDSHOWEXCHANGE_NOT_NEED;
        }

        /// <summary>
        /// 交換表示指示情報を取得します。
        /// </summary>
        /// <param name="vendorName">ベンダ名</param>
        /// <returns>交換表示指示情報</returns>
        public ushort? GetExchangeIndication(string vendorName)
        {
            // Returns null for any vendor name.
            return null;
        }
    }
}
