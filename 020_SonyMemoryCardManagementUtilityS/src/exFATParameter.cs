/*
 * Prepares exFAT layout data for one card. It copies the card geometry from a parent parameter set
 * and asks exFATFormatLib to fill buffers for the MBR, boot region, cluster heap and two FAT
 * copies. These buffers are exposed along with their positions. The library reports offsets and
 * sizes in bytes, and each property here divides by bytePerSector to give sectors.
 */
using Sony.MemoryCardManagementUtility.SxS.Format.SxSUtilWrapper;

namespace Sony.MemoryCardManagementUtility.SxS.Format
{
    public class exFATParameter : SxSParameter
    {
        /// <summary>
        /// Holds the layout computed from the parent geometry; the offset and size properties read
        /// it on each call.
        /// </summary>
        private exFATFormatLib exFATLib;

        private byte[] _MBR_Data;
        private byte[] _BootRegion_Data;
        private byte[] _FATA_Data;
        private byte[] _FATB_Data;
        private byte[] _ClusterHeap_Data;



        public exFATParameter(SxSParameter parent)
        {
            // The geometry is copied so the sector conversions below divide by the same
            // bytePerSector the parent used.
            bytePerSector = parent.bytePerSector;
            sectorPerCluster = parent.sectorPerCluster;
            sectorPerEraseBlock = parent.sectorPerEraseBlock;
            totalEraseBlockCount = parent.totalEraseBlockCount;

            exFATLib = new exFATFormatLib(parent);

            // Each buffer is sized by the library's byte count before the matching Make call fills
            // it.
            _MBR_Data = new byte[exFATLib.MBRSize];
            exFATLib.MakeMbr(_MBR_Data);

            _BootRegion_Data = new byte[exFATLib.BootRegionSize];
            exFATLib.MakeBootRegion(_BootRegion_Data);

            _ClusterHeap_Data = new byte[exFATLib.ClusterHeapSize];
            exFATLib.MakeClusterHeap(_ClusterHeap_Data);

            // Both FAT copies use the same FatSize.
            _FATA_Data = new byte[exFATLib.FatSize];
            exFATLib.MakeFATA(_FATA_Data);

            _FATB_Data = new byte[exFATLib.FatSize];
            exFATLib.MakeFATB(_FATB_Data);
        }

        /// <summary>
        /// The getters return the stored arrays themselves, so changes a caller makes show in later
        /// reads.
        /// </summary>
        public byte[] MBR_Data
        {
            get { return _MBR_Data; }
        }

        public byte[] BootRegion_Data
        {
            get { return _BootRegion_Data; }
            
        }

        public byte[] FATA_Data
        {
            get { return _FATA_Data; }
        }

        public byte[] FATB_Data
        {
            get { return _FATB_Data; }
        }

        public byte[] ClusterHeap_Data
        {
            get { return _ClusterHeap_Data; }
        }

        /// <summary>
        /// Byte offset divided by bytePerSector with integer division; for example 1048576 bytes at
        /// 512 bytes per sector gives sector 2048, and any remainder is dropped.
        /// </summary>
        public uint MBROffset
        {
            get { return exFATLib.MBROffset / bytePerSector; }
        }

        public uint MainBootRegionOffset
        {
            get { return exFATLib.MainBootRegionOffset / bytePerSector; }
        }

        public uint BackupBootRegionOffset
        {
            get { return exFATLib.BackupBootRegionOffset / bytePerSector; }
        }

        public uint FirstReservedBootRegionOffset
        {
            get { return exFATLib.FirstReservedBootRegionOffset / bytePerSector; }
        }

        public uint SecondReservedBootRegionOffset
        {
            get { return exFATLib.SecondReservedBootRegionOffset / bytePerSector; }
        }



        public uint FATAOffset
        {
            get { return exFATLib.FATAOffset / bytePerSector; }
        }

        public uint FATBOffset
        {
            get { return exFATLib.FATBOffset / bytePerSector; }
        }

        public uint ClusterHeapOffset
        {
            get { return exFATLib.ClusterHeapOffset / bytePerSector; }
        }

        public uint MBRSize
        {
            get { return exFATLib.MBRSize / bytePerSector; }
        }

        public uint BootRegionSize
        {
            get { return exFATLib.BootRegionSize / bytePerSector; }
        }

        /// <summary>
        /// Returned as ulong, unlike the other sizes.
        /// </summary>
        public ulong FATSize
        {
            get { return exFATLib.FatSize/ bytePerSector; }
        }

        public uint ClusterHeapSize
        {
            get { return exFATLib.ClusterHeapSize / bytePerSector; }
        }
    }
}
