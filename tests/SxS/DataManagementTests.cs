/*
 * Exercises the static SxS DataManagementLib over a new temporary folder for each test: the
 * constructor roots ApplicationDataPath there, and Dispose finalises the library and deletes the
 * folder. The tests register, search, update, export and delete a medium and read it back after
 * reopening; check that bad serials, indexes and overlong rows are refused; open a version 4 media
 * file read-only and upgrade it; and notify an in-process data service over IPC. A recording grid
 * receives the library's callbacks. All tests share one collection, so xunit runs them one after
 * another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Text;
using Sony.MemoryCardManagementUtility.SxS.DataManagement;
using Xunit;

namespace Sony.MemoryCardManagementUtility.Tests
{
    /// <summary>
    /// DataManagementLib is static, so all its tests share this class and run one after another.
    /// </summary>
    [Collection("SxS database")]
    public class SxSDataManagementTests : IDisposable
    {
        /// <summary>
        /// The card's 64-bit SerialNumber in 16 hex digits followed by its AssemblyDate string;
        /// SearchEx, DeleteEx and read.Info.SerialNumberEx all use this joined form.
        /// </summary>
        private const string Serial = "0123456789ABCDEF20240102000000000000000C";
        private readonly string dir;

        /// <summary>
        /// xunit builds a new instance for each test, so every test starts in an empty folder of
        /// its own.
        /// </summary>
        public SxSDataManagementTests()
        {
            // The database lives under ApplicationDataPath; in debug mode that is this folder.
            dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            PSZTests.TempAppData.RootAt(dir);
        }

        public void Dispose()
        {
            // The library is finalised before its folder is removed recursively.
            DataManagementLib.Finalise(false);
            Directory.Delete(dir, true);
        }

        private static MediaInfo Card(string name)
        {
            var info = new MediaInfo();
            info.Data.Name = name;
            // A comment with quotes and a comma checks the CSV quoting: the export below writes it
            // as "said ""hi"", twice".
            info.Data.Comment = "said \"hi\", twice";
            info.Data.FreeColumn0 = "shelf 2";
            info.Data.FreeColumn1 = "";
            info.Data.FreeColumn2 = "";
            info.Data.Series = "S";
            info.Data.ModelName = "M32";
            info.Data.Capacity = "32GB";
            info.Data.LifetimeStatus = "Good";
            info.Data.LastUpdated = "24/01/02 10:00";
            info.Data.LastUpdatedDetail = new DateTime(2024, 1, 2, 10, 0, 0).ToBinary();
            info.Data.RegisteredDate = info.Data.LastUpdated;
            info.Data.RegisteredDateDetail = info.Data.LastUpdatedDetail;
            info.Info.SerialNumber = 0x0123456789ABCDEF;
            info.Info.AssemblyDate = "20240102000000000000000C";
            info.Info.ModelName = "M";
            info.Info.LifetimeStatus = 0x8028;
            info.Spec.LifetimeInformation = 0x12345;
            return info;
        }

        /// <summary>
        /// Records each callback as a string, so the test can check their order and arguments; for
        /// backup paths only the count is kept.
        /// </summary>
        private class Grid : IDataGridOperation
        {
            public List<string> Calls = new List<string>();
            public void Add(MediaInfo mediaInfo) { Calls.Add("Add " + mediaInfo.Data.Name); }
            public void Update(MediaInfo mediaInfo) { Calls.Add("Update " + mediaInfo.Data.Name); }
            public void UpdateBackUpLocation(string SerialNumber, List<string> PathList) { Calls.Add("Paths " + PathList.Count); }
            public void Delete(string SerialNumber) { Calls.Add("Delete " + SerialNumber); }
        }

        [Fact]
        public void RegistersSearchesReadsUpdatesExportsAndDeletesAMedium()
        {
            // Starting at -1, and index at 7 below, shows that Initialise and SearchEx really
            // wrote their results.
            int mode = -1;
            var grid = new Grid();
            Assert.True(DataManagementLib.Initialise(ref mode, false));
            Assert.Equal(DataManagementLib.DatabaseMode.Normal, (DataManagementLib.DatabaseMode)mode);
            DataManagementLib.SetDataGridOperation(grid);

            Assert.True(DataManagementLib.Add(Card("Card A")));
            ushort index = 7;
            Assert.True(DataManagementLib.SearchEx(Serial, ref index));
            Assert.Equal(0, index);
            Assert.True(DataManagementLib.Search("Card A", ref index));
            Assert.Equal(0, index);

            // Only the backup date and the model name are set; Name, Comment and Series still read
            // back unchanged after reopening, and the grid is told "Update Card A" although this
            // object has no name.
            var update = new MediaInfo();
            update.Data.LastBackupedDetail = new DateTime(2024, 3, 4).ToBinary();
            // Written as is and read back as a quoted field: a model name with a comma.
            update.Data.ModelName = "\"M, 32\"";
            Assert.True(DataManagementLib.Update(index, update));
            Assert.True(DataManagementLib.WriteArchivePath(index, new List<string> { @"D:\backup", "", "" }));
            var names = new CommonField { FreeColumnName0 = "Place" };
            Assert.True(DataManagementLib.WriteCommonField(names));
            Assert.True(DataManagementLib.WriteLifetime(index, 0x8029, 0x12346, 4, 0));

            // Everything is read back from the files.
            Assert.True(DataManagementLib.Finalise(false));
            // Reopening with the one-argument Initialise reads the rows back from the files
            // written before Finalise.
            Assert.True(DataManagementLib.Initialise(ref mode));
            MediaInfo read = null;
            Assert.True(DataManagementLib.Read(index, ref read));
            Assert.Equal("Card A", read.Data.Name);
            Assert.Equal("said \"hi\", twice", read.Data.Comment);
            Assert.Equal("S", read.Data.Series);
            Assert.Equal(new DateTime(2024, 3, 4).ToBinary(), read.Data.LastBackupedDetail);
            Assert.Equal(Serial, read.Info.SerialNumberEx);
            var paths = new List<string>();
            Assert.True(DataManagementLib.ReadArchivePath(index, ref paths));
            Assert.Equal(new[] { @"D:\backup", "", "" }, paths);

            var csv = new StringBuilder();
            // OnlyName with a null header takes its header from the common field name written
            // earlier, "Place", and its value from FreeColumn0. In the expected text, strings are
            // quoted with inner quotes doubled, the formatted date is unquoted, Path holds the
            // first of the three paths, and lines end in CRLF.
            var columns = new[]
            {
                new ExportDataColumn(ExportDataColumn.ColumnTypes.MediaName, "Name"),
                new ExportDataColumn(ExportDataColumn.ColumnTypes.ModelName, "Model"),
                new ExportDataColumn(ExportDataColumn.ColumnTypes.LastBackuped, "Backup"),
                new ExportDataColumn(ExportDataColumn.ColumnTypes.BackUpPath, "Path"),
                new ExportDataColumn(ExportDataColumn.ColumnTypes.OnlyName, null),
                new ExportDataColumn(ExportDataColumn.ColumnTypes.BoundToEND, "Comment"),
            };
            Assert.True(DataManagementLib.MakeExportFileData(ref csv, columns, d => DateTime.FromBinary(d).ToString("yyyy-MM-dd"), false));
            Assert.Equal("\"Name\",\"Model\",\"Backup\",\"Path\",\"Place\",\"Comment\"\r\n"
                + "\"Card A\",\"M, 32\",2024-03-04,\"D:\\backup\",\"shelf 2\",\"said \"\"hi\"\", twice\"\r\n", csv.ToString());

            Assert.True(DataManagementLib.DeleteEx(Serial));
            // SearchEx still returns true after the delete: the search works but reports
            // IndexNotFound.
            Assert.True(DataManagementLib.SearchEx(Serial, ref index));
            Assert.Equal(DataManagementLib.IndexNotFound, index);
            Assert.Equal(new[] { "Add Card A", "Update Card A", "Paths 3", "Delete " + Serial }, grid.Calls);
            // The library is static, so the grid is cleared to keep later tests from calling into
            // this one.
            DataManagementLib.SetDataGridOperation(null);
        }

        [Fact]
        public void RefusesUnknownSerialsBadIndexesAndOverlongValues()
        {
            int mode = -1;
            ushort index = 0;
            MediaInfo read = null;
            // With the library closed, SearchEx fails outright instead of reporting IndexNotFound.
            Assert.True(DataManagementLib.Finalise(false));
            Assert.False(DataManagementLib.SearchEx(Serial, ref index));

            Assert.True(DataManagementLib.Initialise(ref mode, true));
            // Card B takes slot 0, so index 1 does not exist and Update(1, ...) fails; four
            // archive paths are refused where the first test wrote three.
            Assert.True(DataManagementLib.Add(Card("Card B")));
            Assert.True(DataManagementLib.SearchEx("FFFF", ref index));
            Assert.Equal(DataManagementLib.IndexNotFound, index);
            Assert.False(DataManagementLib.DeleteEx("FFFF"));
            Assert.False(DataManagementLib.Read(DataManagementLib.IndexNotFound, ref read));
            Assert.False(DataManagementLib.Update(1, Card("Card C")));
            Assert.False(DataManagementLib.WriteArchivePath(0, new List<string> { "a", "b", "c", "d" }));

            // A row that would run into the next slot is refused.
            var update = new MediaInfo();
            // A model name of LineSize characters alone fills a whole row; the update is refused,
            // and slot 0 still reads its earlier comment, so nothing was partly written.
            update.Info.ModelName = new string('m', MediaInfo.LineSize);
            Assert.False(DataManagementLib.Update(0, update));
            Assert.True(DataManagementLib.Read(0, ref read));
            Assert.Equal("said \"hi\", twice", read.Data.Comment);
        }

        [Fact]
        public void UpdatesAnOlderDatabaseAfterTheBackupExport()
        {
            // A version 4 media file (rows in the 4.2 layout) beside current other files.
            int mode = -1;
            // Initialise creates current files in the folder first; the media file is then
            // replaced.
            Assert.True(DataManagementLib.Initialise(ref mode, true));
            var old = new MediaInfo_V_4_2();
            old.Data.Name = "Old"; old.Data.Comment = ""; old.Data.FreeColumn0 = ""; old.Data.FreeColumn1 = ""; old.Data.FreeColumn2 = "";
            old.Data.Series = "S"; old.Data.ModelName = "M"; old.Data.Capacity = "8GB"; old.Data.LifetimeStatus = "-";
            old.Data.LastUpdated = ""; old.Data.RegisteredDate = ""; old.Data.LastBackuped = "";
            old.Info.SerialNumber = 5; old.Info.AssemblyDate = "01"; old.Info.ModelName = "M";
            old.Register.ExpireBit = 0x80;
            // A header line with version 4 padded to 32 characters, a CommonField line padded to
            // its LineSize and one row in the 4.2 layout padded to that layout's LineSize, each
            // ending in CRLF, written as UTF-32 with its preamble.
            string text = "4".PadRight(32) + "\r\n" + new CommonField().GetData().PadRight(CommonField.LineSize) + "\r\n" + old.GetData().PadRight(MediaInfo_V_4_2.LineSize) + "\r\n";
            File.WriteAllBytes(Path.Combine(dir, "SxS_MediaInformation.csv"), Encoding.UTF32.GetPreamble().Concat(Encoding.UTF32.GetBytes(text)).ToArray());
            File.WriteAllText(Path.Combine(dir, "SxS_Position.csv"), "4\r\n0\r\n");

            // The older file opens in Read mode: Add is refused, and export works only when its
            // last argument is true.
            Assert.True(DataManagementLib.Initialise(ref mode));
            Assert.Equal(DataManagementLib.DatabaseMode.Read, (DataManagementLib.DatabaseMode)mode);
            Assert.False(DataManagementLib.Add(Card("New")));
            var csv = new StringBuilder();
            var columns = new[] { new ExportDataColumn(ExportDataColumn.ColumnTypes.MediaName, "Name") };
            Assert.False(DataManagementLib.MakeExportFileData(ref csv, columns, d => "", false));
            Assert.True(DataManagementLib.MakeExportFileData(ref csv, columns, d => "", true));
            Assert.Equal("\"Name\"\r\n\"Old\"\r\n", csv.ToString());

            int progress = 0;
            // IsCancel never cancels, and each ProgressUpdate call counts one step; the count must
            // end at DatabseUpdateTaskSize.
            var update = new DataManagementLib.DatabaseUpdateInformaion { IsCancel = () => false, ProgressUpdate = () => progress++ };
            Assert.True(DataManagementLib.DatabaseUpdate(update));
            Assert.Equal(DataManagementLib.DatabseUpdateTaskSize, progress);
            // After the update the database opens in Normal mode, the old row keeps its name and
            // ExpireBit, and Add works again.
            Assert.True(DataManagementLib.Initialise(ref mode));
            Assert.Equal(DataManagementLib.DatabaseMode.Normal, (DataManagementLib.DatabaseMode)mode);
            MediaInfo read = null;
            Assert.True(DataManagementLib.Read(0, ref read));
            Assert.Equal("Old", read.Data.Name);
            Assert.Equal(0x80, read.Register.ExpireBit);
            Assert.True(DataManagementLib.Add(Card("New")));
        }

        [Fact]
        public void NotifiesTheDataServiceOverIpc()
        {
            // The finally block stops the service even when an assertion fails, so no later test
            // finds it running.
            SxSDataService.Start();
            try
            {
                // IPCClientSetting sets up the proxy in service; one DataTrance call is seen as
                // exactly one transfer.
                Assert.True(DataManagementLib.IPCClientSetting());
                DataManagementLib.service.DataTrance();
                Assert.Equal(1, SxSDataService.Transfers);
            }
            finally
            {
                SxSDataService.Stop();
            }
            // Without the peer the proxy is still made, and a call throws (the callers catch any
            // exception: a remoting or a socket error, depending on when the channel closed).
            Assert.True(DataManagementLib.IPCClientSetting());
            Assert.ThrowsAny<Exception>(() => DataManagementLib.service.DataTrance());
            // Finalise(true) also drops the proxy, leaving service null.
            Assert.True(DataManagementLib.Finalise(true));
            Assert.Null(DataManagementLib.service);
        }
    }
}
