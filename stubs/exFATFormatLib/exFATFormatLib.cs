// Stand-in for the native exFAT image maker that 020's exFATParameter calls. From the card's
// geometry (an SxSParameter) it lays out one exFAT partition on an erase-block boundary: MBR, the
// boot region with its copies, two FATs, and the start of the cluster heap (allocation bitmap,
// up-case table, empty root directory). Offsets and sizes are in bytes. Compiled into 020,
// since it takes 020's SxSParameter.
using System;
using System.Collections.Generic;
using System.Text;

namespace Sony.MemoryCardManagementUtility.SxS.Format.SxSUtilWrapper
{
    public class exFATFormatLib
    {
        private const uint BootRegionSectors = 12;
        private const uint BootRegionCopies = 4;
        private const uint MaxClusterCount = 0xFFFFFFF5;

        private readonly uint sector, clusterSectors, partitionOffset, fatOffset, fatLength, heapOffset, clusterCount;
        private readonly ulong volumeLength;
        private readonly uint bitmapClusters, upcaseClusters;
        private readonly byte[] upcase = UpcaseTable();
        private readonly uint serial = (uint)DateTime.Now.Ticks;

        public exFATFormatLib(SxSParameter parameter)
        {
            sector = parameter.bytePerSector;
            clusterSectors = parameter.sectorPerCluster;
            uint align = parameter.sectorPerEraseBlock;
            // The partition starts at the first erase block, the FAT on the next boundary after
            // the boot regions, the cluster heap on the boundary after both FATs.
            partitionOffset = align;
            volumeLength = parameter.TotalSectorCount > align ? parameter.TotalSectorCount - align : 0;
            fatOffset = SxSParameter.Ceil(BootRegionSectors * BootRegionCopies, align);
            ulong estimate = volumeLength > fatOffset ? (volumeLength - fatOffset) / clusterSectors : 0;
            fatLength = SxSParameter.Ceil((uint)Math.Min(((estimate + 2) * 4 + sector - 1) / sector, uint.MaxValue / 2), align);
            heapOffset = (uint)Math.Min((ulong)fatOffset + 2UL * fatLength, uint.MaxValue);
            ulong clusters = volumeLength > heapOffset ? (volumeLength - heapOffset) / clusterSectors : 0;
            uint clusterBytes = sector * clusterSectors;
            bitmapClusters = (uint)(((clusters + 7) / 8 + clusterBytes - 1) / clusterBytes);
            upcaseClusters = ((uint)upcase.Length + clusterBytes - 1) / clusterBytes;
            if (clusters < bitmapClusters + upcaseClusters + 1 || clusters > MaxClusterCount
                || ((ulong)partitionOffset + fatOffset + 2UL * fatLength) * sector + ClusterHeapSize > uint.MaxValue)
            {
                throw new ArgumentOutOfRangeException("parameter", string.Format("exFAT does not fit {0} sectors", parameter.TotalSectorCount));
            }
            clusterCount = (uint)clusters;
        }

        public uint MBROffset { get { return 0; } }
        public uint MBRSize { get { return sector; } }
        public uint BootRegionSize { get { return BootRegionSectors * sector; } }
        public uint MainBootRegionOffset { get { return partitionOffset * sector; } }
        public uint BackupBootRegionOffset { get { return MainBootRegionOffset + BootRegionSize; } }
        public uint FirstReservedBootRegionOffset { get { return MainBootRegionOffset + 2 * BootRegionSize; } }
        public uint SecondReservedBootRegionOffset { get { return MainBootRegionOffset + 3 * BootRegionSize; } }
        public uint FATAOffset { get { return (partitionOffset + fatOffset) * sector; } }
        public uint FATBOffset { get { return FATAOffset + fatLength * sector; } }
        public ulong FatSize { get { return (ulong)fatLength * sector; } }
        public uint ClusterHeapOffset { get { return (partitionOffset + heapOffset) * sector; } }
        /// <summary>
        /// Only the clusters that hold the bitmap, the up-case table and the root are written.
        /// </summary>
        public uint ClusterHeapSize { get { return (bitmapClusters + upcaseClusters + 1) * sector * clusterSectors; } }

        private uint upcaseCluster { get { return 2 + bitmapClusters; } }
        private uint rootCluster { get { return upcaseCluster + upcaseClusters; } }

        public void MakeMbr(byte[] data)
        {
            byte[] lbaOnly = { 0xFE, 0xFF, 0xFF };
            lbaOnly.CopyTo(data, 0x1BF);
            data[0x1C2] = 0x07;
            lbaOnly.CopyTo(data, 0x1C3);
            Put(data, 0x1C6, partitionOffset, 4);
            Put(data, 0x1CA, Math.Min(volumeLength, uint.MaxValue), 4);
            Put(data, 0x1FE, 0xAA55, 2);
        }

        public void MakeBootRegion(byte[] data)
        {
            new byte[] { 0xEB, 0x76, 0x90 }.CopyTo(data, 0);
            Encoding.ASCII.GetBytes("EXFAT   ").CopyTo(data, 3);
            Put(data, 64, partitionOffset, 8);
            Put(data, 72, volumeLength, 8);
            Put(data, 80, fatOffset, 4);
            Put(data, 84, fatLength, 4);
            Put(data, 88, heapOffset, 4);
            Put(data, 92, clusterCount, 4);
            Put(data, 96, rootCluster, 4);
            Put(data, 100, serial, 4);
            Put(data, 104, 0x0100, 2);
            data[108] = Shift(sector);
            data[109] = Shift(clusterSectors);
            data[110] = 2;
            data[111] = 0x80;
            Put(data, 510, 0xAA55, 2);
            for (uint s = 1; s <= 8; s++) Put(data, (s + 1) * sector - 4, 0xAA550000, 4);
            // The checksum sector repeats the checksum of sectors 0-10, which leaves out the
            // volume flags and the percent in use.
            uint sum = 0;
            for (int i = 0; i < 11 * sector; i++)
            {
                if (i == 106 || i == 107 || i == 112) continue;
                sum = Rotate(sum, data[i]);
            }
            for (uint at = 11 * sector; at < 12 * sector; at += 4) Put(data, at, sum, 4);
        }

        public void MakeFATA(byte[] data)
        {
            MakeFat(data);
        }

        public void MakeFATB(byte[] data)
        {
            MakeFat(data);
        }

        private void MakeFat(byte[] data)
        {
            Put(data, 0, 0xFFFFFFF8, 4);
            Put(data, 4, 0xFFFFFFFF, 4);
            Chain(data, 2, bitmapClusters);
            Chain(data, upcaseCluster, upcaseClusters);
            Chain(data, rootCluster, 1);
        }

        public void MakeClusterHeap(byte[] data)
        {
            uint clusterBytes = sector * clusterSectors;
            for (uint c = 0; c < rootCluster - 1; c++) data[c / 8] |= (byte)(1 << (int)(c % 8));
            upcase.CopyTo(data, (upcaseCluster - 2) * clusterBytes);
            uint root = (rootCluster - 2) * clusterBytes;
            data[root] = 0x03;                         // volume label, none
            data[root + 32] = 0x81;                    // allocation bitmap
            Put(data, root + 32 + 20, 2, 4);
            Put(data, root + 32 + 24, (clusterCount + 7) / 8, 8);
            data[root + 64] = 0x82;                    // up-case table
            uint sum = 0;
            foreach (byte b in upcase) sum = Rotate(sum, b);
            Put(data, root + 64 + 4, sum, 4);
            Put(data, root + 64 + 20, upcaseCluster, 4);
            Put(data, root + 64 + 24, (ulong)upcase.Length, 8);
        }

        /// <summary>
        /// Compressed up-case table: identity runs (0xFFFF, count) around a to z.
        /// </summary>
        private static byte[] UpcaseTable()
        {
            var table = new List<ushort> { 0xFFFF, 'a' };
            for (char c = 'a'; c <= 'z'; c++) table.Add(char.ToUpperInvariant(c));
            table.Add(0xFFFF);
            table.Add((ushort)(0x10000 - 'z' - 1));
            var bytes = new byte[table.Count * 2];
            for (int i = 0; i < table.Count; i++) Put(bytes, (uint)i * 2, table[i], 2);
            return bytes;
        }

        private static void Chain(byte[] fat, uint first, uint count)
        {
            for (uint c = first; c < first + count; c++) Put(fat, c * 4, c + 1 < first + count ? c + 1 : 0xFFFFFFFF, 4);
        }

        private static uint Rotate(uint sum, byte value)
        {
            return ((sum & 1) != 0 ? 0x80000000 : 0) + (sum >> 1) + value;
        }

        private static byte Shift(uint value)
        {
            byte shift = 0;
            while ((1u << shift) < value) shift++;
            return shift;
        }

        private static void Put(byte[] data, uint at, ulong value, int size)
        {
            for (int i = 0; i < size; i++) data[at + i] = (byte)(value >> (8 * i));
        }
    }
}
