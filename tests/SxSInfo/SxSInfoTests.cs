/*
 * Tests RemainTime's recording-time estimate for each mode, worked out from card geometry and free
 * space. Also tests SxSSettingManager's column visibility values, which are kept in the settings
 * XML file. The geometry tests are plain calculation. The settings test points SettingManager at a
 * temporary file and puts the shared static state back afterwards.
 */
using System;
using System.IO;
using System.Reflection;
using Sony.MemoryCardManagementUtility.Common;
using Sony.MemoryCardManagementUtility.SxS.Information;
using Sony.MemoryCardManagementUtility.SxS.Main;
using Xunit;

namespace Sony.MemoryCardManagementUtility.Tests.SxSInfo
{
    public class SxSInfoTests
    {
        public SxSInfoTests()
        {
            // Before SettingManager's type initializer runs: Mono lacks its folder ACL setup.
            ApplicationDataPath.SetDebugMode(true);
        }

        /// <summary>
        /// As ComboBoxRecTime.SetRecTimeParam: card geometry from its system information, free
        /// space counted in whole erase blocks.
        /// </summary>
        private static RemainTime.SxSMediaParameter Card(ushort pageBytes, ushort groupPages, uint blockPages, long freeBytes)
        {
            // EB_Bytes is read after the page counts are set. With 4096-byte pages and 64 pages
            // per block it is 262144.
            var param = new RemainTime.SxSMediaParameter { Page_Bytes = pageBytes, PG_PageNum = groupPages, EB_PageNum = blockPages };
            // Long division drops the partial block: 30000000000 / 262144 is about 114440.6, which
            // gives 114440.
            param.TotalCapacity = freeBytes / param.EB_Bytes;
            return param;
        }

        [Fact]
        public void RemainingRecordingTimeForEachModeFromTheFreeSpace()
        {
            var remain = new RemainTime();
            // 30 GB free in 256 KiB erase blocks: 114440 whole blocks.
            var card = Card(4096, 4, 64, 30000000000);
            Assert.Equal(114440, card.TotalCapacity);

            Assert.Equal(new[] { "50 Mbps", "35 Mbps", "25 Mbps", "18 Mbps" }, remain.GetFormatKeys("exFAT"));
            // Calc runs on each key in the order GetFormatKeys returns them, so the expected times
            // pair up by position with the mode list above. Lower rates give longer times.
            Assert.Equal(new[] { 79.0, 114, 159, 222 }, remain.GetFormatKeys("exFAT").ConvertAll(k => remain.Calc(k, card)));
        }

        [Fact]
        public void ModesFollowTheFileSystemAndPartPageGroupsAreNotCounted()
        {
            var remain = new RemainTime();
            // The mode list depends on the file system name. FAT32 drops 50 Mbps, UDF drops 18
            // Mbps, and NTFS gives the same four modes as null.
            Assert.DoesNotContain("50 Mbps", remain.GetFormatKeys("FAT32"));
            Assert.DoesNotContain("18 Mbps", remain.GetFormatKeys("UDF"));
            Assert.Equal(remain.GetFormatKeys(null), remain.GetFormatKeys("NTFS"));
            Assert.Equal(4, remain.GetFormatKeys(null).Count);

            // 66 pages a block in groups of 4 hold 64 usable pages.
            var odd = new RemainTime.SxSMediaParameter { Page_Bytes = 4096, PG_PageNum = 4, EB_PageNum = 66, TotalCapacity = 114440 };
            Assert.Equal(remain.Calc("35 Mbps", Card(4096, 4, 64, 30000000000)), remain.Calc("35 Mbps", odd));
            // 1000 bytes is less than one 262144-byte block, so TotalCapacity becomes 0 and the
            // estimate is 0.
            Assert.Equal(0, remain.Calc("35 Mbps", Card(4096, 4, 64, 1000)));
        }

        [Fact]
        public void ColumnVisibilityIsSavedAndReadBack()
        {
            // A fresh folder under the temp path keeps this settings file apart from other runs,
            // and lets the finally block delete it with everything in it.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "settings.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // XMLFileLocalMachineRootPath is static. Its value from before Initialize is kept here
            // and put back in finally.
            var before = SettingManager.XMLFileLocalMachineRootPath;
            // SxSSettingManager's private static _basePath is set to null after Initialize and
            // again in finally, so no value it held before or during this test carries over.
            var cached = typeof(SxSSettingManager).GetField("_basePath", BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                // The callback writes a bare root element to the settings file.
                Assert.True(SettingManager.Initialize(file, () => File.WriteAllText(file, "<root/>")));
                cached.SetValue(null, null);

                // As LibraryDataGrid.SaveColumnVisibleStatus: header text and Visibility name.
                SxSSettingManager.SetColumnVisibleState("Media name", "Hidden");
                SxSSettingManager.SetColumnVisibleState("Free column 1", "Visible");
                Assert.Equal("Hidden", SxSSettingManager.GetColumnVisibleState("Media name"));
                Assert.Equal("Visible", SxSSettingManager.GetColumnVisibleState("Free column 1"));
                // A header that was never saved reads back as null, not as a default state.
                Assert.Null(SxSSettingManager.GetColumnVisibleState("Comment"));
                // The saved state reached the XML file on disk, not only memory.
                Assert.Contains("Hidden", File.ReadAllText(file));
            }
            finally
            {
                SettingManager.XMLFileLocalMachineRootPath = before;
                cached.SetValue(null, null);
                Directory.Delete(Path.GetDirectoryName(file), true);
            }
        }
    }
}
