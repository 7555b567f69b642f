/*
 * Tests the SxS main module on simulated hardware. SxSDataManagement opens a card and matches it
 * against the shared static database. Also covered: DriveList lookups, tab and function entries
 * read from imported registry settings, the media status rules, and firmware updates of simulated
 * card readers. SxSDataManagementTests gives each test a temporary app-data folder and cleans up
 * in Dispose. FWUpdateTests removes its four readers in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Sony.MemoryCardManagementUtility.Common;
using Sony.MemoryCardManagementUtility.SxS.DataManagement;
using Sony.MemoryCardManagementUtility.SxS.Main;
using Sony.MemoryCardManagementUtility.SxS.Main.FWUpdate;
using Sony.MemoryCardManagementUtility.SxS.Main.Properties;
using Sony.MemoryCardManagementUtility.SxS.Shared;
using Sony.MemoryCardManagementUtility.SxS.SxSAccess;
using Sony.MemoryCardManagementUtility.SxS.SxSAccess.Internal;
using Sony.MemoryCardManagementUtility.Tests.Main;
using Xunit;

namespace Sony.MemoryCardManagementUtility.Tests.SxSMain
{
    /// <summary>
    /// Shares the static database with the other SxS database tests.
    /// </summary>
    [Collection("SxS database")]
    public class SxSDataManagementTests : IDisposable
    {
        /// <summary>
        /// The same device-path string is used to insert, open and remove the simulated card.
        /// </summary>
        private const string Drive = @"\\.\S:";
        private readonly string dir;

        public SxSDataManagementTests()
        {
            dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // App data is rooted in a per-test folder that Dispose deletes.
            PSZTests.TempAppData.RootAt(dir);
        }

        public void Dispose()
        {
            // Removes the card, finalises the database with false, then deletes the folder. This
            // runs even for tests that never called Initialise.
            SimulatedSxSCard.Remove(Drive);
            DataManagementLib.Finalise(false);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// The defaults give a driver version that needs no update and a lifetime status of 0. The
        /// device names and capacity feed the media type, capacity and model strings checked later.
        /// </summary>
        private static SimulatedSxSCard Insert(string version = "1.04.00.00000", ushort lifetime = 0)
        {
            var card = new SimulatedSxSCard
            {
                Version = version,
                SerialNumber = 0x0123456789ABCDEF,
                AssemblyDate = new byte[] { 0x20, 0x24, 0x01, 0x02, 0, 0, 0, 0, 0, 0, 0, 0x0C },
                TotalCapacity = 960000,
                EraseBlockSize = 64,
                DeviceName = "SxS",
                SubDeviceName = "A",
                LifetimeStatus = lifetime,
                FirmwareVersion = 0x0210,
            };
            SimulatedSxSCard.Insert(Drive, card);
            return card;
        }

        /// <summary>
        /// The constructor looks up a message on Main, whose WPF fields Mono cannot load; the
        /// fields it sets are set here instead.
        /// </summary>
        private static SxSDataManagement Open()
        {
            // GetUninitializedObject runs no constructor and no field initialisers, so every
            // member OpenSxSDrive relies on is set by hand below.
            var dm = (SxSDataManagement)FormatterServices.GetUninitializedObject(typeof(SxSDataManagement));
            // The private message field gets "-" through reflection, since the constructor that
            // would set it is skipped.
            typeof(SxSDataManagement).GetField("STR_NO_SUPPORT", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dm, "-");
            dm.AccessLibInstance = new SxSAccessLib();
            dm.SystemInformaion = new SxSSystemInformaion();
            dm.VenderSpec = new SxSVenderSpecInformation();
            dm.SxSRegister = new SxSRegisterInformation();
            // The later checks read SystemInformaion, VenderSpec and SxSRegister after this open.
            Assert.True(dm.OpenSxSDrive(Drive));
            return dm;
        }

        [Fact]
        public void OpensTheCardFindsItNewAndUpdatesItOnceRegistered()
        {
            int mode = -1;
            // The database is initialised before the card is opened. mode starts at -1 and is
            // passed by reference.
            Assert.True(DataManagementLib.Initialise(ref mode, true));
            Insert();
            var dm = Open();
            Assert.False(dm.NeedUpdate);
            Assert.True(dm.CanRegister);
            Assert.Equal(SxSAccessLib.DeviceType.Type0, dm.Type);

            ushort index = 0;
            // With an empty database SetFileIndex still succeeds, and IsNewRegist reports that the
            // index matches no record.
            Assert.True(dm.SetFileIndex(ref index));
            Assert.True(SxSDataManagement.IsNewRegist(index));
            // The record's names come from the card (building the whole record needs the status
            // texts on Main, which Mono cannot load).
            var identify = new MediaIdentify(dm.SystemInformaion, dm.VenderSpec);
            // The media type joins DeviceName and SubDeviceName with a space. The model adds the
            // capacity after one more space.
            Assert.Equal("SxS A", identify.GetMediaType());
            Assert.Equal("32GB", identify.GetMediaCapacity());
            Assert.Equal("SxS A 32GB", identify.GetMediaModel());

            // Once registered (as the registration dialog does) the card is found and updated.
            var info = new MediaInfo();
            info.Data.Name = "Card A";
            info.Data.Comment = info.Data.FreeColumn0 = info.Data.FreeColumn1 = info.Data.FreeColumn2 = "";
            info.Data.LastUpdated = info.Data.RegisteredDate = info.Info.ModelName = "";
            info.Data.Series = identify.GetMediaType();
            info.Data.ModelName = identify.GetMediaModel();
            info.Data.Capacity = identify.GetMediaCapacity();
            info.Data.LifetimeStatus = "-";
            info.Info.SerialNumber = dm.SystemInformaion.SerialNumber;
            // This is the same hex string that ends SerialNumberEx for this card's assembly bytes.
            info.Info.AssemblyDate = "20240102000000000000000C";
            Assert.True(DataManagementLib.Add(info));
            // After Add, the same card maps to an index that IsNewRegist no longer treats as new,
            // and Update accepts the record at that index.
            Assert.True(dm.SetFileIndex(ref index));
            Assert.False(SxSDataManagement.IsNewRegist(index));
            Assert.True(dm.Update(index, info));

            // With the card gone the drive does not open.
            SimulatedSxSCard.Remove(Drive);
            // A fresh uninitialised object with only the access library set shows that opening
            // fails once the card is removed.
            dm = (SxSDataManagement)FormatterServices.GetUninitializedObject(typeof(SxSDataManagement));
            dm.AccessLibInstance = new SxSAccessLib();
            Assert.False(dm.OpenSxSDrive(Drive));
        }

        /// <summary>
        /// 1.04 and 2.00 need no update. 1.02 asks for the update but still allows registration.
        /// 1.00.01 asks for it and blocks registration. Every row reports Type0, and CurrentVersion
        /// echoes the card's version string unchanged.
        /// </summary>
        [Theory]
        [InlineData("1.04.00.00000", false, true)]
        [InlineData("2.00.00.00000", false, true)]
        [InlineData("1.02.00.00000", true, true)]
        [InlineData("1.00.01.00000", true, false)]
        public void AnOldDriverAsksForTheUpdateAndMayBlockRegistration(string version, bool needUpdate, bool canRegister)
        {
            Insert(version);
            var dm = Open();
            Assert.Equal(needUpdate, dm.NeedUpdate);
            Assert.Equal(canRegister, dm.CanRegister);
            Assert.Equal(SxSAccessLib.DeviceType.Type0, dm.Type);
            Assert.Equal(version, dm.CurrentVersion);
        }

        /// <summary>
        /// 0x8064 passes the limit, 0x8050 passes only the warning, and 0x8028 passes neither.
        /// Lifetime counts as supported in all three rows, and no row sets both flags.
        /// </summary>
        [Theory]
        [InlineData(0x8064, true, false)]
        [InlineData(0x8050, false, true)]
        [InlineData(0x8028, false, false)]
        public void LifetimeAgainstTheCautionSettingGivesLimitOrWarning(int lifetime, bool limit, bool warning)
        {
            Insert(lifetime: (ushort)lifetime);
            var dm = Open();
            Assert.True(dm.IsSupportedLifeTime);
            Assert.Equal(limit, dm.IsOverLifeTimeLimit);
            Assert.Equal(warning, dm.IsOverLifeTimeWarning);
        }
    }

    /// <summary>
    /// xUnit runs tests in the "Registry" collection one after another, not in parallel with each
    /// other.
    /// </summary>
    [Collection("Registry")]
    public class SxSMainTests
    {
        [Fact]
        public void DriveListFindsDrivesByMediaAndSerial()
        {
            var list = new DriveList();
            list.Add(@"\\.\F:", new KeyValuePair<string, string>("B", "S2"));
            list.Add(@"\\.\E:", new KeyValuePair<string, string>("A", "S1"));
            list.Add(@"\\.\E:", new KeyValuePair<string, string>("C", "S3"));

            // Drive names come back sorted, even though F: was added first.
            Assert.Equal(new[] { @"\\.\E:", @"\\.\F:" }, list.GetDriveNameList());
            // The second Add for E: did not replace the first: its serial is still S1.
            Assert.Equal("S1", list.GetSerialNumber(@"\\.\E:"));
            Assert.Equal(@"\\.\F:", list.GetDriveName(new KeyValuePair<string, string>("B", "S2")));
            // Finding a drive by pair needs both the media and the serial to match.
            Assert.Null(list.GetDriveName(new KeyValuePair<string, string>("B", "S1")));
            list.Remove(@"\\.\E:");
            Assert.False(list.Contains(@"\\.\E:"));
            Assert.Null(list.GetSerialNumber(@"\\.\E:"));
            // A null drive name gives false, not an exception.
            Assert.False(list.Contains(null));
        }

        [Fact]
        public void SettingsGiveTheRegisteredTabsAndFunctions()
        {
            // Loads the installer's registry data so the settings reads below find tabs and
            // functions.
            InstallerSettingsTests.ImportRegFile();

            string[] tabs = SxSSettingManager.GetMediaTabList();
            // There is one header per tab.
            Assert.Equal(tabs.Length, SxSSettingManager.GetTabHeaderArray().Length);
            var classes = new List<string>();
            foreach (string tab in tabs)
            {
                foreach (string function in SxSSettingManager.GetFuctionTitleArray(tab))
                {
                    // Each function entry is one string split on the configured separator. The
                    // positions of its fields come from the Index settings.
                    string[] entry = SxSSettingManager.GetFunctionInformation(tab, function).Split(Settings.Default.SeperateChar);
                    Assert.True(int.Parse(entry[Settings.Default.IndexFunctionName]) > 10000);
                    Assert.EndsWith(".dll", entry[Settings.Default.IndexFunctionDLLName]);
                    classes.Add(entry[Settings.Default.IndexFunctionClass]);
                }
            }
            // Across all tabs, the class names with the shared namespace prefix cut off and then
            // sorted are exactly these four, so each one appears once.
            Assert.Equal(new[] { "BackUp.BackUp", "Format.Format", "Information.Information", "Library.Library" },
                classes.Select(c => c.Substring("Sony.MemoryCardManagementUtility.SxS.".Length)).OrderBy(c => c));
        }

        [Fact]
        public void StatusRulesGiveBadWarningGoodOrNotSupported()
        {
            // The first argument is the lifetime status. 0x8064 alone is Bad, and so is a low
            // status with a second value of 95 or a third value of 1.
            Assert.Equal(SxSMediaStatusLib.SxSMediaStatus.Bad, SxSMediaStatusLib.GetMediaStatusValue(0x8064, 0, 0));
            Assert.Equal(SxSMediaStatusLib.SxSMediaStatus.Bad, SxSMediaStatusLib.GetMediaStatusValue(0x8001, 95, 0));
            Assert.Equal(SxSMediaStatusLib.SxSMediaStatus.Bad, SxSMediaStatusLib.GetMediaStatusValue(0x8001, 0, 1));
            // The line between Warning and Good falls between 0x805F and 0x805E. So 0x8050, a
            // warning for SxSDataManagement above, counts as Good under these rules.
            Assert.Equal(SxSMediaStatusLib.SxSMediaStatus.Warning, SxSMediaStatusLib.GetMediaStatusValue(0x805F, 0, 0));
            Assert.Equal(SxSMediaStatusLib.SxSMediaStatus.Good, SxSMediaStatusLib.GetMediaStatusValue(0x805E, 0, 0));
            // 0x0064, which lacks the 0x8000 bit of 0x8064, is not supported. A third value of
            // 0xFF also gives NotSupport, even for a status that would otherwise be Bad.
            Assert.Equal(SxSMediaStatusLib.SxSMediaStatus.NotSupport, SxSMediaStatusLib.GetMediaStatusValue(0x0064, 0, 0));
            Assert.Equal(SxSMediaStatusLib.SxSMediaStatus.NotSupport, SxSMediaStatusLib.GetMediaStatusValue(0x8064, 0, 0xFF));
        }
    }

    public class FWUpdateTests : IDisposable
    {
        /// <summary>
        /// Dispose removes all four drives, including any a test did not use.
        /// </summary>
        private readonly string[] drives = { @"\\.\E:", @"\\.\F:", @"\\.\G:", @"\\.\H:" };

        public void Dispose()
        {
            foreach (string drive in drives) SimulatedSxSCard.Remove(drive);
        }

        private SimulatedSxSCard Reader(string drive, string product, string version, bool card = false)
        {
            // Product and Version decide which engine accepts the reader and whether it is
            // current. MediaPresent puts a card in the reader.
            var reader = new SimulatedSxSCard { Product = product, Version = version, MediaPresent = card };
            // Filling the SROM with 0xFF lets the asserts tell written bytes from untouched ones.
            for (int i = 0; i < reader.Srom.Length; i++) reader.Srom[i] = 0xFF;
            SimulatedSxSCard.Insert(drive, reader);
            return reader;
        }

        private static string Run(FWUpdaterEngine.UpdateDevice device, params char[] drives)
        {
            // An error result is the message, a space and the code, so "failed 4004" marks a
            // failure.
            var wrapper = new FWUpdaterWrapper(device) { FinishedMessage = "done", SomeErrorMessage = "failed", ErrorCodeFailed = "4004" };
            // Each drive letter becomes its own destination list.
            wrapper.Destinations.AddRange(drives.Select(d => new List<char> { d }));
            string result = null;
            int steps = 0;
            wrapper.OnProgress = m => steps++;
            wrapper.OnFinish = m => result = m;
            wrapper.OnError = (m, code) => result = m + " " + code;
            wrapper.Run();
            // Progress fires once per task counted by GetTotalTaskSize, on success and on failure
            // alike.
            Assert.Equal(wrapper.GetTotalTaskSize(), steps);
            return result;
        }

        [Fact]
        public void ReadersNeedingTheUpdateAreFoundAndWritten()
        {
            var outdated = Reader(drives[0], "SBAC-US20", "2.10");
            Reader(drives[1], "SBAC-US20", "2.12");
            Reader(drives[2], "SBAC-US30", "2.10");
            var withCard = Reader(drives[3], "SBAC-US20", "2.10", true);

            // As the dialog scans the drives.
            var found = new List<KeyValuePair<char, bool>>();
            // No reader sits on I. Each engine is set up for one drive and ended before the next
            // one.
            foreach (char drive in "EFGHI")
            {
                IFWUpdaterEngine engine = FWUpdaterEngine.GetFWUpdaterEngine(FWUpdaterEngine.UpdateDevice.SBAC_US20);
                FWUpdaterDriveStatus status = engine.Setup(drive.ToString());
                if (status.IsValidDrive) found.Add(new KeyValuePair<char, bool>(drive, status.IsUpToDate));
                engine.End();
            }
            // G holds a US30 reader, so it is not a valid drive for the US20 engine. H counts as
            // valid even though a card is in it.
            Assert.Equal(new[] { new KeyValuePair<char, bool>('E', false), new KeyValuePair<char, bool>('F', true), new KeyValuePair<char, bool>('H', false) }, found);

            Assert.Equal("done", Run(FWUpdaterEngine.UpdateDevice.SBAC_US20, 'E'));
            // The US20 update writes the main firmware signature at 0x7FFC and zeros at
            // 0x0004–0x000B and 0x00C0–0x77FF. The first four bytes and everything from 0x8000 on
            // stay 0xFF.
            Assert.Equal(CommonFWData.SignatureMainFW, outdated.Srom.Skip(0x7FFC).Take(4));
            Assert.All(outdated.Srom.Skip(0x0004).Take(8).Concat(outdated.Srom.Skip(0x00C0).Take(0x7740)), b => Assert.Equal(0, b));
            Assert.All(outdated.Srom.Take(4).Concat(outdated.Srom.Skip(0x8000)), b => Assert.Equal(0xFF, b));

            // A reader holding a card is not written.
            Assert.Equal("failed 4004", Run(FWUpdaterEngine.UpdateDevice.SBAC_US20, 'H'));
            Assert.Equal(0xFF, withCard.Srom[0x7FFC]);
        }

        [Fact]
        public void OlderReadersTakeTheWholeImage()
        {
            var us10 = Reader(drives[0], "SBAC-US10", "1.05");
            var us30 = Reader(drives[1], "SBAC-US30", "2.10");
            var ut100 = Reader(drives[2], "SBAC-UT100", "2.16");

            Assert.Equal("done", Run(FWUpdaterEngine.UpdateDevice.SBAC_US10, 'E'));
            // US10 writes zeros over the first 0x8000 bytes. US30 writes zeros over the first
            // 0xC000 and stops before byte 0xC000.
            Assert.All(us10.Srom.Take(0x8000), b => Assert.Equal(0, b));
            Assert.Equal("done", Run(FWUpdaterEngine.UpdateDevice.SBAC_US30, 'F'));
            Assert.All(us30.Srom.Take(0xC000), b => Assert.Equal(0, b));
            Assert.Equal(0xFF, us30.Srom[0xC000]);
            // Up to date already: nothing is written.
            Assert.Equal("failed 4004", Run(FWUpdaterEngine.UpdateDevice.SBAC_UT100, 'G'));
            Assert.Equal(0xFF, ut100.Srom[0]);
        }
    }
}
