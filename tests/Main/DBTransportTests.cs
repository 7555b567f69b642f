using System.IO;
using System.IO.Compression;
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
            Assert.True(DBTransport.DBBackup(zip, appData));

            File.WriteAllText(Path.Combine(appData, "PSZ_Position.csv"), "changed");
            File.Delete(Path.Combine(appData, "PSZ_MediaInformation.csv.bk"));
            File.WriteAllText(Path.Combine(appData, "New.csv"), "after backup");
            File.WriteAllText(Path.Combine(appData, "SxSMmUtil.xml"), "<root>user</root>");

            string temp;
            Assert.True(DBTransport.ZipCheck(zip, out temp));
            Assert.True(DBTransport.DBRestore(temp, appData));

            Assert.Equal("position", File.ReadAllText(Path.Combine(appData, "PSZ_Position.csv")));
            Assert.Equal("media", File.ReadAllText(Path.Combine(appData, "PSZ_MediaInformation.csv.bk")));
            Assert.False(File.Exists(Path.Combine(appData, "New.csv")));
            Assert.Equal("<root>user</root>", File.ReadAllText(Path.Combine(appData, "SxSMmUtil.xml")));
            Assert.False(Directory.Exists(temp));
        }

        [Fact]
        public void ZipCheckRefusesAZipWithoutDatabaseOrNoZipAtAll()
        {
            string dir = NewDir();
            string settingsOnly = Path.Combine(dir, "settings.zip");
            using (ZipArchive zip = ZipFile.Open(settingsOnly, ZipArchiveMode.Create))
            {
                zip.CreateEntry("SxSMmUtil.xml");
                zip.CreateEntry("folder/PSZ_Position.csv");
            }
            string notZip = Path.Combine(dir, "text.zip");
            File.WriteAllText(notZip, "not a zip");

            string temp;
            Assert.False(DBTransport.ZipCheck(settingsOnly, out temp));
            Assert.False(DBTransport.ZipCheck(notZip, out temp));
        }
    }
}
