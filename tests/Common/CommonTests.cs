/*
 * Checks three common helpers: the XML setting store that SettingManager opens on a file, the size
 * text that ByteConverter builds, and the text that ToReleaseString gives for exceptions. Each
 * setting test first switches ApplicationDataPath to debug mode and uses its own temp file, so no
 * test reads another's settings.
 */
using System;
using System.IO;
using Sony.MemoryCardManagementUtility;
using Sony.MemoryCardManagementUtility.Common;
using Xunit;

namespace Sony.MemoryCardManagementUtility.Tests
{
    public class SettingManagerTests
    {
        [Fact]
        public void InitializeCreatesTheFileAndStoresTypedValues()
        {
            ApplicationDataPath.SetDebugMode(true);
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "settings.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));

            // The folder is new and empty, so the file only exists if Initialize calls the
            // callback, which writes a bare root element.
            Assert.True(SettingManager.Initialize(file, () => File.WriteAllText(file, "<root/>")));
            var root = SettingManager.XMLFileLocalMachineRootPath;
            var text = root.SubKey<string>("Test", "Name");
            var number = root.SubKey<int>("Test", "Count");
            var flag = root.SubKey<bool>("Test", "Flag");

            // An unset key reads as null even for an int key, while GetValueDefault returns the
            // given fallback, 7 here.
            Assert.Null(SettingManager.GetValue(number));
            Assert.Equal(7, SettingManager.GetValueDefault(number, 7));
            SettingManager.SetValue(text, "card");
            SettingManager.SetValue(number, 3);
            SettingManager.SetValue(flag, true);
            Assert.Equal("card", SettingManager.GetValue(text));
            Assert.Equal(3, SettingManager.GetValue(number));
            Assert.True(SettingManager.GetValue(flag));
            // The stored text shows up in the file right after SetValue, with no separate save
            // call.
            Assert.Contains("card", File.ReadAllText(file));
        }

        [Fact]
        public void InitializeRefusesAnotherFileVersion()
        {
            ApplicationDataPath.SetDebugMode(true);
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            // A file whose version entry holds 1 is refused: Initialize returns false instead of
            // opening it.
            File.WriteAllText(file, "<root><entry name=\"@FileVersion\">1</entry></root>");
            Assert.False(SettingManager.Initialize(file));
        }
    }

    public class ByteConverterTests
    {
        [Fact]
        public void FormatsTruncatedUnits()
        {
            // 1.5 GiB is 1610612736 bytes, and the extra 100 bytes still print as 1.5GB.
            Assert.Equal("1.5GB", ByteConverter.ToGB(1610612736L + 100));
            Assert.Equal("500.0B", ByteConverter.ToUnitString(500));
            // 2047 bytes is 1.999 KB, which prints as 1.9KB, not 2.0KB, so the value is cut to one
            // decimal, not rounded.
            Assert.Equal("1.9KB", ByteConverter.ToUnitString(2047));
            Assert.Equal("2.0TB", ByteConverter.ToTB(2L << 40));
            // With 20.0 as the second argument, 10 MiB comes back as 10240.0 in KB, not as 10.0 in
            // MB.
            var scaled = ByteConverter.ToXB(10L << 20, 20.0);
            Assert.Equal("KB", scaled.Unit);
            Assert.Equal(10240.0, scaled.Number);
        }
    }

    public class ReleaseStringTests
    {
        [Fact]
        public void NamesTypesOnlyAndNestsProjectExceptions()
        {
            var inner = new MCMngUtilException("secret", new IOException("hidden"));
            var outer = new MCMngUtilException("secret", inner);
            // Messages are dropped and only type names remain, each inner exception's name in
            // brackets after its outer one's, as deep as the chain goes.
            Assert.Equal("MCMngUtilException [MCMngUtilException [IOException]]", outer.ToReleaseString());

            // The MSZAccess namespace has its own MCMngUtilException, and it prints in the same
            // form.
            var msz = new MSZ.MSZAccess.MCMngUtilException("x", new MSZ.MSZAccess.PasswordUnmatchException());
            Assert.Equal("MCMngUtilException [PasswordUnmatchException]", msz.ToReleaseString());
        }
    }
}
