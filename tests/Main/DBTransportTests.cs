/*
 * Tests DBTransport's round trip of an application data folder through a zip. DBBackup writes the
 * zip, ZipCheck tests a zip and unpacks it to a temporary folder that it returns, and DBRestore
 * puts the database files back from that folder. Each test works in its own random temp folders.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace Sony.MemoryCardManagementUtility.Tests.Main
{
    public class DBTransportTests
    {
        private static string NewDir()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        [Fact]
        public void BackupThenRestoreBringsBackTheDatabaseFiles()
        {
            string appData = NewDir();
            string zip = Path.Combine(NewDir(), "MMUDB.zip");
            File.WriteAllText(Path.Combine(appData, "PSZ_Position.csv"), "position");
            File.WriteAllText(Path.Combine(appData, "PSZ_MediaInformation.csv.bk"), "media");
            File.WriteAllText(Path.Combine(appData, "SxSMmUtil.xml"), "<root/>");
            // The zip is made while the folder holds two database files, one of them a .bk copy,
            // plus the settings XML.
            Assert.True(DBTransport.DBBackup(zip, appData));

            // Every step after the backup is a change that the restore either undoes or leaves
            // alone.
            File.WriteAllText(Path.Combine(appData, "PSZ_Position.csv"), "changed");
            File.Delete(Path.Combine(appData, "PSZ_MediaInformation.csv.bk"));
            File.WriteAllText(Path.Combine(appData, "SxS_ArchiveInformation.csv"), "after backup");
            File.WriteAllText(Path.Combine(appData, "debug.log"), "log");
            File.WriteAllText(Path.Combine(appData, "SxSMmUtil.xml"), "<root>user</root>");

            string temp;
            Assert.True(DBTransport.ZipCheck(zip, out temp));
            // DBRestore reads from the temp folder that ZipCheck returned, so ZipCheck has to run
            // first.
            Assert.True(DBTransport.DBRestore(temp, appData));

            Assert.Equal("position", File.ReadAllText(Path.Combine(appData, "PSZ_Position.csv")));
            Assert.Equal("media", File.ReadAllText(Path.Combine(appData, "PSZ_MediaInformation.csv.bk")));
            // The database files are replaced as a set: one made after the backup is removed, and
            // the deleted .bk comes back.
            Assert.False(File.Exists(Path.Combine(appData, "SxS_ArchiveInformation.csv")));
            // Files that are not database files, here the log and the settings XML, keep their
            // current content.
            Assert.Equal("log", File.ReadAllText(Path.Combine(appData, "debug.log")));
            Assert.Equal("<root>user</root>", File.ReadAllText(Path.Combine(appData, "SxSMmUtil.xml")));
            // The restore removes the temporary folder it read from.
            Assert.False(Directory.Exists(temp));
        }

        [Fact]
        public void ZipCheckRefusesAZipWithoutDatabaseOrNoZipAtAll()
        {
            string dir = NewDir();
            string appData = NewDir();
            File.WriteAllText(Path.Combine(appData, "SxS_Position.csv"), "position");
            string strangers = Path.Combine(dir, "holiday.zip");
            using (ZipArchive zip = ZipFile.Open(strangers, ZipArchiveMode.Create))
            {
                zip.CreateEntry("holiday.jpg");
                zip.CreateEntry("notes.txt");
            }
            string settingsOnly = Path.Combine(dir, "settings.zip");
            using (ZipArchive zip = ZipFile.Open(settingsOnly, ZipArchiveMode.Create))
            {
                zip.CreateEntry("SxSMmUtil.xml");
                // The database file sits in a subfolder, so this zip has the settings file but no
                // database file at its root, and it is refused.
                zip.CreateEntry("folder/PSZ_Position.csv");
            }
            string notZip = Path.Combine(dir, "text.zip");
            File.WriteAllText(notZip, "not a zip");

            string temp;
            Assert.False(DBTransport.ZipCheck(settingsOnly, out temp));
            // A file that is not a zip at all gives false.
            Assert.False(DBTransport.ZipCheck(notZip, out temp));
            // As the restore menu does: only a zip that passes the check is restored.
            bool accepted = DBTransport.ZipCheck(strangers, out temp);
            if (accepted)
            {
                DBTransport.DBRestore(temp, appData);
            }
            Assert.False(accepted);
            Assert.Equal("position", File.ReadAllText(Path.Combine(appData, "SxS_Position.csv")));
            // The folder still holds only its one file with its old text, so nothing was restored
            // or added.
            Assert.Equal(new[] { "SxS_Position.csv" }, Directory.GetFiles(appData).Select(Path.GetFileName));
        }
    }
}
