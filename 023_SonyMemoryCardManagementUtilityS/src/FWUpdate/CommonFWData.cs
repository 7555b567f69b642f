using System;

namespace Sony.MemoryCardManagementUtility.SxS.Shared
{
    /// <summary>
    /// A serial-ROM firmware image split into the regions the updater writes one by one, at the
    /// same addresses in the ROM as in the image: the bridge header (0004h-000Bh), the two body
    /// parts (0010h-009Fh, 00C0h-77FFh) and the start jump address (7FF8h-7FFBh). The 4 bytes at
    /// 7FFCh select the firmware the device boots: SignatureDefaultFW while the body is being
    /// written, SignatureMainFW once it has been written and checked.
    /// </summary>
    public class CommonFWData
    {
        /// <summary>
        /// Marker values chosen here (the real ones are device data); they only have to differ.
        /// </summary>
        public static readonly byte[] SignatureDefaultFW = { 0xFF, 0xFF, 0xFF, 0xFF };
        public static readonly byte[] SignatureMainFW = { 0x5A, 0xA5, 0x5A, 0xA5 };

        public byte[] USB3380Header { get; private set; }
        public byte[] UpdateFW1 { get; private set; }
        public byte[] UpdateFW2 { get; private set; }
        public byte[] StartJMPAdr { get; private set; }

        /// <summary>
        /// An image shorter than 8000h throws ArgumentException.
        /// </summary>
        public CommonFWData(byte[] data)
        {
            USB3380Header = Region(data, 0x0004, 0x000B);
            UpdateFW1 = Region(data, 0x0010, 0x009F);
            UpdateFW2 = Region(data, 0x00C0, 0x77FF);
            StartJMPAdr = Region(data, 0x7FF8, 0x7FFB);
        }

        private static byte[] Region(byte[] data, int first, int last)
        {
            byte[] region = new byte[last - first + 1];
            Array.Copy(data, first, region, 0, region.Length);
            return region;
        }
    }
}
