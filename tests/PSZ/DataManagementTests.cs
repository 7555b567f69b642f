/*
 * Runs the PSZ database through the static DataManagementLib: add, search, read, update, delete,
 * export to CSV, and conversion of older version files. Before each test the constructor sets up
 * TempAppData, clears the updating flag and opens the files with Initialise, and Dispose closes
 * them with Finalise. Several tests close and reopen the database to show that the data lives in
 * the files. Medium builds a complete record, and Find looks a record up by serial. The conversion
 * tests age the files with MakeOldVersion, then check DatabaseUpdate's backups and the updating
 * flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Sony.MemoryCardManagementUtility.PSZ.DataManagement;
using Sony.MemoryCardManagementUtility.PSZ.SatelliteResource;
using Xunit;

namespace PSZTests
{
    /// <summary>
    /// The PSZ database (DataManagementLib) in a temporary folder. Its state is static, so these
    /// tests share one class and run one after another.
    /// </summary>
    public class DataManagementTests : IDisposable
    {
        // Serials are SerialNo(20) + firmware(8) + model, as the media main builds them.
        const string SerialA = "SIM00000000000000001" + "FW000100" + "SSD 512GB";
        /// <summary>
        /// Differs from SerialA only in the serial number part, so the firmware and model parts
        /// match.
        /// </summary>
        const string SerialB = "SIM00000000000000002" + "FW000100" + "SSD 512GB";

        static string DbFile(string name) { return Path.Combine(TempAppData.Dir, name); }
        /// <summary>
        /// These two files are the ones MakeOldVersion edits and the update tests check for .bk
        /// copies.
        /// </summary>
        static readonly string Position = DbFile("PSZ_Position.csv");
        static readonly string MediaInfo = DbFile("PSZ_MediaInformation.csv");

        public DataManagementTests()
        {
            TempAppData.Use();
            bool update = false;
            TempAppData.SetUpdating(false);
            // The update flag comes back by ref; the conversion tests show that it is set when the
            // files need converting.
            Assert.True(DataManagementLib.Initialise(ref update, true));
        }

        public void Dispose()
        {
            // Runs after every test, including those that already closed the database themselves.
            DataManagementLib.Finalise();
        }

        /// <summary>
        /// Fills every field that a record is written with; the _old counters equal the current
        /// ones, and the second disk's readings are 0.
        /// </summary>
        static DiskInformation Medium(string name, string serial)
        {
            var m = new DiskInformation();
            m.Data.Name = name;
            m.Data.Comment = string.Empty;
            m.Data.Series = "old";
            m.Data.ModelName = "51";
            m.Data.LastUpdated = m.Data.RegisteredDate = "24/01/02 03:04";
            m.Data.LastUpdatedDetail = m.Data.RegisteredDateDetail = 0x1234;
            m.Data.LifetimeStatus = "Good";
            m.Data.ApplicationDataRAID = "-";
            m.Info.SerialNumberEx_1 = serial;
            m.Info.SerialNumberEx_2 = string.Empty;
            m.Info.vid_1 = "Sony";
            m.Info.pid_1 = "PSZ-S";
            m.Info.totalsector_1 = 1000215216;
            m.Info.sectorsize_1 = 512;
            m.Info.GsenseErrorRate_1 = m.Info.GsenseErrorRate_1_old = 2;
            m.Info.UnsafeShutdownCount_1 = m.Info.UnsafeShutdownCount_1_old = 3;
            m.Info.GsenseErrorRate_2 = m.Info.GsenseErrorRate_2_old = 0;
            m.Info.UnsafeShutdownCount_2 = m.Info.UnsafeShutdownCount_2_old = 0;
            return m;
        }

        static ushort Find(string serial, bool ignoreFirmware = false)
        {
            ushort index = 0;
            // A blank second serial goes with the given one. SearchEx succeeds even when nothing
            // matches, so the assert only guards against a failed search.
            Assert.True(DataManagementLib.SearchEx(new DataManagementLib.SerialNumberStructEx(serial, string.Empty), ref index, ignoreFirmware));
            return index;
        }

        /// <summary>
        /// Rewrites both files' version to 2 (the V4.0.0 layout), as an older release left them.
        /// </summary>
        static void MakeOldVersion()
        {
            // Position is text with the version on its first line. MediaInformation is UTF-32, and
            // the four bytes at offset 4 hold its version digit as one character.
            var lines = File.ReadAllLines(Position);
            lines[0] = "2";
            File.WriteAllLines(Position, lines);
            using (var fs = new FileStream(MediaInfo, FileMode.Open))
            {
                fs.Seek(4, SeekOrigin.Begin);
                fs.Write(Encoding.UTF32.GetBytes("2"), 0, 4);
            }
        }

        [Fact]
        public void RegisterSearchReadUpdateDelete()
        {
            Assert.True(DataManagementLib.Add(Medium("Card A", SerialA)));
            // A reading the disk did not give is stored empty and read back as null.
            var cardB = Medium("Card B", SerialB);
            cardB.Info.GsenseErrorRate_2 = cardB.Info.UnsafeShutdownCount_2 = null;
            Assert.True(DataManagementLib.Add(cardB));

            ushort index = 0;
            Assert.True(DataManagementLib.Search("Card B", ref index));
            // Card B was added second, so it is at index 1.
            Assert.Equal(1, index);
            Assert.Equal(1, Find(SerialB));
            // Another firmware matches only when the firmware part is ignored; no match is 0xFFFF.
            string otherFirmware = SerialB.Replace("FW000100", "FW000200");
            Assert.Equal(0xFFFF, Find(otherFirmware));
            Assert.Equal(1, Find(otherFirmware, true));

            var change = new DiskInformation();
            change.Data.Name = "Renamed";
            change.Data.Comment = "on shelf 2";
            // Only Name and Comment are set on change; the read-back below shows that the serial
            // and counters keep their stored values.
            Assert.True(DataManagementLib.Update(1, change));

            // The change is in the files: a new session reads it back.
            DataManagementLib.Finalise();
            bool update = false;
            Assert.True(DataManagementLib.Initialise(ref update));
            Assert.True(DataManagementLib.Search("Renamed", ref index));
            var read = new DiskInformation();
            Assert.True(DataManagementLib.Read(index, ref read));
            Assert.Equal("on shelf 2", read.Data.Comment);
            Assert.Equal(SerialB, read.Info.SerialNumberEx_1);
            Assert.Equal(3UL, read.Info.UnsafeShutdownCount_1);
            // The stored 3 comes back unchanged, and the null reading comes back null, not 0.
            Assert.Null(read.Info.GsenseErrorRate_2);

            Assert.True(DataManagementLib.DeleteEx(SerialA));
            // A second delete of the same serial finds nothing and returns false.
            Assert.False(DataManagementLib.DeleteEx(SerialA));
            Assert.Equal(1U, DataManagementLib.NumberOfMedia);
            // A missing name is found at 0xFFFF.
            Assert.True(DataManagementLib.Search("Card A", ref index));
            Assert.Equal(0xFFFF, index);
            // Deleting Card A moved Card B from index 1 to 0.
            Assert.Equal(0, Find(SerialB));
            Assert.True(DataManagementLib.Delete(0));
            Assert.Equal(0U, DataManagementLib.NumberOfMedia);
        }

        [Fact]
        public void ExportListsMediaWithNamedFreeColumns()
        {
            // The name holds quotes and the comment a CR LF, to show the CSV quoting and
            // line-break handling.
            var m = Medium("Card \"A\"", SerialA);
            m.Data.FreeColumn0 = "rack 1";
            m.Data.FreeColumn1 = "unnamed";
            m.Data.Comment = "line1\r\nline2";
            Assert.True(DataManagementLib.Add(m));
            // Only the first free column gets a name.
            Assert.True(DataManagementLib.WriteCommonField(new CommonField { FreeColumnName0 = "Shelf" }));

            var columns = new[]
            {
                new ExportDataColumn(ExportDataColumn.ColumnTypes.MediaName, "Name"),
                new ExportDataColumn(ExportDataColumn.ColumnTypes.Series, "Series"),
                new ExportDataColumn(ExportDataColumn.ColumnTypes.LastUpdate, "Updated"),
                new ExportDataColumn(ExportDataColumn.ColumnTypes.FreeColumns, null),
                new ExportDataColumn(ExportDataColumn.ColumnTypes.Empty, null),
                new ExportDataColumn(ExportDataColumn.ColumnTypes.Comment, "Comment"),
            };
            var csv = new StringBuilder();
            Assert.True(DataManagementLib.MakeExportFileData(ref csv, columns, d => "t" + d.ToString("x")));

            // Headers are quoted. FreeColumns expands to the one named column, Shelf, so unnamed
            // FreeColumn1 is left out, and Empty gives an empty cell. Name, free column and
            // comment are quoted, with inner quotes doubled and CR LF turned into LF, while Series
            // stays bare. LastUpdate goes through the formatter, so 0x1234 gives t1234.
            Assert.Equal("\"Name\",\"Series\",\"Updated\",\"Shelf\",,\"Comment\"\r\n"
                + "\"Card \"\"A\"\"\",old,t1234,\"rack 1\",,\"line1\nline2\"\r\n", csv.ToString());
        }

        [Fact]
        public void UpdateConvertsOldFilesThroughABackup()
        {
            Assert.True(DataManagementLib.Add(Medium("Card A", SerialA)));
            Assert.True(DataManagementLib.WriteCommonField(new CommonField { FreeColumnName0 = "Shelf" }));
            DataManagementLib.Finalise();
            MakeOldVersion();

            bool update = false;
            Assert.True(DataManagementLib.Initialise(ref update));
            // The version 2 files make Initialise report that an update is needed.
            Assert.True(update);

            var backupSeen = new List<bool>();
            // Each ProgressUpdate call records whether both .bk files exist at that moment.
            Assert.True(DataManagementLib.DatabaseUpdate(new DataManagementLib.DatabaseUpdateInformaionPSZ
            {
                IsCancel = () => false,
                ProgressUpdate = () => backupSeen.Add(File.Exists(MediaInfo + ".bk") && File.Exists(Position + ".bk")),
            }));

            // Progress is reported exactly DatabseUpdateTaskSize times, and the backups exist at
            // some of those steps; afterwards they are removed and the version line reads 3.
            Assert.Equal(DataManagementLib.DatabseUpdateTaskSize, backupSeen.Count);
            Assert.Contains(true, backupSeen);
            Assert.False(File.Exists(MediaInfo + ".bk"));
            Assert.Equal("3", File.ReadLines(Position).First());
            // The updating flag is cleared once the update succeeds.
            Assert.False(TempAppData.Updating());
            var read = new DiskInformation();
            Assert.True(DataManagementLib.Read(Find(SerialA), ref read));
            Assert.Equal("Card A", read.Data.Name);
            // A PSZ medium gets the series name from the message resource.
            Assert.Equal(PSZSatelliteResource.ResourceManager.GetString("NormalMsg_01_0000_0053"), read.Data.Series);
            var common = new CommonField();
            Assert.True(DataManagementLib.ReadCommonField(ref common));
            // The free column name survives the conversion.
            Assert.Equal("Shelf", common.FreeColumnName0);
        }

        [Fact]
        public void InterruptedUpdateStartsAgainFromTheBackup()
        {
            Assert.True(DataManagementLib.Add(Medium("Card A", SerialA)));
            DataManagementLib.Finalise();
            MakeOldVersion();
            // The old-version bytes are kept so they can be put back as the .bk files.
            byte[] oldPosition = File.ReadAllBytes(Position), oldMediaInfo = File.ReadAllBytes(MediaInfo);
            // The last update stopped after its backup, with the files already emptied.
            bool update = false;
            Assert.True(DataManagementLib.Initialise(ref update, true));
            DataManagementLib.Finalise();
            File.WriteAllBytes(Position + ".bk", oldPosition);
            File.WriteAllBytes(MediaInfo + ".bk", oldMediaInfo);
            // Both .bk files and the updating flag are now set, which is the state the next
            // Initialise and update start from.
            TempAppData.SetUpdating(true);

            Assert.True(DataManagementLib.Initialise(ref update));
            Assert.True(update);
            // No callbacks are set here; nothing is cancelled or counted.
            Assert.True(DataManagementLib.DatabaseUpdate(new DataManagementLib.DatabaseUpdateInformaionPSZ()));

            // The one record from the backup is back at index 0, and the backup is consumed.
            Assert.Equal(1U, DataManagementLib.NumberOfMedia);
            Assert.Equal(0, Find(SerialA));
            Assert.False(File.Exists(Position + ".bk"));
            Assert.False(TempAppData.Updating());
        }

        [Fact]
        public void RefusesWorkWhenClosedOrGivenNoMedium()
        {
            // 0xFFFF is the no-match index, so an update at it fails, as does an update with a
            // null medium.
            Assert.False(DataManagementLib.Update(0xFFFF, Medium("Card A", SerialA)));
            Assert.False(DataManagementLib.Update(0, null));
            DataManagementLib.Finalise();
            ushort index = 0;
            // After Finalise each operation returns false.
            Assert.False(DataManagementLib.Add(Medium("Card A", SerialA)));
            Assert.False(DataManagementLib.Search("Card A", ref index));
            var csv = new StringBuilder();
            Assert.False(DataManagementLib.MakeExportFileData(ref csv, new ExportDataColumn[0], d => ""));
        }
    }
}
