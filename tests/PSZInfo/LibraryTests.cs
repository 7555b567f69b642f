/*
 * Registers media in the PSZ database and checks what the library grid rows show for them, then
 * checks the column visibility kept in the PSZ settings. Each test's constructor points the data
 * folder and settings at TempAppData's folder, clears the stored update flag and initialises
 * DataManagementLib; Dispose finalises it. Medium builds one registered medium, and Rows reads
 * every stored medium back and wraps each in a MediaDataRow.
 */
using System;
using System.Linq;
using Sony.MemoryCardManagementUtility.PSZ.DataManagement;
using Sony.MemoryCardManagementUtility.PSZ.Library;
using Sony.MemoryCardManagementUtility.PSZ.Main;
using Xunit;

namespace PSZTests
{
    /// <summary>
    /// 015's library grid: rows read from the PSZ database, removal by a row's serial, and the
    /// column visibility it keeps in the PSZ settings.
    /// </summary>
    public class LibraryTests : IDisposable
    {
        /// <summary>
        /// A and B differ only in their first part, so one two-disk medium can hold both.
        /// </summary>
        const string SerialA = "SIM00000000000000001" + "FW000100" + "SSD 512GB";
        const string SerialB = "SIM00000000000000002" + "FW000100" + "SSD 512GB";

        public LibraryTests()
        {
            TempAppData.Use();
            // SetUpdating comes after Use, because Use opens the settings file in the temporary
            // folder that the flag is written to; Initialise then starts with no update recorded.
            bool update = false;
            TempAppData.SetUpdating(false);
            Assert.True(DataManagementLib.Initialise(ref update, true));
        }

        public void Dispose()
        {
            // Finalise pairs with the constructor's Initialise. The folder is static for the run,
            // so anything stored stays for later tests.
            DataManagementLib.Finalise();
        }

        static DiskInformation Medium(string name, string serial1, string serial2)
        {
            var m = new DiskInformation();
            m.Data.Name = name;
            m.Data.Comment = "shelf 2";
            m.Data.Series = "PSZ-RA";
            m.Data.ModelName = "PSZ-RA4T";
            m.Data.LastUpdated = m.Data.RegisteredDate = "24/01/02 03:04";
            m.Data.LifetimeStatus = "Warning";
            m.Data.ApplicationDataRAID = "JBOD";
            m.Data.FreeColumn0 = "rack 1";
            // A one-disk medium gets an empty second serial, as the second Add below shows.
            m.Info.SerialNumberEx_1 = serial1;
            m.Info.SerialNumberEx_2 = serial2;
            m.Info.GsenseErrorRate_1 = m.Info.GsenseErrorRate_1_old = m.Info.GsenseErrorRate_2 = m.Info.GsenseErrorRate_2_old = 0;
            m.Info.UnsafeShutdownCount_1 = m.Info.UnsafeShutdownCount_1_old = m.Info.UnsafeShutdownCount_2 = m.Info.UnsafeShutdownCount_2_old = 0;
            return m;
        }

        static MediaDataRow[] Rows()
        {
            DiskInformation[] list = null;
            // Read fills list by reference; a false return fails here before list is used.
            Assert.True(DataManagementLib.Read(ref list));
            return list.Select(info => new MediaDataRow(info)).ToArray();
        }

        [Fact]
        public void RowsShowTheRegisteredMediaAndARowIsRemovedByItsSerial()
        {
            Assert.True(DataManagementLib.Add(Medium("Pair", SerialA, SerialB)));
            // Replacing "002" in SerialB gives a third serial, distinct from A and B, for a
            // one-disk medium.
            Assert.True(DataManagementLib.Add(Medium("Single", SerialB.Replace("002", "003"), string.Empty)));

            MediaDataRow pair = Rows().Single(r => r.MediaName == "Pair");
            Assert.Equal(new[] { "PSZ-RA4T", "PSZ-RA", "JBOD", "Warning", "shelf 2" }, new[] { pair.ModelName, pair.Series, pair.RaidMode, pair.DiskState, pair.Comment });
            // The first data column is the first free column of the grid.
            Assert.Equal("rack 1", pair.FreeColumn1);
            Assert.Equal(string.Empty, pair.FreeColumn2);
            // A row's serial is its first disk's serial, so deleting by it removes the whole
            // two-disk medium and leaves Single.
            Assert.Equal(SerialA, pair.SerialNumber);

            Assert.True(DataManagementLib.DeleteEx(pair.SerialNumber));
            Assert.Equal(new[] { "Single" }, Rows().Select(r => r.MediaName));
            // A second delete of the same serial finds no row and returns false.
            Assert.False(DataManagementLib.DeleteEx(pair.SerialNumber));
        }

        [Fact]
        public void ColumnVisibilityIsKeptPerHeaderText()
        {
            // States are plain strings keyed by the column's header text, and reading gives back
            // exactly what was saved.
            PSZSettingManager.SetColumnVisibleState("Media name", "Hidden");
            PSZSettingManager.SetColumnVisibleState("Free column 1", "Visible");

            Assert.Equal("Hidden", PSZSettingManager.GetColumnVisibleState("Media name"));
            Assert.Equal("Visible", PSZSettingManager.GetColumnVisibleState("Free column 1"));
            // Never saved: the grid shows the column.
            Assert.Null(PSZSettingManager.GetColumnVisibleState("Comment"));
        }
    }
}
