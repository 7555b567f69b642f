using PortableStorageFormatter.Common;
using PSFUtilLibrary;
using Sony.PSFUtilWrapper;
using Xunit;

namespace PSZTests
{
    /// <summary>
    /// 012's wrapper and 004's disk utilities over the stand-in drive (SimulatedDrive.Current).
    /// </summary>
    public class PSFUtilWrapperTests
    {
        public PSFUtilWrapperTests()
        {
            SimulatedDrive.Current = new SimulatedDrive();
        }

        [Fact]
        public void ReadsDriveInformationAndSmart()
        {
            var drive = SimulatedDrive.Current;
            drive.RaidMode = __RaidMode.RAID1;
            var second = new SimulatedDisk { SerialNo = "SIM00000000000000002" };
            second.Smarts[4] = SimulatedDisk.Attribute(0xE7, 40, 40, 40);
            drive.Disks.Add(second);

            using (var format = new PSFFormatWrapper())
            using (var info = format.getDiskInfo("PHYSICALDRIVE1"))
            {
                Assert.Equal("Sony", info.getVendorID());
                Assert.Equal("PSZ-S", info.getProductID());
                Assert.Equal("SSD 512GB", info.getModel());
                Assert.Equal("SIM00000000000000001", info.getSerialNo());
                Assert.Equal("1.00", info.getFWVer());
                Assert.Equal(512, info.getSectorSize());
                Assert.Equal(1000215216UL, info.getTotalSectors());
                Assert.Equal(__RaidMode.RAID1, (__RaidMode)info.GetRaidMode());
                Assert.Equal(2, info.getNumOfDisk());
                // The pair reports its weaker disk.
                Assert.Equal(40, info.getLifeRate());

                var smarts = info.getSmarts();
                Assert.Equal(new byte[] { 0x09, 0x0C, 0xBF, 0xC0, 0xE7 }, System.Array.ConvertAll(smarts, a => a.Id));
                Assert.Equal(new byte[] { 0xB0, 0x04, 0, 0, 0, 0 }, smarts[0].Raw);
                Assert.Equal(5, info.getThresholds()[4].Threshold);

                var disks = info.getDiskInfos();
                Assert.Equal("SIM00000000000000002", disks[1].serial);
                Assert.Equal(40, (int)disks[1].lifeRate);
                Assert.Equal(40, disks[1].smarts[4].Raw[0]);
                Assert.Null(disks[1].smarts[5]);
            }
        }

        [Fact]
        public void UnknownDriveGivesNoInformationAndAnError()
        {
            using (var format = new PSFFormatWrapper())
            {
                Assert.Null(format.getDiskInfo("PHYSICALDRIVE7"));
                using (var error = format.getLastError())
                {
                    Assert.Equal(10, error.getPSFErrorNo());
                    Assert.Equal("00000100", error.getPSFErrorCode());
                }
            }
        }

        [Fact]
        public void DiskInfoUtilReadsSizeAndPartitionSystem()
        {
            var util = new DiskInfoUtil("1");
            Assert.Equal(512110190592UL, util.GetDiskSize());
            Assert.Equal(PSFConst.PARTITION_MBR, util.GetPartitionMgr());
        }

        [Fact]
        public void CheckUtilRules()
        {
            Assert.True(CheckUtil.isSelectedDisk("2"));
            Assert.False(CheckUtil.isSelectedDisk("E"));
            Assert.True(CheckUtil.CheckContainsChar("MY CARD_1"));
            Assert.False(CheckUtil.CheckContainsChar("a*b"));
            Assert.True(CheckUtil.CheckLengthChar(FileSystemTypes.NTFS, new string('a', 32)));
            Assert.False(CheckUtil.CheckLengthChar(FileSystemTypes.exFAT, new string('a', 12)));
            Assert.True(CheckUtil.CheckDiskSize(2199023255552));
            Assert.False(CheckUtil.CheckDiskSize(2199023255553));
        }
    }
}
