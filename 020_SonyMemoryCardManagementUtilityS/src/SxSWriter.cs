/*
 * Defines the sector-writing operations a formatter drives, plus a helper that fills a long sector
 * range from a small head buffer. WriteWithBlankSectors builds one USB-sized buffer, writes it
 * repeatedly through the abstract Write, and trims it for the last partial run. DebugFATWriter
 * implements the same operations by printing them to the console with a fixed parameter set
 * instead of accessing a drive.
 */
using System;

namespace Sony.MemoryCardManagementUtility.SxS.Format
{
    public abstract class SxSWriter
    {
        public enum FormatType : int
        {
            FAT32,
            exFAT
        }
        /// <summary>
        /// Largest byte count sent in one write. The chunking in SxSFormatWriter and the buffer in
        /// WriteWithBlankSectors are both sized from it.
        /// </summary>
        protected const int USBMaxWriteSize = 65536;
        public abstract SxSParameter GetFormatParameter();
        public abstract void MakeReady();
        public abstract void Blank();
        public abstract void Write(uint sectorPos, uint sectorCount, byte[] data);
        public abstract void Close();
        public abstract void Remount(FormatType type);

        /// <summary>
        /// 先頭データを書き込んだあと、データなしでUSBの最大書き込みサイズ毎に書き込む処理
        /// </summary>
        /// <param name="head">先頭のデータ</param>
        /// <param name="pos">Pos 開始セクタ</param>
        /// <param name="totalSectorSize">書き込みセクタ数</param>
        /// <param name="blankData">シーク後の空データの中身</param>
        public void WriteWithBlankSectors(byte[] head, uint pos, uint totalSectorSize, byte blankData)
        {
            // Example with 2048-byte sectors: head_sectors is 32 and the buffer is 65536 bytes.
            // For pos 100 and totalSectorSize 80, full writes go to sectors 100 and 132, and the
            // remaining 16 sectors go to 164 with the buffer cut to 32768 bytes. head must not be
            // longer than this buffer.
            var head_sectors = (uint)USBMaxWriteSize / GetFormatParameter().bytePerSector;
            var blankedData = new byte[head_sectors * GetFormatParameter().bytePerSector];
            for (int i = 0; i < blankedData.Length; i++)
            {
                blankedData[i] = blankData;
            }

            for (int i = 0; i < head.Length; i++)
            {
                blankedData[i] = head[i];
            }

            bool isFirst = true;
            uint newPos = pos;
            for (; newPos + head_sectors <= pos + totalSectorSize; newPos += head_sectors)
            {
                this.Write(newPos, head_sectors, blankedData);
                // The head is written only once. After the first chunk its bytes are overwritten
                // with blankData, so later chunks contain only fill.
                if (isFirst)
                {
                    isFirst = false;
                    for (int i = 0; i < head.Length; i++)
                    {
                        blankedData[i] = blankData; // 補正作業がはいったので、wipeなおし
                    }
                }
            }
            // If totalSectorSize is smaller than one chunk, the loop never runs, and this write
            // still begins with the head bytes because Array.Resize keeps the start of the buffer.
            if (newPos < pos + totalSectorSize) // remainder sector
            {
                var forwardSector = (uint)(newPos - pos);
                var sectors = totalSectorSize - forwardSector;
                Array.Resize(ref blankedData, (int)(sectors * GetFormatParameter().bytePerSector));
                this.Write(newPos, sectors, blankedData);
            }
        }
    }

    /// <summary>
    /// Prints each writer call instead of accessing a drive. A printLevel above 0 prints the
    /// operations, and a printLevel above 1 also passes the written data to Dumper.dump.
    /// </summary>
    internal class DebugFATWriter : SxSWriter
    {
        private char driveLetter;
        private int printLevel;
        private SxSParameter parameter;

        public DebugFATWriter(char driveLetter, int printlevel = 1)
        {
            this.driveLetter = driveLetter;
            this.printLevel = printlevel;
            // Fixed parameters returned by GetFormatParameter; pageGroupSize keeps its default
            // value.
            parameter = new SxSParameter()
            {
                bytePerSector = 2048,
                sectorPerCluster = 16,
                sectorPerEraseBlock = 4096,
                totalEraseBlockCount = 3813
            };
        }

        public override SxSParameter GetFormatParameter()
        {
            return parameter;
        }

        public override void MakeReady()
        {
            // Printed regardless of printLevel, unlike the other operations.
            Console.WriteLine("make ready {0}:\\", driveLetter);
        }

        public override void Blank()
        {
            if (printLevel > 0)
                Console.WriteLine("blank {0}:\\", driveLetter);
        }

        public override void Remount(FormatType type)
        {
            if (printLevel > 0)
                Console.WriteLine("remount {0}:\\", driveLetter);
        }

        public override void Write(uint sectorPos, uint sectorCount, byte[] data)
        {
            if (printLevel > 0)
                Console.WriteLine("--- at {2}:\\ sector {0:X4} ({0:D}) size:{1} ---", sectorPos, sectorCount, driveLetter);
            if (printLevel > 1)
                Dumper.dump(data);
        }

        public override void Close()
        {
        }
    }
}
