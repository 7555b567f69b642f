using System;
using System.Linq;

namespace Sony.MemoryCardManagementUtility.SxS.SxSAccess
{
    /// <summary>
    /// SxSシステム情報 as the card reports it through the PC driver: the fields sit at the same
    /// offsets as in SxSSystemInformaionForHanuman, every number little-endian in natural order,
    /// followed by the lifetime status.
    /// </summary>
    public class SxSSystemInformaion
    {
        #region 定数
        private const int SerialNumberStart = 8;
        private const int AssemblyDateStart = 16;
        private const int AssemblyDateSize = 12;
        private const int PageSizeStart = 32;
        private const int PageGroupSizeStart = 34;
        private const int EraseBlockSizeStart = 36;
        private const int TotalCapacityStart = 40;
        private const int VenderNameStart = 48;
        private const int DeviceNameStart = 64;
        private const int SubDeviceNameStart = 80;
        private const int ModelNameReservedStart = 96;
        private const int NameSize = 16;
        private const int AlternativeRateStart = 112;
        private const int LifetimeStatusStart = 114;
        private const int InformationSize = 116;
        #endregion

        #region プロパティ
        public ulong SerialNumber { get; set; }
        public byte[] AssemblyDate { get; set; }
        public ushort PageSize { get; set; }
        public ushort PageGroupSize { get; set; }
        public uint EraseBlockSize { get; set; }
        public ulong TotalCapacity { get; set; }
        public byte[] VenderName { get; set; }
        public byte[] DeviceName { get; set; }
        public byte[] SubDeviceName { get; set; }
        public byte[] ModelNameReserved { get; set; }
        public byte AlternativeRate { get; set; }

        /// <summary>
        /// Bit 15: the card reports its lifetime; bits 0-14: percent of the rewriting life used.
        /// </summary>
        public ushort LifetimeStatus { get; set; }

        /// <summary>
        /// The serial number as 16 hex digits, then the assembly date bytes as hex: the key the
        /// database stores the card under.
        /// </summary>
        public string SerialNumberEx
        {
            get { return SerialNumber.ToString("X16") + string.Concat((AssemblyDate ?? new byte[0]).Select(b => b.ToString("X2"))); }
        }
        #endregion

        #region メソッド
        /// <summary>
        /// Reads the fields from Data starting at Offset; Size bounds the valid bytes.
        /// </summary>
        public void SetData(byte[] Data, uint Size, uint Offset)
        {
            if (Offset + InformationSize > Math.Min(Size, (uint)Data.Length))
            {
                throw new ArgumentException("System information is too short");
            }
            int o = (int)Offset;
            SerialNumber = BitConverter.ToUInt64(Data, o + SerialNumberStart);
            AssemblyDate = Copy(Data, o + AssemblyDateStart, AssemblyDateSize);
            PageSize = BitConverter.ToUInt16(Data, o + PageSizeStart);
            PageGroupSize = BitConverter.ToUInt16(Data, o + PageGroupSizeStart);
            EraseBlockSize = BitConverter.ToUInt32(Data, o + EraseBlockSizeStart);
            TotalCapacity = BitConverter.ToUInt64(Data, o + TotalCapacityStart);
            VenderName = Copy(Data, o + VenderNameStart, NameSize);
            DeviceName = Copy(Data, o + DeviceNameStart, NameSize);
            SubDeviceName = Copy(Data, o + SubDeviceNameStart, NameSize);
            ModelNameReserved = Copy(Data, o + ModelNameReservedStart, NameSize);
            AlternativeRate = Data[o + AlternativeRateStart];
            LifetimeStatus = BitConverter.ToUInt16(Data, o + LifetimeStatusStart);
        }

        /// <summary>
        /// Takes the fields a Hanuman reader reports; it reports no lifetime status.
        /// </summary>
        public void SetData(SxSSystemInformaionForHanuman Info)
        {
            SerialNumber = Info.SerialNumber;
            AssemblyDate = Info.AssemblyDate;
            PageSize = Info.PageSize;
            PageGroupSize = Info.PageGroupSize;
            EraseBlockSize = Info.EraseBlockSize;
            TotalCapacity = Info.TotalCapacity;
            VenderName = Info.VenderName;
            DeviceName = Info.DeviceName;
            SubDeviceName = Info.SubDeviceName;
            ModelNameReserved = Info.ModelNameReserved;
            AlternativeRate = Info.AlternativeRate;
            LifetimeStatus = 0;
        }

        private static byte[] Copy(byte[] Data, int Start, int Size)
        {
            byte[] field = new byte[Size];
            Array.Copy(Data, Start, field, 0, Size);
            return field;
        }
        #endregion
    }
}
