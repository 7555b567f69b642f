/*
 * Turns a card's sector geometry into a FAT32 layout and writes that layout to the card.
 * FAT32Parameter derives where the partition, both FATs and the root directory start. It works
 * from the sector, cluster and erase-block sizes and the erase-block count it copies from a parent
 * parameter. Below 80 GiB it uses a cluster-aligned layout; at or above 80 GiB it uses an
 * erase-block-aligned one that also leaves a work area. FAT32Format builds each sector image once
 * in its constructor, filling zeroed buffers through BlockAccessor's little-endian setters, and
 * Run writes them in disk order, reporting two progress ticks and then finish, or error on an
 * exception.
 */
using System;
using System.Text;

using Sony.MemoryCardManagementUtility.Lib.Progress;
using Sony.MemoryCardManagementUtility.Common;

namespace Sony.MemoryCardManagementUtility.SxS.Format
{
    /// <summary>
    /// 指定したSxSの容量からFAT32フォーマットに必要なパラメータを計算する
    /// </summary>
    public class FAT32Parameter : SxSParameter
    {
        #region user

        public enum FormatType : uint
        {
            /// <remarks>
            /// Formatプログラム利用のみに規定されているフォーマットタイプ
            /// 規定としてはFAT32 (Legacy)
            /// </remarks>
            FormatType1,
            /// <remarks>
            /// Formatプログラム利用のみに規定されているフォーマットタイプ
            /// 規定としてはFAT32 (New) (MBR + Backup)
            /// </remarks>
            FormatType2,
            FormatTypeUnknown
        }

        /// <summary>
        /// フォーマットの種別
        /// </summary>
        public FormatType IsFormatType
        {
            get
            {
                FormatType ret = FormatType.FormatType1;
                // The test is in bytes on ulong values: 2^28 sectors × 512 bytes is 128 GiB, at
                // least the 80 GiB threshold, so it gives FormatType2, while a 64 GiB card stays
                // FormatType1.
                if (TotalSectorCount * bytePerSector >= FAT32Parameter.FormatType2MinimumSize)
                {
                    ret = FormatType.FormatType2;
                }
                return ret;
            }
        }

        /// <summary>
        /// FAT32で確保すべきセクタ数を取得する
        /// (LBA: 8589916672)[BPBフィールド]
        /// </summary>
        public uint RequiredSectorPerFAT
        {
            get
            {
                // Each sector holds bytePerSector / 4 four-byte entries, one per cluster: 2^28
                // sectors / 256 sectors per cluster = 2^20 clusters, / (512 / 4) = 8192 FAT
                // sectors. Each division rounds down and the result is narrowed to uint.
                return (uint)(this.TotalSectorCount / this.sectorPerCluster / (this.bytePerSector / 4));
            }
        }

        /// <summary>
        /// ルートディレクトリエントリの位置を算出する
        /// (LBA: now 16777248, old 34440)[BPBフィールド]
        /// </summary>
        public uint LBAofRDE
        {
            get
            {
                // Both FAT copies span AllocatedSectorPerFAT, so this is the first sector after
                // FAT2, where the BPB's root cluster 2 begins: FAT1 at 32768 with 32768 allocated
                // sectors gives 98304.
                return this.LBAofFAT1 + this.AllocatedSectorPerFAT * 2;
            }
        }

        /// <summary>
        /// Biosパラメータブロックの位置を算出する
        /// (LBA: now 32, old 32)[MBRフィールド]
        /// </summary>
        public uint LBAofBPB
        {
            get
            {
                uint margin = ReservedSector;

                uint result;
                // The partition starts so that it plus the 32 reserved sectors ends exactly one
                // cluster in: 64 sectors per cluster gives 64 - 32 = 32. With 32 or fewer sectors
                // per cluster, such as 16, the start is the cluster size itself.
                if (sectorPerCluster > margin)
                {
                    result = sectorPerCluster - margin;
                }
                else
                {
                    result = sectorPerCluster;
                }
                return result;
            }
        }

        /// <summary>
        /// FAT領域の位置を算出する
        /// (LBA: now 32768, old 5152)[BPBフィールド]
        /// </summary>
        public uint LBAofFAT1
        {
            get
            {
                uint margin = ReservedSector;

                uint preClusterSectors = sectorPerCluster;

                // For FormatType2 the margin makes BPB start plus margin exactly one erase block,
                // and rounding is to erase blocks, so FAT1 starts at sectorPerEraseBlock, such as
                // 32768. For FormatType1 it is BPB start + 32 rounded up to a cluster: Ceil(32 +
                // 32, 64) = 64.
                if (IsFormatType == FormatType.FormatType2)
                {
                    margin = sectorPerEraseBlock - this.LBAofBPB;
                    preClusterSectors = sectorPerEraseBlock;
                }

                return SxSParameter.Ceil(LBAofBPB + margin, preClusterSectors);
            }
        }

        /// <summary>
        /// FAT2領域の位置を算出する
        /// (LBA: now 17578000(LBA+FATの実セクタ数),old 17578000(LBA)のみ)[BPBフィールド]
        /// </summary>
        public uint LBAofFAT2
        {
            get
            {
                // FAT2 starts at the first erase-block boundary at or after the end of FAT1's
                // required sectors: 32768 + 8192 = 40960 rounds up to 65536.
                return SxSParameter.Ceil(this.LBAofFAT1 + this.RequiredSectorPerFAT, this.sectorPerEraseBlock);
            }
        }

        /// <summary>
        /// FATの確保済みセクタ数を取得する
        /// (AllocatedSectorPerFAT : (now 17544376(実セクタ数が18MB確保),old 17578000(毎回かからないので見送り)))[BPBフィールド]
        /// </summary>
        public uint AllocatedSectorPerFAT
        {
            get
            {
                // Includes FAT2's alignment padding, so it is at least RequiredSectorPerFAT: 65536
                // - 32768 = 32768. The BPB records this as its FAT size and mainTask writes both
                // FATs over this length.
                return LBAofFAT2 - LBAofFAT1;
            }
        }

        /// <summary>
        /// ワーク領域のセクタ数を取得する
        /// (FormatType2の場合のみ256MB確保)
        /// </summary>
        public uint WrkAreaSize
        {
            get
            {
                uint result = 0;
                if (IsFormatType == FormatType.FormatType2)
                {
                    // 256 MiB in sectors, 524288 at 512 bytes per sector; the BPB's volume size
                    // excludes it but the MBR's partition size does not.
                    result = WrkAreaMinimumSize / bytePerSector;
                }
                return result;
            }
        }

        #endregion

        #region private

        const uint WrkAreaMinimumSize = 256 * 1024 * 1024;

        /// <summary>
        /// 80 GiB; the long literal makes the last multiplication 64-bit instead of overflowing
        /// int.
        /// </summary>
        const ulong FormatType2MinimumSize = 80 * 1024 * 1024 * 1024L;

        const uint ReservedSector = 32;

		/// <summary>
		/// FAT32パラメータを生成する
		/// </summary>
		/// <param name="parent">他クラスで処理済みのSxSパラメータ</param>
		public FAT32Parameter(SxSParameter parent)
		{
			// All layout properties are recomputed from these four fields on every access;
			// pageGroupSize is not copied and stays zero.
			this.bytePerSector = parent.bytePerSector;
			this.sectorPerCluster = parent.sectorPerCluster;
			this.sectorPerEraseBlock = parent.sectorPerEraseBlock;
			this.totalEraseBlockCount = parent.totalEraseBlockCount;
		}

        #endregion
    }

    /// <summary>
    /// FAT32フォーマットを行うクラスです。
    /// </summary>
    class FAT32Format : IFormat
    {
        private MasterBootRecord mbr;
        private BiosParameterBlock bpb;
        private FSInfo fsinfo;
        private FileAllocationTable fat;
        private RootDirectoryEntry rde;

        /// <summary>
        /// FAT32フォーマットを行うクラスです。
        /// <param name="param">SxSのパラメータ</param>
        /// </summary>
        public FAT32Format(FAT32Parameter param)
        {
            // The images are built once from one parameter and rewritten as they are, so the same
            // BPB and FSInfo arrays serve as primary and backup copies.
            this.parameter = param;

            this.mbr = new MasterBootRecord(this.parameter);
            this.bpb = new BiosParameterBlock(this.parameter);
            this.fsinfo = new FSInfo(this.parameter);
            this.fat = new FileAllocationTable(this.parameter);
            this.rde = new RootDirectoryEntry(this.parameter);
        }

        private FAT32Parameter parameter;

        public OnProgressCallBack OnProgress { get; set; }
        public OnFinishCallBack OnFinish { get; set; }
        public OnErrorCallBack OnError { get; set; }

        /// <summary>
        /// Matches the two onProgress calls in mainTask.
        /// </summary>
        public int GetTotalTaskSize()
        {
            return 2;
        }

        private void onProgress()
        {
            if (this.OnProgress != null)
            {
                this.OnProgress("");
            }
        }

        private void onFinish()
        {
            if (this.OnFinish != null)
            {
                this.OnFinish("");
            }
        }

        /// <summary>
        /// Message and code are empty; FormatTask's handler reports its own drive letter instead.
        /// </summary>
        private void onError()
        {
            if (this.OnError != null)
            {
                this.OnError("", "");
            }
        }

        private void mainTask(SxSWriter writer)
        {
            // Sector 0 gets the MBR pointing at LBAofBPB; FSInfo follows at +1 and backups at +6
            // and +7, the offsets the BPB declares in its FSInfo and BackupBootSector fields.
            writer.Write(0, 1, this.mbr.GetResult());
            writer.Write(this.parameter.LBAofBPB, 1, this.bpb.GetResult());
            writer.Write(this.parameter.LBAofBPB + 1, 1, this.fsinfo.GetResult());
            writer.Write(this.parameter.LBAofBPB + 6, 1, this.bpb.GetResult());
            writer.Write(this.parameter.LBAofBPB + 7, 1, this.fsinfo.GetResult());
            // The FAT image is one sector holding entries 0 to 2, passed with FAT1's start and its
            // full allocated length.
            writer.WriteWithBlankSectors(this.fat.GetResult(), this.parameter.LBAofFAT1 , this.parameter.AllocatedSectorPerFAT, 0);
            this.onProgress(); //50%

            writer.WriteWithBlankSectors(this.fat.GetResult(), this.parameter.LBAofFAT2 , this.parameter.AllocatedSectorPerFAT, 0);
            // One blank cluster at LBAofRDE is the root directory, cluster 2, which the FAT marks
            // as a single-cluster chain.
            writer.WriteWithBlankSectors(new byte[] { }, this.parameter.LBAofRDE, this.parameter.sectorPerCluster, 0);//ベリファイでBlank処理が必要！

            this.onProgress();
            this.onFinish();
        }

        public void Run(SxSWriter writer)
        {
            // Drive errors log their reason by name and number, other exceptions log in full, and
            // both end in onError, so the caller always regains control.
            try
            {
                this.mainTask( writer );
            }
            catch (ExceptionDriveError e)
            {
                SxSDebugLog.WriteLine("Format failed : " + e.Reason.ToString(), ((int)e.Reason).ToString());
                this.onError();
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                this.onError();
            }
        }
    }

    /// <summary>
    /// Holds one sector image that starts all zero. GetResult returns this same array rather than a
    /// copy, so every holder sees later changes.
    /// </summary>
    class BlockAccessor
    {
        private byte[] buffer;

        public BlockAccessor(uint size)
        {
            buffer = new byte[size];
            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[i] = 0;
            }
        }

        public byte[] GetResult()
        {
            return buffer;
        }

        private void setNbytes(int offset, int size, uint value)
        {
            for (int i = 0; i < size; i++)
            {
                // Byte i takes bits 8i to 8i+7, least significant first: set2bytes(0x1FE, 0xAA55)
                // stores 0x55 at 0x1FE and 0xAA at 0x1FF. An offset past the buffer end throws
                // IndexOutOfRangeException.
                buffer[offset + i] = (byte)((value & (0xFF << i * 8)) >> i * 8);
            }
        }

        public void set4bytes(int offset, uint value)
        {
            setNbytes(offset, 4, value);
        }

        public void set2bytes(int offset, uint value)
        {
            // Too-large values throw instead of being truncated, so an oversized BPB field aborts
            // building that sector.
            if (value > 0xFFFF)
            {
                throw new Exception(String.Format("too large for 2 bytes ({0})",value));
            }
            setNbytes(offset, 2, value);
        }

        public void set1byte(int offset, byte value)
        {
            if (value > 0xFF)
            {
                throw new Exception(String.Format("too large for 1 bytes ({0})", value));
            }
            setNbytes(offset, 1, value);
        }

        public void setBytes(int offset, byte[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                buffer[offset + i] = data[i];
            }
        }

        /*bitのsetは未サポート*/
    }

    /// <summary>
    /// Builds sector 0 with one partition entry in the first slot at 0x1BE, covering the card from
    /// LBAofBPB to its last sector; boot code and the other slots stay zero.
    /// </summary>
    class MasterBootRecord
    {
        enum Offset
        {
            BootCode = 0x00,
            Partitions = 0x1BE,
            Signature = 0x1FE
        }

        enum PartitionOffset
        {
            DefaultBootPartition = 0x00,
            StartCHS = 0x01,
            PartitionType = 0x04,
            EndCHS = 0x05,
            StartLBA = 0x08,
            PartitionSize = 0x0C
        }

        protected FAT32Parameter parameter;

        private BlockAccessor buffer;

        /// <summary>
        /// マスターブートレコードを生成する
        /// </summary>
        /// <param name="param">FAT32パラメータ</param>
        public MasterBootRecord(FAT32Parameter param)
        {
            this.buffer = new BlockAccessor(param.bytePerSector);
            this.parameter = param;
            this.initBuffer();
        }

        public byte[] GetResult()
        {
            return this.buffer.GetResult();
        }

        private void initBuffer()
        {
            this.initPartition();
            this.initSignature();
        }

        private void setPartitionByte(int offset, byte value)
        {
            this.buffer.set1byte((int)Offset.Partitions + offset, (byte)value);
        }

        private void initEndCHS()
        {
            // Cards larger than 1024 × 255 × 63 = 16450560 sectors end beyond CHS reach, and the
            // CHS class then stores 1023/254/63.
            CHS endCHS = new CHS((uint)this.parameter.TotalSectorCount - 1);
            this.setPartitionByte((int)PartitionOffset.EndCHS + 0, endCHS.Raw[0]);
            this.setPartitionByte((int)PartitionOffset.EndCHS + 1, endCHS.Raw[1]);
            this.setPartitionByte((int)PartitionOffset.EndCHS + 2, endCHS.Raw[2]);
        }

        private void initStartLBA()
        {
            this.buffer.set4bytes((int)Offset.Partitions + (int)PartitionOffset.StartLBA, this.parameter.LBAofBPB);
        }

        private void initPartitionSize()
        {
            // The size runs to the card's last sector, work area included, narrowed to uint.
            uint partitionSize = (uint)(this.parameter.TotalSectorCount - this.parameter.LBAofBPB);
            this.buffer.set4bytes((int)Offset.Partitions + (int)PartitionOffset.PartitionSize, partitionSize);
        }

        private void initPartition()
        {
            // Status 0x00 marks the entry non-bootable; by the CHS class's byte layout the start
            // bytes read as head 1, sector 1, cylinder 0.
            this.setPartitionByte((int)PartitionOffset.DefaultBootPartition + 0, 0x00);

            this.setPartitionByte((int)PartitionOffset.StartCHS + 0, 0x01);
            this.setPartitionByte((int)PartitionOffset.StartCHS + 1, 0x01);
            this.setPartitionByte((int)PartitionOffset.StartCHS + 2, 0x00);

            this.setPartitionByte((int)PartitionOffset.PartitionType + 0, 0x0C);

            this.initEndCHS();
            this.initStartLBA();
            this.initPartitionSize();
        }

        private void initSignature()
        {
            this.buffer.set2bytes((int)Offset.Signature + 0, 0xAA55);
        }
    }

    /// <summary>
    /// Packs a CHS address into three bytes. Byte 0 is the head. Byte 1 holds the sector in its low
    /// 6 bits and cylinder bits 8 and 9 in its top 2 bits. Byte 2 holds the cylinder's low 8 bits.
    /// The geometry is fixed at 255 heads and 63 sectors per track.
    /// </summary>
    public class CHS
    {
        private const uint headerMax = 255;
        private const uint sectorMax = 63;
        private const uint cylinderMax = 1023;

        /// <summary>
        /// LBAからCHSを作成する
        /// </summary>
        /// <param name="lba">LBA</param>
        public CHS(uint lba)
        {
            this.LBA = lba;
        }

        private byte[] buffer = new byte[3];

        public uint Cylinder
        {
            get
            {
                return (uint)((buffer[1] & 0xC0) << 2 | buffer[2]);
            }
            set
            {
                // Keeps the sector bits of byte 1, and the Sector setter keeps the cylinder bits,
                // so the two can be set in either order.
                byte sector = (byte)(buffer[1] & 0x3F);
                buffer[1] = (byte)(sector | ((value & 0x300) >> 2));
                buffer[2] = (byte)(value & 0xFF);
            }
        }

        public uint Header
        {
            get
            {
                return (uint)buffer[0];
            }
            set
            {
                buffer[0] = (byte)value;
            }
        }

        public uint Sector
        {
            get
            {
                return (uint)(buffer[1] & 0x3F);
            }
            set
            {
                byte sector = (byte)(buffer[1] & 0xC0);
                buffer[1] = (byte)(sector | value);
            }
        }

        public uint LBA
        {
            get
            {
                // C=0, H=1, S=1 gives (0 × 255 + 1) × 63 + 0 = 63.
                return (this.Cylinder * headerMax + this.Header) * sectorMax + (this.Sector - 1);
            }
            set
            {
                uint LBA = value;
                // For 16450559 the sector is 62 + 1 = 63, the head 261119 % 255 = 254 and the
                // cylinder 1023, the largest that fits. For 16450560 the cylinder is 1024, above
                // cylinderMax, so it is clamped to the same 1023/254/63.
                uint sector = (LBA % sectorMax + 1);
                uint header = (LBA / sectorMax) % headerMax;
                uint cylinder = (LBA / headerMax / sectorMax);

                if (cylinder > cylinderMax)
                {
                    this.Cylinder = cylinderMax;
                    this.Header = headerMax - 1;
                    this.Sector = sectorMax;
                    return;
                }
                else
                {
                    this.Cylinder = cylinder;
                    this.Sector = sector;
                    this.Header = header;
                    return;
                }
            }
        }

        public byte[] Raw
        {
            get
            {
                return buffer;
            }
            set
            {
                this.buffer = value;
            }
        }
    }

    /// <summary>
    /// Builds the partition's FAT32 boot sector from FAT32Parameter at construction. Fields not set
    /// here, such as the FAT16-only ones and the volume ID, stay zero.
    /// </summary>
    class BiosParameterBlock
    {
        private BlockAccessor buffer;
        private FAT32Parameter parameter;

        /// <summary>
        /// Biosパラメータブロックを作成する
        /// </summary>
        /// <param name="param">FAT32パラメータ</param>
        public BiosParameterBlock(FAT32Parameter param)
        {
            this.buffer = new BlockAccessor(param.bytePerSector);
            this.parameter = param;
            this.initBuffer();
        }

        public byte[] GetResult()
        {
            return this.buffer.GetResult();
        }

        private uint getNumberOfHiddenSector()
        {
            return this.parameter.LBAofBPB;
        }

        private void initHiddenSector()
        {
            this.buffer.set4bytes((int)Offset.HiddenSector, this.getNumberOfHiddenSector());
        }

        private void initNumberOfSector()
        {
            // 268435456 - 32 - 524288 = 267911136 sectors for a 128 GiB FormatType2 card with
            // 512-byte sectors.
            uint numberOfSectors = (uint)(this.parameter.TotalSectorCount - this.getNumberOfHiddenSector() - this.parameter.WrkAreaSize);
            this.buffer.set4bytes((int)Offset.NumberOfSector, numberOfSectors);
        }

        private void initVolumeLabel()
        {
            byte[] space = new byte[11];
            for (int i = 0; i < space.Length; i++)
            {
                space[i] = 0x20;
            }
            this.buffer.setBytes((int)Offset.VolumeLabel, space);
        }

        private void initBuffer()
        {
            this.buffer.setBytes((int)Offset.JumpCode, new byte[] { 0xEB, 0x3E, 0x90 });
            this.buffer.setBytes((int)Offset.OEMName, ASCIIEncoding.ASCII.GetBytes("MSWIN4.1"));
            this.buffer.set2bytes((int)Offset.BytesPerSector, (uint)this.parameter.bytePerSector);
            this.buffer.set1byte((int)Offset.SectorPerCluster, (byte)this.parameter.sectorPerCluster);
            // Counted from the partition start: 32768 - 32 = 32736. set2bytes throws if this
            // passes 0xFFFF.
            this.buffer.set2bytes((int)Offset.ReservedSector, (uint)(this.parameter.LBAofFAT1 - this.parameter.LBAofBPB)); // FAT領域開始位置(=予備セクタ数)
            this.buffer.set1byte((int)Offset.NumberOfFAT, 0x02);
            this.buffer.set1byte((int)Offset.MediaDescriptor, 0xF8);
            this.buffer.set2bytes((int)Offset.SectorPerTrack, 0x003F);
            this.buffer.set2bytes((int)Offset.NumberOfHead, 0x00FF);
            this.initHiddenSector();
            this.initNumberOfSector();
            // With the padded length, a reader finds the data region after two FATs at exactly
            // LBAofRDE, the cluster mainTask blanks.
            this.buffer.set4bytes((int)Offset.SectorPerFAT, (uint)this.parameter.AllocatedSectorPerFAT);
            this.buffer.set4bytes((int)Offset.RootClusterNumber, 0x00000002);
            this.buffer.set2bytes((int)Offset.FSInfo, 0x0001);
            this.buffer.set2bytes((int)Offset.BackupBootSector, 0x0006);
            this.buffer.set1byte((int)Offset.ExtendedBootSignature, 0x29);
            this.initVolumeLabel();
            this.buffer.setBytes((int)Offset.FSType, ASCIIEncoding.ASCII.GetBytes("FAT32   "));
            this.buffer.set2bytes((int)Offset.Signature, 0xAA55);
        }

        public enum Offset
        {
            JumpCode = 0x0000,
            OEMName = 0x0003,
            BytesPerSector = 0x000B,
            SectorPerCluster = 0x000D,
            ReservedSector = 0x000E,
            NumberOfFAT = 0x0010,
            RootEntry16 = 0x0011,
            SmallSector16 = 0x0013,
            MediaDescriptor = 0x0015,
            SectorPerFAT16 = 0x0016,
            SectorPerTrack = 0x0018,
            NumberOfHead = 0x001A,
            HiddenSector = 0x001C,
            NumberOfSector = 0x0020,
            SectorPerFAT = 0x0024,
            ExtendedFlag = 0x0028,
            FSVersion = 0x002A,
            RootClusterNumber = 0x002C,
            FSInfo = 0x0030,
            BackupBootSector = 0x0032,
            DriveNumber = 0x0040,
            ExtendedBootSignature = 0x0042,
            VolumeID = 0x0043,
            VolumeLabel = 0x0047,
            FSType = 0x0052,
            BootCode = 0x005A,
            Signature = 0x01FE
        }
    }

    class FSInfo
    {
        private BlockAccessor buffer;

        /// <summary>
        /// FSINFOを作成する
        /// </summary>
        /// <param name="param">FAT32パラメータ</param>
        public FSInfo(FAT32Parameter param)
        {
            this.buffer = new BlockAccessor(param.bytePerSector);
            this.buffer.set4bytes((int)Offset.LeadSignature, 0x41615252);
            this.buffer.set4bytes((int)Offset.MiddleSignature, 0x61417272 );
            // 0xFFFFFFFF is the FAT32 value for unknown, so readers compute the free count and
            // next-free hint themselves.
            this.buffer.set4bytes( (int)Offset.FreeCount, 0xFFFFFFFF );
            this.buffer.set4bytes( (int)Offset.NextFree, 0xFFFFFFFF );
            // Stored little-endian as bytes 00 00 55 AA at 0x1FC.
            this.buffer.set4bytes((int)Offset.TailSignature, 0xAA550000);
        }

        public byte[] GetResult()
        {
            return this.buffer.GetResult();
        }

        enum Offset
        {
            LeadSignature = 0x0000,
            MiddleSignature = 0x01E4,
            FreeCount = 0x01E8,
            NextFree = 0x01EC,
            TailSignature = 0x01FC
        }
    }

    class FileAllocationTable
    {
        private BlockAccessor buffer;

        public byte[] GetResult()
        {
            return this.buffer.GetResult();
        }

        /// <summary>
        /// FATを作成する
        /// </summary>
        /// <param name="param">FAT32パラメータ</param>
        public FileAllocationTable(FAT32Parameter param)
        {
            this.buffer = new BlockAccessor(param.bytePerSector);
            this.initBuffer();
        }

        private void initBuffer()
        {
            // Entry 0 carries the media byte 0xF8 also written to the BPB. Entry 1 is
            // end-of-chain. Entry 2 ends the one-cluster root directory chain.
            this.buffer.set4bytes(0 * 4, 0x0FFFFFF8);
            this.buffer.set4bytes(1 * 4, 0x0FFFFFFF);
            this.buffer.set4bytes(2 * 4, 0x0FFFFFFF);
        }
    }

    class RootDirectoryEntry
    {
        /// <summary>
        /// (Dummy) ルートディレクトリエントリーを作成する
        /// </summary>
        /// <param name="param">FAT32パラメータ</param>
        /// <remarks>
        /// ファイルシステムの起動は検証未実施
        /// </remarks>
        public RootDirectoryEntry(FAT32Parameter param)
        {
        }
    }
}
