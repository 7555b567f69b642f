using System.Reflection;
using PortableStorageFormatter.Common;
using PSFUtilLibrary;
using Sony.PSFUtilWrapper;
using Xunit;

namespace PSZFormatTests
{
    /// <summary>
    /// 013's formatter over the stand-in drive. Its control and progress window are WPF, so these
    /// make the wrapper and disk calls with the arguments the progress window builds, and read the
    /// result back as it does.
    /// </summary>
    public class PSZFormatTests
    {
        public PSZFormatTests()
        {
            SimulatedDrive.Current = new SimulatedDrive { VolumeLetter = "E:", FileSystem = "NTFS", Label = "OLD" };
        }

        private static string ConvertCode(string code)
        {
            // PSZFormatErrorCode is internal to PSFCommon.
            return (string)Assembly.Load("PSFCommon").GetType("PortableStorageFormatter.PSZFormatErrorCode")
                .GetMethod("ConvertCode").Invoke(null, new object[] { code });
        }

        /// <summary>
        /// The error number (FormatProgressWindow.FormatResult) and the shown code, as FormatFAT32
        /// reads them after a format.
        /// </summary>
        private static (int, string) Result(PSFFormatWrapper psf)
        {
            using (var error = psf.getLastError())
            {
                return (error.getPSFErrorNo(), ConvertCode(error.getPSFErrorCode()));
            }
        }

        [Fact]
        public void FormatsTheDiskAndTheVolumeAsTheFormatterAsks()
        {
            var drive = SimulatedDrive.Current;
            int progress = -1;
            using (var psf = new PSFFormatWrapper())
            {
                psf.setCallback(p => { progress = p; return true; });
                // A disk row's value is its index: the whole disk is formatted.
                Assert.True(CheckUtil.isSelectedDisk("1"));
                psf.doFormatDisk("PHYSICALDRIVE" + "1", true, "CARD_1", "exFAT");
                Assert.Equal((0, ""), Result(psf));
                Assert.Equal(("exFAT", "CARD_1", PartitionStyles.MBR, 100), (drive.FileSystem, drive.Label, drive.Style, progress));
                // DeviceReflesh then waits for the disk's first drive letter.
                Assert.Equal("E:", psf.findFirstDrive("PHYSICALDRIVE1"));

                // A volume row's value is its letter: the volume is formatted in place.
                Assert.False(CheckUtil.isSelectedDisk("E"));
                psf.doFormatVolume("E" + ":", false, "VOL");
                Assert.Equal((0, ""), Result(psf));
                Assert.Equal(("FAT32", "VOL"), (drive.FileSystem, drive.Label));
            }
        }

        [Fact]
        public void FailedOrCancelledFormatGivesItsResultAndShortCode()
        {
            var drive = SimulatedDrive.Current;
            using (var psf = new PSFFormatWrapper())
            {
                drive.Mounted = false;
                psf.doFormatVolume("E:", true, "");
                Assert.Equal((50, "6050"), Result(psf));        // ERR_FMT_OPEN_VOLUME_FAILED
                psf.doFormatDisk("PHYSICALDRIVE3", true, "", "FAT32");
                Assert.Equal((10, "6010"), Result(psf));        // ERR_FMT_OPEN_DISK_FAILED
                // The cancel button makes FormatCallBack return false.
                psf.setCallback(p => p < 50);
                psf.doFormatDisk("PHYSICALDRIVE1", true, "", "FAT32");
                Assert.Equal((9, "6009"), Result(psf));         // ERR_FMT_CANCELED
                Assert.Equal(("NTFS", "OLD"), (drive.FileSystem, drive.Label));
            }
            // Codes too short to shorten fall back to 6999; no code stays empty.
            Assert.Equal("6999", ConvertCode("12"));
            Assert.Equal("", ConvertCode(""));
        }

        [Fact]
        public void LargeDiskIsRefusedForFat32AndRepartitionedAsGptForTheDriveFormat()
        {
            var drive = SimulatedDrive.Current;
            drive.TotalSectors = 3000L * 1000 * 1000 * 1000 / 512;
            // The disk-info row the checks read: over 2 TB, so FAT32 and exFAT are refused.
            var info = new DiskInfoUtil("1");
            Assert.False(CheckUtil.CheckDiskSize(info.GetDiskSize()));
            Assert.Equal(PSFConst.PARTITION_MBR, info.GetPartitionMgr());

            // FormatType2 on a whole disk: dismount its volumes, write one GPT partition, unlock
            // the new volume when the window closes.
            Assert.True(DiskController.DismountVolume(new[] { "E:" }));
            Assert.False(drive.Mounted);
            Assert.True(DiskController.SetDriveLayoutExForGPT(@"\\.\PHYSICALDRIVE1") > 2199023255552UL);
            Assert.Equal(PSFConst.PARTITION_GPT, new DiskInfoUtil("1").GetPartitionMgr());
            Assert.True(DiskController.UnLockVolume("E:"));
            // No such disk: the sequence stops with "new partition not found".
            Assert.Equal(0UL, DiskController.SetDriveLayoutExForGPT(@"\\.\PHYSICALDRIVE3"));
        }
    }
}
