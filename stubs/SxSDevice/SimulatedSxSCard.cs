// Stand-in: one SxS card in its reader, as SxSAccess (the device layer stand-in) reaches it. It
// holds an in-memory image, the registers, the system information, the vendor specification
// with the lifetime counters, and a small serial ROM, and answers the command blocks of
// SCSICommand from them. Tests insert a card under a drive name; when the SXS_CARD_DRIVE
// variable names a drive ("F:"), a blank 32 MiB card is in it from the start.
using System;
using System.Collections.Generic;
using System.Text;

namespace Sony.MemoryCardManagementUtility.SxS.SxSAccess.Internal
{
    public class SimulatedSxSCard
    {
        public const uint SenseNoMedium = 0x70023A00;
        public const uint SenseInvalidOpcode = 0x70052000;
        public const uint SenseOutOfRange = 0x70052100;
        public const uint SenseWriteProtected = 0x70072700;
        public const uint SenseInvalidField = 0x70052400;
        public const int BlockSize = 512;
        private const int PageSize2K = 2048;
        private const ushort ReadMediaInfoCode = 0x0008;
        private const uint VendorSpecAddress = 0xFFFFF800;
        private const int StatusRegisterStart = 0x44;
        private const int ModePageDataStart = 0x0C;

        private static readonly Dictionary<string, SimulatedSxSCard> Slots = new Dictionary<string, SimulatedSxSCard>(StringComparer.OrdinalIgnoreCase);

        static SimulatedSxSCard()
        {
            string drive = Environment.GetEnvironmentVariable("SXS_CARD_DRIVE");
            // 1024 erase blocks of 64 pages of 512 bytes, 5% of its rewriting life used.
            if (!string.IsNullOrEmpty(drive))
                Insert(@"\\.\" + drive, new SimulatedSxSCard
                {
                    SerialNumber = 1, TotalCapacity = 1024, LifetimeStatus = 0x8005, Image = new byte[1024 * 64 * BlockSize]
                });
        }

        public static void Insert(string Drive, SimulatedSxSCard Card) { lock (Slots) Slots[Drive.TrimEnd('\\')] = Card; }
        public static void Remove(string Drive) { lock (Slots) Slots.Remove(Drive.TrimEnd('\\')); }
        internal static SimulatedSxSCard Find(string Drive)
        {
            SimulatedSxSCard card;
            lock (Slots) return Slots.TryGetValue(Drive.TrimEnd('\\'), out card) ? card : null;
        }

        #region Reader
        /// <summary>False: the reader never answers, every call fails without sense.</summary>
        public bool Answers = true;
        public bool MediaPresent = true;
        /// <summary>Inquiry vendor and product; the product tells the reader type.</summary>
        public string Vendor = "Sony";
        public string Product = "SxS";
        /// <summary>Firmware or driver version reply; its first four characters are the inquiry revision.</summary>
        public string Version = "1.04.00.00000";
        public int DiskNumber = 1;
        public bool IsLocked, IsMounted = true;
        /// <summary>True: the card's write-protect switch is on; writes fail with data protect.</summary>
        public bool WriteProtected;
        public byte PartitionType;
        #endregion

        #region System information
        public ulong SerialNumber;
        public byte[] AssemblyDate = new byte[12];
        public ushort PageSize = BlockSize;
        public ushort PageGroupSize = 16;
        public uint EraseBlockSize = 64;
        public ulong TotalCapacity;
        public string DeviceName = "SxS";
        public string SubDeviceName = string.Empty;
        public byte AlternativeRate;
        /// <summary>Bit 15: lifetime reported; bits 0-14: percent of the rewriting life used.</summary>
        public ushort LifetimeStatus;
        #endregion

        #region Vendor specification
        public bool HasVendorSpec = true;
        public ushort FirmwareVersion;
        public ushort FlashMakerCode;
        public bool MakerInfoSupport;
        public ushort CellInfo;
        public uint ProcessInfo, DeviceID, SubsystemID;
        public uint LifetimeInformation;
        #endregion

        #region Registers and storage
        public bool RegisterSupported = true;
        /// <summary>First status register byte; bit 0 is the expire bit.</summary>
        public byte Status;
        public byte[] Image = new byte[256 * BlockSize];
        public byte[] Srom = new byte[0xE000];
        private ushort BlankDone, BlankTotal;
        private long UpdatePosition;
        #endregion

        /// <summary>
        /// Runs one command block; returns its sense, 0 for good status.
        /// </summary>
        internal uint Execute(byte[] Cdb, byte[] Buffer, int Size, bool DataIn)
        {
            switch (Cdb[0])
            {
                case 0x00:
                    return MediaPresent ? 0 : SenseNoMedium;
                case 0x12:
                    return Fill(Buffer, Size, Inquiry());
                case 0x5A:
                    if (Cdb[2] != 0x20) return SenseInvalidField;
                    byte[] mode = new byte[PageSize2K];
                    Array.Copy(SystemInformationPage(), 0, mode, ModePageDataStart, PageSize2K - ModePageDataStart);
                    return Fill(Buffer, Size, mode);
                case 0x2A:
                    if (WriteProtected) return SenseWriteProtected;
                    goto case 0x28;
                case 0x28:
                    return Transfer(Image, (long)BigEndian(Cdb, 2, 4) * BlockSize, (int)BigEndian(Cdb, 7, 2) * BlockSize, Buffer, Size, Cdb[0] == 0x28);
                case SCSICommand.VendorCommand:
                    return VendorOperationCommand(Cdb, Buffer, Size);
                case SCSICommand.PassThrough:
                case SCSICommand.PassThroughF7:
                    if (Cdb[1] != 1 || BigEndian(Cdb, 3, 2) != ReadMediaInfoCode) return SenseInvalidField;
                    uint address = BigEndian(Cdb, 5, 4);
                    if (address == 0) return Fill(Buffer, Size, SystemInformationPage());
                    if (address == VendorSpecAddress && HasVendorSpec) return Fill(Buffer, Size, VendorSpecPage());
                    return SenseInvalidField;
                case SCSICommand.VersionCommand:
                    return Version == null ? SenseInvalidOpcode : Fill(Buffer, Size, Encoding.ASCII.GetBytes(Version + "\0"));
                case SCSICommand.UpdateCommand:
                    // Reader firmware update: start, flash blocks stored one after another in the
                    // serial ROM, end.
                    if (Cdb[1] == 1) UpdatePosition = 0;
                    if (Cdb[1] != 2) return 0;
                    uint written = BigEndian(Cdb, 4, 4);
                    UpdatePosition += written;
                    return Transfer(Srom, UpdatePosition - written, (int)written, Buffer, Size, false);
                case SCSICommand.SromCommand:
                    if (Cdb[1] == 1) return 0;
                    return Transfer(Srom, BigEndian(Cdb, 4, 2), (int)BigEndian(Cdb, 7, 2), Buffer, Size, Cdb[1] == 2);
                default:
                    return SenseInvalidOpcode;
            }
        }

        private uint VendorOperationCommand(byte[] Cdb, byte[] Buffer, int Size)
        {
            switch ((SCSICommand.VendorOperation)Cdb[1])
            {
                case SCSICommand.VendorOperation.Blank:
                case SCSICommand.VendorOperation.SuperBlank:
                    Array.Clear(Image, 0, Image.Length);
                    BlankDone = BlankTotal = 1;
                    return 0;
                case SCSICommand.VendorOperation.GetProgress:
                    return 0;
                case SCSICommand.VendorOperation.ReadResponseRegister:
                    byte[] response = new byte[8];
                    BitConverter.GetBytes(BlankDone).CopyTo(response, 4);
                    BitConverter.GetBytes(BlankTotal).CopyTo(response, 6);
                    return Fill(Buffer, Size, response);
                case SCSICommand.VendorOperation.Erase:
                    long start = (long)BigEndian(Cdb, 5, 4) * PageSize;
                    long length = (long)BigEndian(Cdb, 9, 2) * PageSize;
                    if (start + length > Image.Length) return SenseOutOfRange;
                    Array.Clear(Image, (int)start, (int)length);
                    return 0;
                case SCSICommand.VendorOperation.ReadRegister:
                    if (!RegisterSupported) return SenseInvalidOpcode;
                    byte[] registers = new byte[PageSize2K];
                    registers[StatusRegisterStart] = Status;
                    return Fill(Buffer, Size, registers);
                default:
                    return SenseInvalidOpcode;
            }
        }

        private byte[] Inquiry()
        {
            byte[] data = new byte[36];
            data[4] = 31;
            Ascii(Vendor, 8).CopyTo(data, 8);
            Ascii(Product, 16).CopyTo(data, 16);
            Ascii(Version ?? string.Empty, 4).CopyTo(data, 32);
            return data;
        }

        /// <summary>
        /// The system information page in the layout the PC driver reports (little-endian).
        /// </summary>
        private byte[] SystemInformationPage()
        {
            byte[] page = new byte[PageSize2K];
            BitConverter.GetBytes(SerialNumber).CopyTo(page, 8);
            AssemblyDate.CopyTo(page, 16);
            BitConverter.GetBytes(PageSize).CopyTo(page, 32);
            BitConverter.GetBytes(PageGroupSize).CopyTo(page, 34);
            BitConverter.GetBytes(EraseBlockSize).CopyTo(page, 36);
            BitConverter.GetBytes(TotalCapacity).CopyTo(page, 40);
            Ascii(Vendor, 16).CopyTo(page, 48);
            Ascii(DeviceName, 16).CopyTo(page, 64);
            Ascii(SubDeviceName, 16).CopyTo(page, 80);
            page[112] = AlternativeRate;
            BitConverter.GetBytes(LifetimeStatus).CopyTo(page, 114);
            return page;
        }

        private byte[] VendorSpecPage()
        {
            byte[] page = new byte[PageSize2K];
            BitConverter.GetBytes(FirmwareVersion).CopyTo(page, 0);
            BitConverter.GetBytes(FlashMakerCode).CopyTo(page, 2);
            BitConverter.GetBytes(CellInfo).CopyTo(page, 4);
            page[6] = (byte)(MakerInfoSupport ? 1 : 0);
            BitConverter.GetBytes(ProcessInfo).CopyTo(page, 8);
            BitConverter.GetBytes(DeviceID).CopyTo(page, 12);
            BitConverter.GetBytes(SubsystemID).CopyTo(page, 16);
            BitConverter.GetBytes(LifetimeInformation).CopyTo(page, 20);
            return page;
        }

        private static uint Transfer(byte[] Store, long Start, int Length, byte[] Buffer, int Size, bool ToHost)
        {
            if (Start + Length > Store.Length || Length > Size) return SenseOutOfRange;
            if (ToHost) Array.Copy(Store, Start, Buffer, 0, Length);
            else Array.Copy(Buffer, 0, Store, Start, Length);
            return 0;
        }

        private static uint Fill(byte[] Buffer, int Size, byte[] Data)
        {
            Array.Copy(Data, Buffer, Math.Min(Size, Data.Length));
            return 0;
        }

        private static uint BigEndian(byte[] Cdb, int Start, int Count)
        {
            uint value = 0;
            for (int i = 0; i < Count; i++) value = (value << 8) | Cdb[Start + i];
            return value;
        }

        private static byte[] Ascii(string Text, int Size)
        {
            return Encoding.ASCII.GetBytes(Text.PadRight(Size).Substring(0, Size));
        }
    }
}
