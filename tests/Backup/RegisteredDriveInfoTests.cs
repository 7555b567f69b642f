/*
 * Checks that RegisteredDriveInfo finds a card's record through the name and serial held in a
 * DriveList. It reads the record's name and its three backup destinations, and a fresh instance
 * reads changed destinations back. The test points the app data at its own temporary folder,
 * starts the card database there and adds the card before looking it up. Dispose closes the
 * database and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sony.MemoryCardManagementUtility.SxS.BackUp;
using Sony.MemoryCardManagementUtility.SxS.DataManagement;
using Sony.MemoryCardManagementUtility.SxS.Main;
using Xunit;

namespace Sony.MemoryCardManagementUtility.Tests.Backup
{
    /// <summary>
    /// The backup screen finds the card's record through the drive list and keeps the backup
    /// destinations in it.
    /// </summary>
    [Collection("SxS database")]
    public class RegisteredDriveInfoTests : IDisposable
    {
        const string Drive = @"\\.\S:";
        /// <summary>
        /// The drive list's serial is the card's serial number as 16 upper-case hex digits followed
        /// by its assembly-date string, both as set on the record below.
        /// </summary>
        const string Serial = "0123456789ABCDEF20240102000000000000000C";
        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public RegisteredDriveInfoTests()
        {
            PSZTests.TempAppData.RootAt(dir);
        }

        public void Dispose()
        {
            // The database is closed before its folder is deleted, since it was started under that
            // folder.
            DataManagementLib.Finalise(false);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void KeepsTheBackupDestinationsOfTheRegisteredCard()
        {
            int mode = -1;
            Assert.True(DataManagementLib.Initialise(ref mode, false));
            var card = new MediaInfo();
            card.Data.Name = "Card A";
            card.Data.Comment = card.Data.FreeColumn0 = card.Data.FreeColumn1 = card.Data.FreeColumn2 = "";
            card.Data.Series = card.Data.ModelName = card.Data.Capacity = card.Data.LifetimeStatus = "";
            card.Data.LastUpdated = card.Data.RegisteredDate = card.Info.ModelName = "";
            card.Info.SerialNumber = 0x0123456789ABCDEF;
            card.Info.AssemblyDate = "20240102000000000000000C";
            Assert.True(DataManagementLib.Add(card));
            var drives = new DriveList();
            drives.Add(Drive, new KeyValuePair<string, string>("Card A", Serial));

            var info = new RegisteredDriveInfo(Drive, drives);
            Assert.True(info.IsAvailable);
            Assert.Equal("Card A", info.DeviceName);
            Assert.Equal(new[] { "", "", "" }, info.ArchivePath);
            // Only two paths are given: the third slot reads back as empty. The second instance
            // shows that the paths were stored, not just held in this object.
            info.ArchivePath = new List<string> { dir, "" };
            Assert.Equal(new[] { dir, "", "" }, new RegisteredDriveInfo(Drive, drives).ArchivePath);
            // A path of 256 characters is refused with an exception.
            Assert.ThrowsAny<Exception>(() => info.ArchivePath = new List<string> { new string('p', 256) });

            // A drive not in the list has no record: no name, three empty paths, writes ignored.
            var unknown = new RegisteredDriveInfo(@"\\.\T:", drives);
            Assert.False(unknown.IsAvailable);
            Assert.Equal("", unknown.DeviceName);
            unknown.ArchivePath = new List<string> { "x" };
            Assert.Equal(new[] { "", "", "" }, unknown.ArchivePath);
        }
    }
}
