using System;

namespace Sony.MemoryCardManagementUtility.SxS.SxSAccess
{
    /// <summary>
    /// SxSシステム情報取得クラス (ハヌマン用)
    /// </summary>

    public class SxSSystemInformaionForHanuman
    {
        #region 定数

        /// <summary>
        /// 階層番号
        /// </summary>
        private const uint FormatStart = 0;

        /// <summary>
        /// 予約領域１
        /// </summary>
        private const uint Reserved1Start = 2;

        /// <summary>
        /// シリアルNo
        /// </summary>
        private const uint SerialNumberStart = 8;

        /// <summary>
        /// アッセンブル（組み立て）日付
        /// </summary>
        private const uint AssemblyDateStart = 16;

        /// <summary>
        /// 予約領域２
        /// </summary>
        private const uint Reserved2Start = 28;

        /// <summary>
        /// ページサイズ
        /// </summary>
        private const uint PageSizeStart = 32;

        /// <summary>
        /// ページグループサイズ
        /// </summary>
        private const uint PageGroupSizeStart = 34;

        /// <summary>
        /// 消去ブロックサイズ
        /// </summary>
        private const uint EraseBlockSizeStart = 36;

        /// <summary>
        /// フォーマット後のユーザ容量デバイスの総ペイロード容量
        /// </summary>
        private const uint TotalCapacityStart = 40;

        /// <summary>
        /// モデル名称
        /// </summary>
        private const uint ModelNameStart = 48;

        /// <summary>
        /// 交代率
        /// </summary>
        private const uint AlternativeRateStart = 112;

        /// <summary>
        /// 型式名称格納領域 ベンダー別名称
        /// </summary>
        private const uint VenderNameStart = 48;

        /// <summary>
        /// 型式名称格納領域 デバイスの機種名称
        /// </summary>
        private const uint DeviceNameStart = 64;

        /// <summary>
        /// 型式名称格納領域 デバイスのサブ名称（型番）
        /// </summary>
        private const uint SubDeviceNameStart = 80;

        /// <summary>
        /// 型式名称格納領域 予約領域 (96byte-111byte)
        /// </summary>
        private const uint ModelNameReservedStart = 96;

        /// <summary>
        /// 階層番号 サイズ (2byte)
        /// </summary>
        private const uint FormatSize = 2;

        /// <summary>
        /// 予約領域１ サイズ (6byte)
        /// </summary>
        private const uint Reserved1Size = 6;

        /// <summary>
        /// シリアルNo サイズ (8byte)
        /// </summary>
        private const uint SerialNumberSize = 8;

        /// <summary>
        /// アッセンブル（組み立て）日付 サイズ (12byte)
        /// </summary>
        private const uint AssemblyDateSize = 12;

        /// <summary>
        /// 予約領域２ サイズ (4byte)
        /// </summary>
        private const uint Reserved2Size = 4;

        /// <summary>
        /// ページサイズ サイズ (2byte)
        /// </summary>
        private const uint PageSizeSize = 2;

        /// <summary>
        /// ページグループサイズ サイズ (2byte)
        /// </summary>
        private const uint PageGroupSizeSize = 2;

        /// <summary>
        /// 消去ブロックサイズ サイズ (4byte)
        /// </summary>
        private const uint EraseBlockSizeSize = 4;

        /// <summary>
        /// フォーマット後のユーザ容量デバイスの総ペイロード容量 サイズ (8byte)
        /// </summary>
        private const uint TotalCapacitySize = 8;

        /// <summary>
        /// モデル名称 サイズ (64byte)
        /// </summary>
        private const uint ModelNameSize = 64;

        /// <summary>
        /// 交代率 サイズ (1byte)
        /// </summary>
        private const uint AlternativeRateSize = 1;

        /// <summary>
        /// 型式名称格納領域 ベンダー別名称 サイズ (16byte)
        /// </summary>
        private const uint VenderNameSize = 16;

        /// <summary>
        /// 型式名称格納領域 デバイスの機種名称 サイズ (16byte)
        /// </summary>
        private const uint DeviceNameSize = 16;

        /// <summary>
        /// 型式名称格納領域 デバイスのサブ名称（型番） サイズ (16byte)
        /// </summary>
        private const uint SubDeviceNameSize = 16;

        /// <summary>
        /// 型式名称格納領域 予約領域 サイズ (16byte)
        /// </summary>
        private const uint ModelNameReservedSize = 16;

        #endregion


        #region プロパティ

        /// <summary>
        /// 階層番号
        /// </summary>
        public ushort Format { get; set; }

        /// <summary>
        /// 予約領域１
        /// </summary>
        public byte[] Reserved1 { get; set; }

        /// <summary>
        /// シリアルNo
        /// </summary>
        public ulong SerialNumber { get; set; }

        /// <summary>
        /// アッセンブル（組み立て）日付
        /// </summary>
        public byte[] AssemblyDate { get; set; }

        /// <summary>
        /// 予約領域２
        /// </summary>
        public byte[] Reserved2 { get; set; }

        /// <summary>
        /// ページサイズ
        /// </summary>
        public ushort PageSize { get; set; }

        /// <summary>
        /// ページグループサイズ
        /// </summary>
        public ushort PageGroupSize { get; set; }

        /// <summary>
        /// 消去ブロックサイズ
        /// </summary>
        public uint EraseBlockSize { get; set; }

        /// <summary>
        /// フォーマット後のユーザ容量デバイスの総ペイロード容量
        /// </summary>
        public ulong TotalCapacity { get; set; }

        /// <summary>
        /// 型式名称格納領域 ベンダー別名称
        /// </summary>
        public byte[] VenderName { get; set; }

        /// <summary>
        /// 型式名称格納領域 デバイスの機種名称
        /// </summary>
        public byte[] DeviceName { get; set; }

        /// <summary>
        /// 型式名称格納領域 デバイスのサブ名称（型番）
        /// </summary>
        public byte[] SubDeviceName { get; set; }

        /// <summary>
        /// 型式名称格納領域 予約領域 (96byte-111byte)
        /// </summary>
        public byte[] ModelNameReserved { get; set; }

        /// <summary>
        /// 交代率
        /// </summary>
        public byte AlternativeRate { get; set; }

        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SxSSystemInformaionForHanuman()
        {
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SxSSystemInformaionForHanuman(byte[] Data, uint Size = 2048, uint Offset = 0)
        {
            // Defaults read a 2048-byte block from the start of Data. Offset shifts every field
            // start by the same amount.
            SetData(Data, Size, Offset);
        }
        #endregion

        #region メソッド
        /// <summary>
        /// セクター情報を本クラスのプロパティに格納する
        /// </summary>
        public void SetData(byte[] Data, uint Size = 2048, uint Offset = 0)
        {
            // 設定する項目のサイズ
            uint itemSize = FormatSize;
            // 項目サイズが残りのサイズより大きい場合は何もしない
            if (itemSize > Size - Offset) return;

            // 階層番号
            this.Format = Data[Offset];
            // The value is little-endian, with the first byte low. For example, 0x34 0x12 gives
            // 0x1234. This replaces the single-byte value assigned just above.
            this.Format = ByteToUshort(Data[FormatStart + Offset], Data[FormatStart + Offset + 1]);
            // itemSize always equals the end offset of the next field, because the fields sit back
            // to back from offset 0. After this step it is 8, the end of Reserved1. Each check
            // returns early, so properties past the last field that fits keep their earlier
            // values.
            itemSize += Reserved1Size;
            if (itemSize > Size - Offset) return;

            // 予約領域１
            this.Reserved1 = new byte[Reserved1Size];
            Array.Copy(Data, Reserved1Start + Offset, this.Reserved1, 0, Reserved1Size);
            itemSize += SerialNumberSize;
            // When the serial fits, its 8 bytes are read as two 4-byte halves with the halves
            // swapped. Bytes 4-7 form the low 32 bits and bytes 0-3 the high 32 bits, each
            // little-endian. For example, 00 01 02 03 04 05 06 07 gives 0x0302010007060504.
            if (itemSize > Size - Offset) return;

            // シリアルNo
            this.SerialNumber = ByteToUint64(Data[SerialNumberStart + Offset + 4], Data[SerialNumberStart + Offset + 5], Data[SerialNumberStart + Offset + 6], Data[SerialNumberStart + Offset + 7],
                                             Data[SerialNumberStart + Offset + 0], Data[SerialNumberStart + Offset + 1], Data[SerialNumberStart + Offset + 2], Data[SerialNumberStart + Offset + 3]);
            // After this step itemSize is 28, the end of the assembly date at 16+12.
            itemSize += AssemblyDateSize;
            if (itemSize > Size - Offset) return;

            // アッセンブル（組み立て）日付
            this.AssemblyDate = new byte[AssemblyDateSize];
            // The 12 date bytes are copied to a scratch buffer first and then reordered into
            // AssemblyDate. Bytes 0-3 are swapped as 2-byte pairs (2,3,0,1), and bytes 4-7 and
            // 8-11 are each fully reversed. For example, 0..11 read as 00..0B becomes 02 03 00 01
            // 07 06 05 04 0B 0A 09 08.
            var buff = new byte[AssemblyDateSize];
            Array.Copy(Data, AssemblyDateStart + Offset, buff, 0, AssemblyDateSize);
            // データの整合性
            this.AssemblyDate[0] = buff[2];
            this.AssemblyDate[1] = buff[3];
            this.AssemblyDate[2] = buff[0];
            this.AssemblyDate[3] = buff[1];
            this.AssemblyDate[4] = buff[7];
            this.AssemblyDate[5] = buff[6];
            this.AssemblyDate[6] = buff[5];
            this.AssemblyDate[7] = buff[4];
            this.AssemblyDate[8] = buff[11];
            this.AssemblyDate[9] = buff[10];
            this.AssemblyDate[10] = buff[9];
            this.AssemblyDate[11] = buff[8];
            // After this step itemSize is 32, the end of Reserved2, which is copied unchanged.
            itemSize += Reserved2Size;
            if (itemSize > Size - Offset) return;

            // 予約領域２
            this.Reserved2 = new byte[Reserved2Size];
            Array.Copy(Data, Reserved2Start + Offset, this.Reserved2, 0, Reserved2Size);
            itemSize += PageSizeSize;
            // The page size is a little-endian 16-bit value at bytes 32-33.
            if (itemSize > Size - Offset) return;

            // ページサイズ
            this.PageSize = ByteToUshort(Data[PageSizeStart + Offset], Data[PageSizeStart + Offset + 1]);
            itemSize += PageGroupSizeSize;
            // The page group size is a little-endian 16-bit value at bytes 34-35.
            if (itemSize > Size - Offset) return;

            // ページグループサイズ
            this.PageGroupSize = ByteToUshort(Data[PageGroupSizeStart + Offset], Data[PageGroupSizeStart + Offset + 1]);
            itemSize += EraseBlockSizeSize;
            // The erase block size is a plain little-endian 32-bit value at bytes 36-39, with no
            // half swap.
            if (itemSize > Size - Offset) return;

            // 消去ブロックサイズ
            this.EraseBlockSize = ByteToUint(Data[EraseBlockSizeStart + Offset], Data[EraseBlockSizeStart + Offset + 1],
                                             Data[EraseBlockSizeStart + Offset + 2], Data[EraseBlockSizeStart + Offset + 3]);
            itemSize += TotalCapacitySize;
            // Total capacity uses the same half-swapped layout as the serial number: bytes 44-47
            // are the low word and bytes 40-43 the high word.
            if (itemSize > Size - Offset) return;

            // フォーマット後のユーザ容量デバイスの総ペイロード容量
            this.TotalCapacity = ByteToUint64(Data[TotalCapacityStart + Offset + 4], Data[TotalCapacityStart + Offset + 5], Data[TotalCapacityStart + Offset + 6], Data[TotalCapacityStart + Offset + 7],
                                              Data[TotalCapacityStart + Offset + 0], Data[TotalCapacityStart + Offset + 1], Data[TotalCapacityStart + Offset + 2], Data[TotalCapacityStart + Offset + 3]);
            // The check covers the whole 64-byte model-name area (48-111). Its four 16-byte
            // subfields are then copied at once, so a partial area leaves all four unset.
            itemSize += ModelNameSize;
            if (itemSize > Size - Offset) return;

            // 型式名称格納領域
            this.VenderName = new byte[VenderNameSize];
            // New arrays are allocated on every call, so arrays handed out by an earlier call are
            // not overwritten.
            this.DeviceName = new byte[DeviceNameSize];
            this.SubDeviceName = new byte[SubDeviceNameSize];
            this.ModelNameReserved = new byte[ModelNameReservedSize];
            // ベンダー別名称
            Array.Copy(Data, VenderNameStart + Offset, this.VenderName, 0, VenderNameSize);
            // デバイスの機種名称
            Array.Copy(Data, DeviceNameStart + Offset, this.DeviceName, 0, DeviceNameSize);
            // デバイスのサブ名称（型番）
            Array.Copy(Data, SubDeviceNameStart + Offset, this.SubDeviceName, 0, SubDeviceNameSize);
            // 予約領域
            Array.Copy(Data, ModelNameReservedStart + Offset, this.ModelNameReserved, 0, ModelNameReservedSize);
            // This is the 1-byte alternative rate. itemSize becomes 113, covering offset 112,
            // which directly follows the model-name area.
            itemSize += 1;
            if (itemSize > Size - Offset) return;

            // 交代率
            this.AlternativeRate = Data[AlternativeRateStart + Offset];
        }

        /// <summary>
        /// 8bit(1byte)2つを1つの16bit(2byte)に格納
        /// </summary>
        /// <param name="A">下位8bit格納データ</param>
        /// <param name="B">上位8bit格納データ</param>
        /// <returns>下位8bit、上位8bitに各1byte格納された16bit(2byte)のデータ</returns>
        private ushort ByteToUshort(byte A, byte B)
        {
            // Byte operands are promoted to int before shifting. The masks do not overlap, so the
            // addition gives the same result as OR.
            return (ushort)(((A << (8 * 0)) & 0x000000FF) +
                            ((B << (8 * 1)) & 0x0000FF00));
        }

        /// <summary>
        /// 8bit(1byte)4つを1つの32bit(4byte)に格納
        /// </summary>
        /// <param name="A">下位8bit格納データ</param>
        /// <param name="B">9～16bit目格納データ</param>
        /// <param name="C">17～24bit目格納データ</param>
        /// <param name="D">上位8bit格納データ</param>
        /// <returns>下位8bit……上位8bit各4byteの32bit(4byte)のデータ</returns>
        private uint ByteToUint(byte A, byte B, byte C, byte D)
        {
            // D << 24 can set the int sign bit. Masking with the uint constant 0xFF000000 widens
            // the arithmetic to long, and the final cast keeps the low 32 bits. For example, 01 02
            // 03 04 gives 0x04030201.
            return (uint)(((A << (8 * 0)) & 0x000000FF) +
                          ((B << (8 * 1)) & 0x0000FF00) +
                          ((C << (8 * 2)) & 0x00FF0000) +
                          ((D << (8 * 3)) & 0xFF000000));
        }

        /// <summary>
        /// 8bit(1byte)8つを1つの64bit(8byte)に格納
        /// </summary>
        /// <param name="A">下位8bit格納データ</param>
        /// <param name="B">9～16bit目格納データ</param>
        /// <param name="C">17～24bit目格納データ</param>
        /// <param name="D">25～32bit目格納データ</param>
        /// <param name="E">33～40bit目格納データ</param>
        /// <param name="F">41～48bit目格納データ</param>
        /// <param name="G">49～56bit目格納データ</param>
        /// <param name="H">上位8bit格納データ</param>
        /// <returns>下位8bit……上位8bit各8byteの64bit(8byte)のデータ</returns>
        private ulong ByteToUint64(ulong A, ulong B, ulong C, ulong D, ulong E, ulong F, ulong G, ulong H)
        {
            // Parameters are ulong so that shifts up to 56 bits stay within 64-bit arithmetic. H
            // ends up in the top byte and A in the bottom byte.
            return (ulong)(((H << (8 * 7)) & 0xFF00000000000000) +
                           ((G << (8 * 6)) & 0x00FF000000000000) +
                           ((F << (8 * 5)) & 0x0000FF0000000000) + 
                           ((E << (8 * 4)) & 0x000000FF00000000) +
                           ((D << (8 * 3)) & 0x00000000FF000000) + 
                           ((C << (8 * 2)) & 0x0000000000FF0000) + 
                           ((B << (8 * 1)) & 0x000000000000FF00) +
                           ((A << (8 * 0)) & 0x00000000000000FF));
        }

        #endregion
    }
}
