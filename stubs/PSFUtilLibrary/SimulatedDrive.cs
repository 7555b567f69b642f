// Stand-in for the physical drive behind the native core of 012: one simulated drive with its
// identity, SMART attributes and thresholds, partition layout and one volume. The stand-in core
// (PSFUtilLibraryInternal) reads and changes it; tests may replace Current. Its volume letter is
// the PSZ_DRIVE variable ("H:"); unset, the drive has no volume.
using System;
using System.Collections.Generic;
using Sony.PSFUtilWrapper;

namespace PSFUtilLibrary
{
    /// <summary>
    /// One member disk of the drive (two for a RAID pair).
    /// </summary>
    public class SimulatedDisk
    {
        public string Model = "SONY SSD 512GB";
        public string SerialNo = "SIM00000000000000001";
        public string FirmwareVersion = "1.00";
        public List<__SmartAttribute> Smarts = new List<__SmartAttribute>
        {
            Attribute(0x09, 100, 100, 1200),   // power-on hours
            Attribute(0x0C, 100, 100, 350),    // power cycles
            Attribute(0xBF, 100, 100, 2),      // G-sense error rate
            Attribute(0xC0, 100, 100, 3),      // unsafe shutdowns
            Attribute(0xE7, 97, 97, 97),       // percent lifetime remaining
        };
        public List<__SmartThreshold> Thresholds = new List<__SmartThreshold>
        {
            Threshold(0x09, 0), Threshold(0x0C, 0), Threshold(0xBF, 0), Threshold(0xC0, 0), Threshold(0xE7, 5),
        };

        /// <summary>
        /// Remaining life in percent: the first raw byte of attribute 0xE7, 0 without it.
        /// </summary>
        public int LifeRate
        {
            get
            {
                var life = Smarts.Find(a => a.Id == 0xE7);
                return life != null ? life.Raw[0] : 0;
            }
        }

        public static __SmartAttribute Attribute(byte id, byte current, byte worst, ulong raw)
        {
            var attribute = new __SmartAttribute { Id = id, Current = current, Worst = worst };
            for (int i = 0; i < attribute.Raw.Length; i++)
            {
                attribute.Raw[i] = (byte)(raw >> (8 * i));
            }
            return attribute;
        }

        public static __SmartThreshold Threshold(byte id, byte threshold)
        {
            return new __SmartThreshold { Id = id, Threshold = threshold };
        }
    }

    public class SimulatedDrive
    {
        public static SimulatedDrive Current = new SimulatedDrive();

        /// <summary>
        /// Physical drive number: the drive is "PHYSICALDRIVE{Index}".
        /// </summary>
        public int Index = 1;
        public string VendorId = "Sony";
        public string ProductId = "PSZ-S";
        public int SectorSize = 512;
        public long TotalSectors = 1000215216;
        public __RaidMode RaidMode = __RaidMode.RaidNotSupported;
        public List<SimulatedDisk> Disks = new List<SimulatedDisk> { new SimulatedDisk() };

        public PartitionStyles Style = PartitionStyles.MBR;
        /// <summary>
        /// GPT partition entries; empty unless Style is GPT.
        /// </summary>
        public List<PartitionInfoGpt> GptPartitions = new List<PartitionInfoGpt>();

        public string VolumeLetter = Environment.GetEnvironmentVariable("PSZ_DRIVE");
        public bool Mounted = true;
        public bool Locked = false;
        public string FileSystem = "exFAT";
        public string Label = "";

        public string Name
        {
            get { return "PHYSICALDRIVE" + Index; }
        }

        public ulong Capacity
        {
            get { return (ulong)SectorSize * (ulong)TotalSectors; }
        }

        /// <summary>
        /// True for "PHYSICALDRIVEn" and "\\.\PHYSICALDRIVEn" of this drive, and its volume letter (a PSZ-S is reached by its letter).
        /// </summary>
        public bool IsNamed(string disk)
        {
            return disk != null && (string.Equals(disk.Replace(@"\\.\", ""), Name, StringComparison.OrdinalIgnoreCase) || IsVolume(disk));
        }

        public bool IsVolume(string drive)
        {
            return drive != null && string.Equals(drive.Replace(@"\\.\", "").TrimEnd('\\'), VolumeLetter, StringComparison.OrdinalIgnoreCase);
        }
    }
}
