using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Sony.MemoryCardManagementUtility.SxS.Format;
using Sony.MemoryCardManagementUtility.SxS.SxSAccess.Internal;
using Xunit;

namespace Sony.MemoryCardManagementUtility.Tests
{
    /// <summary>
    /// Formats run as FormatHelper.RunFormat drives them (AddTask, CheckReady, Run, Wait) on a
    /// stand-in card of 32 MiB: 1024 erase blocks of 64 sectors of 512 bytes.
    /// </summary>
    public class SxSFormatTests
    {
        /// <summary>
        /// Every image byte starts as this value, so any byte still equal to it after a format was
        /// not written.
        /// </summary>
        private const byte Junk = 0xEE;

        /// <summary>
        /// TotalCapacity counts erase blocks and EraseBlockSize counts sectors; the defaults give
        /// 1024 × 64 = 65536 sectors of 512 bytes, the same size as the image. The image size is a
        /// separate argument, so a case can report a large capacity over a tiny image.
        /// </summary>
        private static SimulatedSxSCard Insert(char drive, ulong eraseBlocks = 1024, uint eraseBlock = 64, int imageSectors = 65536)
        {
            var card = new SimulatedSxSCard { TotalCapacity = eraseBlocks, EraseBlockSize = eraseBlock, Image = new byte[imageSectors * 512] };
            for (int i = 0; i < card.Image.Length; i++) card.Image[i] = Junk;
            SimulatedSxSCard.Insert(@"\\.\" + drive + ":", card);
            return card;
        }

        private class Run
        {
            public List<string> Events = new List<string>();
            public int Ticks;
            public long TotalTaskSize;
        }

        /// <summary>
        /// IsMultiFormat is true only when more than one drive is given. The callbacks are attached
        /// after CheckReady and before Run, and each error event is the message followed by a space
        /// and the code.
        /// </summary>
        private static Run Format(SxSFormat.FormatType type, bool full, params char[] drives)
        {
            var run = new Run();
            var format = new SxSFormat { IsMultiFormat = drives.Length > 1, SomeDriveErrorMessage = "failed: {0}" };
            foreach (char drive in drives) format.AddTask(drive, full, type);
            format.CheckReady();
            run.TotalTaskSize = format.GetTotalTaskSize();
            format.OnProgress = m => run.Ticks++;
            format.OnFinish = m => run.Events.Add("finish");
            format.OnError = (m, code) => run.Events.Add(m + " " + code);
            format.Run();
            format.Wait();
            return run;
        }

        private static SxSParameter CardParameter(char drive)
        {
            var writer = new SxSFormatWriter(drive);
            // Close is in finally, so the writer is closed even if reading the parameter throws.
            try { return writer.GetFormatParameter(); }
            finally { writer.Close(); }
        }

        private static uint U32(byte[] d, long at) { return BitConverter.ToUInt32(d, (int)at); }
        private static string Ascii(byte[] d, long at, int n) { return Encoding.ASCII.GetString(d, (int)at, n); }
        /// <summary>
        /// True when the n bytes starting at byte offset at are all zero; with n of 0 it is true.
        /// </summary>
        private static bool Zero(byte[] d, long at, long n) { return d.Skip((int)at).Take((int)n).All(b => b == 0); }

        [Fact]
        public void QuickFat32FormatWritesTheLayoutFat32ParameterComputes()
        {
            var card = Insert('F');
            var run = Format(SxSFormat.FormatType.FAT32, false, 'F');

            Assert.Equal(new[] { "finish" }, run.Events);
            // One progress tick is expected per unit of GetTotalTaskSize, so a run that skipped or
            // repeated a step fails this count.
            Assert.Equal(run.TotalTaskSize, run.Ticks);
            var p = new FAT32Parameter(CardParameter('F'));
            byte[] d = card.Image;
            Assert.Equal(FAT32Parameter.FormatType.FormatType1, p.IsFormatType);
            // Bytes 0x1C2, 0x1C6 and 0x1CA are the type, start sector and sector count of the
            // first MBR partition entry. The partition runs from the BPB to the last of the 65536
            // sectors, so its size is 65536 minus LBAofBPB.
            Assert.Equal(0x0C, d[0x1C2]);
            Assert.Equal(p.LBAofBPB, U32(d, 0x1C6));
            Assert.Equal(65536 - p.LBAofBPB, U32(d, 0x1CA));
            long bpb = p.LBAofBPB * 512;
            // BPB fields by offset: bytes per sector (11), sectors per cluster (13), reserved
            // sectors up to FAT1 (14), number of FATs (16), total sectors (32), sectors per FAT
            // (36), root cluster (44), label (71) and file system type (82).
            Assert.Equal(512, BitConverter.ToUInt16(d, (int)bpb + 11));
            Assert.Equal(16, d[bpb + 13]);
            Assert.Equal(p.LBAofFAT1 - p.LBAofBPB, BitConverter.ToUInt16(d, (int)bpb + 14));
            Assert.Equal(2, d[bpb + 16]);
            Assert.Equal(65536 - p.LBAofBPB, U32(d, bpb + 32));
            Assert.Equal(p.AllocatedSectorPerFAT, U32(d, bpb + 36));
            Assert.Equal(2u, U32(d, bpb + 44));
            Assert.Equal(new string(' ', 11), Ascii(d, bpb + 71, 11));
            Assert.Equal("FAT32   ", Ascii(d, bpb + 82, 8));
            // Sector 6 of the partition holds the backup boot sector and the FSInfo sector after
            // it, so these 1024 bytes must match; byte 512 starts the FSInfo signature.
            Assert.Equal(d.Skip((int)bpb).Take(1024), d.Skip((int)bpb + 6 * 512).Take(1024));
            Assert.Equal(0x41615252u, U32(d, bpb + 512));
            foreach (uint fat in new[] { p.LBAofFAT1, p.LBAofFAT2 })
            {
                // FAT entries 0 and 1 are reserved, and entry 2, the root directory's cluster,
                // ends its chain; every later entry must be free.
                Assert.Equal(new[] { 0x0FFFFFF8u, 0x0FFFFFFFu, 0x0FFFFFFFu }, new[] { U32(d, fat * 512), U32(d, fat * 512 + 4), U32(d, fat * 512 + 8) });
                Assert.True(Zero(d, fat * 512 + 12, p.AllocatedSectorPerFAT * 512 - 12));
            }
            // The root directory follows the two FATs. Its one cluster of 16 sectors is cleared,
            // and the next byte still holds Junk because a quick format writes no further.
            Assert.Equal(p.LBAofFAT1 + 2 * p.AllocatedSectorPerFAT, p.LBAofRDE);
            Assert.True(Zero(d, p.LBAofRDE * 512, 16 * 512));
            Assert.Equal(Junk, d[(p.LBAofRDE + 16) * 512]);
            // The card's own partition type matches the MBR byte, and the run leaves the card
            // unlocked.
            Assert.Equal(0x0C, card.PartitionType);
            Assert.False(card.IsLocked);
        }

        [Fact]
        public void FullExFatFormatBlanksTheCardAndWritesExFatParameterRegions()
        {
            var card = Insert('G');
            var run = Format(SxSFormat.FormatType.exFAT, true, 'G');

            Assert.Equal(new[] { "finish" }, run.Events);
            Assert.Equal(run.TotalTaskSize, run.Ticks);
            var p = new exFATParameter(CardParameter('G'));
            byte[] d = card.Image;
            long boot = p.MainBootRegionOffset * 512;
            // The partition starts at the main boot region, so boot-sector fields that count from
            // the partition start are compared after subtracting MainBootRegionOffset.
            Assert.Equal(0x07, d[0x1C2]);
            Assert.Equal(p.MainBootRegionOffset, U32(d, 0x1C6));
            // Boot sector fields by offset: name (3), volume length (72), FAT offset (80), FAT
            // length (84), cluster heap offset (88) and cluster count (92). At 108 come the sector
            // and cluster shifts and the FAT count: 2^9 = 512-byte sectors, 2^4 = 16 sectors per
            // cluster, and two FATs.
            Assert.Equal("EXFAT   ", Ascii(d, boot + 3, 8));
            Assert.Equal(65536UL - p.MainBootRegionOffset, BitConverter.ToUInt64(d, (int)boot + 72));
            Assert.Equal(p.FATAOffset - p.MainBootRegionOffset, U32(d, boot + 80));
            Assert.Equal(p.FATSize, U32(d, boot + 84));
            Assert.Equal(p.ClusterHeapOffset - p.MainBootRegionOffset, U32(d, boot + 88));
            // The cluster count is the sectors from the heap to the end, divided by 16 sectors per
            // cluster; for example, a heap at sector 4096 gives (65536 − 4096) / 16 = 3840.
            Assert.Equal((65536 - p.ClusterHeapOffset) / 16, U32(d, boot + 92));
            Assert.Equal(new byte[] { 9, 4, 2 }, d.Skip((int)boot + 108).Take(3));
            // The whole main boot region must be repeated byte for byte in the backup copy and in
            // both reserved copies.
            var region = d.Skip((int)boot).Take((int)p.BootRegionSize * 512).ToArray();
            foreach (uint copy in new[] { p.BackupBootRegionOffset, p.FirstReservedBootRegionOffset, p.SecondReservedBootRegionOffset })
                Assert.Equal(region, d.Skip((int)copy * 512).Take(region.Length));
            Assert.Equal(0xFFFFFFF8u, U32(d, p.FATAOffset * 512));
            Assert.Equal(d.Skip((int)p.FATAOffset * 512).Take((int)p.FATSize * 512), d.Skip((int)p.FATBOffset * 512).Take((int)p.FATSize * 512));
            // The heap begins with the data the parameter precomputes.
            Assert.Equal(p.ClusterHeap_Data, d.Skip((int)p.ClusterHeapOffset * 512).Take(p.ClusterHeap_Data.Length));
            // The blank cleared what the format does not write.
            Assert.True(Zero(d, (p.ClusterHeapOffset + p.ClusterHeapSize) * 512, 512));
            Assert.Equal(0, d[d.Length - 1]);
            Assert.Equal(0x07, card.PartitionType);
        }

        [Fact]
        public void UdfFormatGoesThroughTheWrapperAndReportsEveryStep()
        {
            var card = Insert('H');
            var run = Format(SxSFormat.FormatType.UDF, false, 'H');

            Assert.Equal(new[] { "finish" }, run.Events);
            Assert.Equal(run.TotalTaskSize, run.Ticks);
            byte[] d = card.Image;
            // A quick format leaves nothing of the old contents before the volume.
            Assert.True(Zero(d, 0, 32768));
            // The recognition sequence starts at byte 32768 in 2048-byte descriptors; the
            // identifier of the second descriptor, at its byte 1, must be NSR03.
            Assert.Equal("NSR03", Ascii(d, 32768 + 2048 + 1, 5));
            // Anchor pointers sit at sector 256 and at the last sector, 65535. Each has tag
            // identifier 2 and gives 257, the start of the main descriptor sequence, at byte 20.
            foreach (long anchor in new[] { 256L, 65535L })
            {
                Assert.Equal(2, BitConverter.ToUInt16(d, (int)anchor * 512));
                Assert.Equal(257u, U32(d, anchor * 512 + 20));
            }
            // Sector 259 holds tag 6, the logical volume descriptor, whose logical block size at
            // byte 212 is 512.
            Assert.Equal(6, BitConverter.ToUInt16(d, 259 * 512));
            Assert.Equal(512u, U32(d, 259 * 512 + 212));
            Assert.False(card.IsLocked);
        }

        [Theory]
        [InlineData("removed", SxSFormat.FormatType.FAT32)]
        [InlineData("removed", SxSFormat.FormatType.UDF)]
        [InlineData("write-protected", SxSFormat.FormatType.FAT32)]
        [InlineData("write-protected", SxSFormat.FormatType.UDF)]
        [InlineData("too large", SxSFormat.FormatType.FAT32)]
        public void AFailedCardIsReportedAndLeftAsItWas(string state, SxSFormat.FormatType type)
        {
            // 80 GiB in 64 MiB erase blocks: the FAT32 reserved area no longer fits its 16-bit field.
            var card = state == "too large" ? Insert('J', 1280, 131072, 64) : Insert('J');
            // Remove takes the card off its drive path, while the local card object keeps its
            // image and state for the checks below.
            if (state == "removed") SimulatedSxSCard.Remove(@"\\.\J:");
            card.WriteProtected = state == "write-protected";

            var run = Format(type, false, 'J');

            // A single-card run reports the failure as a total one (2002).
            Assert.Equal(new[] { "failed: J 2002" }, run.Events);
            // Every byte still Junk and a partition type of 0 show that the failure was found
            // before anything was written or set.
            Assert.True(card.Image.All(b => b == Junk));
            Assert.Equal(0, card.PartitionType);
            Assert.False(card.IsLocked);
        }

        [Fact]
        public void AMultiFormatWithOneFailedCardReportsAPartialFailure()
        {
            Insert('L');
            // L formats normally; only M, being write-protected, fails.
            Insert('M').WriteProtected = true;

            var run = Format(SxSFormat.FormatType.FAT32, false, 'L', 'M');

            // 2006, not the total failure's 2002.
            Assert.Equal(new[] { "failed: M 2006" }, run.Events);
        }

        [Fact]
        public void RemounterSetsThePartitionTypeAndDismountsTheVolume()
        {
            // A single-sector image is enough, since this test checks only the card's partition
            // type, mount state and lock state.
            var card = Insert('K', imageSectors: 1);
            Sony.MemoryCardManagementUtility.SxS.Format.Remounter.Remounter.Remount('K', 0x07);

            Assert.Equal(0x07, card.PartitionType);
            Assert.False(card.IsMounted);
            Assert.False(card.IsLocked);
        }
    }
}
