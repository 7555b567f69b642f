using System;

namespace Sony.MemoryCardManagementUtility.SxS.SxSAccess
{
    /// <summary>
    /// ベンダー仕様情報: firmware version, flash maker, cell and process information, device and
    /// subsystem IDs and the lifetime counter, little-endian from the start of the page.
    /// </summary>
    public class SxSVenderSpecInformation
    {
        #region 定数
        private const int FirmwareVersionStart = 0;
        private const int FlashMakerCodeStart = 2;
        private const int CellInfoStart = 4;
        private const int FlagsStart = 6;
        private const int ProcessInfoStart = 8;
        private const int DeviceIDStart = 12;
        private const int SubsystemIDStart = 16;
        private const int LifetimeInformationStart = 20;
        private const int InformationSize = 24;
        /// <summary>
        /// Bit 0 of the flags byte: the flash maker code is valid.
        /// </summary>
        private const byte MakerInfoSupportFlag = 0x01;
        #endregion

        #region プロパティ
        public ushort FirmwareVersion { get; set; }
        public ushort FlashMakerCode { get; set; }
        public bool MakerInfoSupport { get; set; }
        public ushort CellInfo { get; set; }
        public uint ProcessInfo { get; set; }
        public uint DeviceID { get; set; }
        public uint SubsystemID { get; set; }
        public uint LifetimeInformation { get; set; }
        #endregion

        /// <summary>
        /// Reads the fields from Data starting at Offset; Size bounds the valid bytes.
        /// </summary>
        public void SetData(byte[] Data, uint Size, uint Offset)
        {
            if (Offset + InformationSize > Math.Min(Size, (uint)Data.Length))
            {
                throw new ArgumentException("Vendor specification is too short");
            }
            int o = (int)Offset;
            FirmwareVersion = BitConverter.ToUInt16(Data, o + FirmwareVersionStart);
            FlashMakerCode = BitConverter.ToUInt16(Data, o + FlashMakerCodeStart);
            CellInfo = BitConverter.ToUInt16(Data, o + CellInfoStart);
            MakerInfoSupport = (Data[o + FlagsStart] & MakerInfoSupportFlag) != 0;
            ProcessInfo = BitConverter.ToUInt32(Data, o + ProcessInfoStart);
            DeviceID = BitConverter.ToUInt32(Data, o + DeviceIDStart);
            SubsystemID = BitConverter.ToUInt32(Data, o + SubsystemIDStart);
            LifetimeInformation = BitConverter.ToUInt32(Data, o + LifetimeInformationStart);
        }
    }
}
