/*
 * Builds SimulatedDrive.Current with given disks and SMART attributes, asks
 * PSFUtilWrapperTool.GetDiskInformation about one physical drive, and checks the identity and
 * health status it reports for each disk. SSD products are graded by attribute E7, and HDD
 * products by the thresholds in mmu_1.json, which the HDD test makes readable at the path the
 * program builds before it runs the checks. A second class imports the installer's registry
 * settings in debug mode and checks the media tabs and function entries PSZSettingManager reads
 * back from them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PSFUtilLibrary;
using Sony.MemoryCardManagementUtility.Common;
using Sony.MemoryCardManagementUtility.PSZ.Main;
using Sony.PSFUtilWrapper;
using Xunit;
using static Sony.MemoryCardManagementUtility.PSZ.Main.PSZMediaStatusLib;
using static Sony.MemoryCardManagementUtility.PSZ.Main.StorageIdentify;

namespace Sony.MemoryCardManagementUtility.Tests.PSZMain
{
    /// <summary>
    /// PSFUtilWrapperTool over the stand-in drive, each disk judged by DiskSmartUtility.
    /// </summary>
    public class DiskInformationTests
    {
        private const string Drive = @"\\.\PHYSICALDRIVE1";

        /// <summary>
        /// Replaces SimulatedDrive.Current with one drive holding a single disk of the given model
        /// and attributes, gives every attribute a threshold of 10, and asserts that exactly one
        /// entry comes back; the product id and the model decide which rules apply, as the tests
        /// below show.
        /// </summary>
        private static PSFUtilWrapperTool.DiskInformation Read(string productId, string model, params __SmartAttribute[] smarts)
        {
            var disk = new SimulatedDisk { Model = model, Smarts = new List<__SmartAttribute>(smarts), Thresholds = new List<__SmartThreshold>() };
            foreach (var smart in smarts)
            {
                // This fixed threshold of 10 is the one in the HDD margin figures below, which
                // divide by 100 - 10 = 90.
                disk.Thresholds.Add(SimulatedDisk.Threshold(smart.Id, 10));
            }
            SimulatedDrive.Current = new SimulatedDrive { ProductId = productId, Disks = new List<SimulatedDisk> { disk } };
            return Assert.Single(PSFUtilWrapperTool.GetDiskInformation(Drive));
        }

        /// <summary>
        /// The same worst value goes to both middle arguments of SimulatedDisk.Attribute, so each
        /// attribute is set by one number and its raw count.
        /// </summary>
        private static __SmartAttribute Attr(byte id, byte worst, ulong raw)
        {
            return SimulatedDisk.Attribute(id, worst, worst, raw);
        }

        /// <summary>Attributes 01, 04, 0C, C5, C7 that mmu_1.json grades, all healthy but the changes.</summary>
        private static __SmartAttribute[] Hdd(byte id = 0, byte worst = 100, ulong raw = 0)
        {
            var list = new List<__SmartAttribute>();
            // Every listed attribute is healthy by default: worst 100 and raw 0, except BF, whose
            // raw count is 7. Only the attribute equal to id gets the given worst and raw; the
            // default id 0 matches none, so Hdd() gives the all-healthy set.
            foreach (byte a in new byte[] { 0x01, 0x04, 0x0C, 0xBF, 0xC0, 0xC5, 0xC7 })
            {
                list.Add(a == id ? Attr(a, worst, raw) : Attr(a, 100, a == 0xBF ? 7UL : 0UL));
            }
            return list.ToArray();
        }

        [Fact]
        public void TBoxPairGivesOneEntryPerDiskWithDriveIdentity()
        {
            // The first disk keeps SimulatedDisk's defaults and the second changes only its
            // serial; the entries come back in the order of Disks, one per disk.
            SimulatedDrive.Current = new SimulatedDrive
            {
                ProductId = "PSZ-RA",
                RaidMode = __RaidMode.RAID0,
                Disks = new List<SimulatedDisk> { new SimulatedDisk(), new SimulatedDisk { SerialNo = "SIM00000000000000002" } },
            };

            var disks = PSFUtilWrapperTool.GetDiskInformation(Drive);

            Assert.Equal(2, disks.Count);
            Assert.Equal(new[] { "SIM00000000000000001", "SIM00000000000000002" }, disks.ConvertAll(d => d.SerialNo));
            var first = disks[0];
            Assert.Equal(("Sony", "PSZ-RA", StorageSeries.TBox, RAIDSetting.RAID0), (first.VendorID, first.ProductID, first.Series, first.Raid));
            Assert.Equal(("1.00", "SONY SSD 512GB", 1000215216UL, 512), (first.FWVersion, first.DiskModelName, first.TotalSector, first.SectorSize));
            // Not an SSD product: G-sense and unsafe-shutdown counts come from attributes BF and C0.
            Assert.Equal((2UL, 3UL), (first.BFRawValue, first.C0RawValue));
        }

        [Fact]
        public void UnknownDriveGivesNull()
        {
            // PHYSICALDRIVE9 is not a disk of SimulatedDrive.Current, so the result is null rather
            // than an empty list.
            SimulatedDrive.Current = new SimulatedDrive();
            Assert.Null(PSFUtilWrapperTool.GetDiskInformation(@"\\.\PHYSICALDRIVE9"));
        }

        [Fact]
        public void SsdIsJudgedByRemainingLifeInAttributeE7()
        {
            // With E7 raw 6 the SSD is good and with 5 it warns, so the warning line lies between
            // 5 and 6; raw 0 on a PSZ-SB product with a Phison model is bad.
            Assert.Equal(PSZMediaStatus.Good, Read("PSZ-S", "SONY SSD", Attr(0xE7, 100, 6)).DiskStatus);
            Assert.Equal(PSZMediaStatus.Warning, Read("PSZ-S", "SONY SSD", Attr(0xE7, 100, 5)).DiskStatus);
            Assert.Equal(PSZMediaStatus.Bad, Read("PSZ-SB", "Phison SSD", Attr(0xE7, 100, 0)).DiskStatus);
            // No E7, or a model without rules, is bad.
            Assert.Equal(PSZMediaStatus.Bad, Read("PSZ-S", "SONY SSD", Attr(0x09, 100, 6)).DiskStatus);
            Assert.Equal(PSZMediaStatus.Bad, Read("PSZ-S", "Other SSD", Attr(0xE7, 100, 90)).DiskStatus);
            // An SSD reports no G-sense count.
            Assert.Equal(0x0010000000000000UL, Read("PSZ-S", "SONY SSD", Attr(0xBF, 100, 7)).BFRawValue);
        }

        [Fact]
        public void HddIsJudgedByTheShippedThresholds()
        {
            // The program reads BaseDirectory + "mmu_1.json"; under xunit on Mono BaseDirectory has
            // no trailing separator, so the shipped file is put where that path points.
            string json = AppDomain.CurrentDomain.BaseDirectory + "mmu_1.json";
            // If BaseDirectory already ends in a separator, json and shipped are the same path and
            // nothing is copied. Otherwise the shipped file is copied to the sibling path that
            // json names, and the finally block deletes only a copy this test made, even when a
            // check fails.
            string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mmu_1.json");
            bool copy = !File.Exists(json);
            if (copy)
            {
                File.Copy(shipped, json);
            }
            try
            {
                HddChecks();
            }
            finally
            {
                if (copy)
                {
                    File.Delete(json);
                }
            }
        }

        private static void HddChecks()
        {
            // Hdd() with no changes: every graded attribute at worst 100 gives good, and an HDD
            // entry reports BF's raw count as it is, 7, unlike the SSD case above.
            var good = Read("PSZ-H", "ST2000LM003", Hdd());
            Assert.Equal(PSZMediaStatus.Good, good.DiskStatus);
            Assert.Equal(7UL, good.BFRawValue);
            // Margin (worst - threshold) / (100 - threshold): 40/90 = 44% is good, 30/90 = 33% warns, 15/90 bad.
            Assert.Equal(PSZMediaStatus.Good, Read("PSZ-H", "ST2000LM003", Hdd(0x04, 50)).DiskStatus);
            Assert.Equal(PSZMediaStatus.Warning, Read("PSZ-H", "ST2000LM003", Hdd(0x04, 40)).DiskStatus);
            Assert.Equal(PSZMediaStatus.Bad, Read("PSZ-H", "ST2000LM003", Hdd(0x01, 25)).DiskStatus);
            // Raw counts: reallocation events (C5) above 100 warn.
            Assert.Equal(PSZMediaStatus.Good, Read("PSZ-H", "ST2000LM003", Hdd(0xC5, 100, 100)).DiskStatus);
            Assert.Equal(PSZMediaStatus.Warning, Read("PSZ-H", "ST2000LM003", Hdd(0xC5, 100, 101)).DiskStatus);
            // A graded attribute missing is bad.
            Assert.Equal(PSZMediaStatus.Bad, Read("PSZ-H", "ST2000LM003", Attr(0x01, 100, 0)).DiskStatus);
        }
    }

    /// <summary>
    /// Debug mode is switched on before ImportRegFile runs, and the assertions read back what that
    /// import registered: one tab, Tab1, with three function groups.
    /// </summary>
    public class PSZSettingManagerTests
    {
        [Fact]
        public void ReadsTheRegisteredTabsAndFunctionEntries()
        {
            ApplicationDataPath.SetDebugMode(true);
            Tests.Main.InstallerSettingsTests.ImportRegFile();

            Assert.Equal(new[] { "Tab1" }, PSZSettingManager.GetMediaTabList());
            // One header per tab, so the header array must match the tab list in length.
            Assert.Equal(PSZSettingManager.GetMediaTabList().Length, PSZSettingManager.GetTabHeaderArray().Length);
            Assert.Equal(new[] { "FG01", "FG02", "FG03" }, PSZSettingManager.GetFuctionTitleArray("Tab1"));
            // Each function entry is one comma-separated string: a number, an assembly file name
            // and the type to load from that assembly.
            Assert.Equal("10001,PSZFormat.dll,Sony.MemoryCardManagementUtility.PSZ.Format.Format", PSZSettingManager.GetFunctionInformation("Tab1", "FG01"));
            Assert.Equal("10002,PSZInformation.dll,Sony.MemoryCardManagementUtility.PSZ.Information.Information", PSZSettingManager.GetFunctionInformation("Tab1", "FG02"));
            Assert.Equal("10003,PSZLibrary.dll,Sony.MemoryCardManagementUtility.PSZ.Library.Library", PSZSettingManager.GetFunctionInformation("Tab1", "FG03"));
        }
    }
}
