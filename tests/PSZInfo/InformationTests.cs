using System;
using System.IO;
using System.Text.RegularExpressions;
using Sony.MemoryCardManagementUtility.PSZ.Information;
using Xunit;

namespace PSZTests
{
    /// <summary>
    /// 014's free space of the drive that holds the temporary folder, as the information tab
    /// shows it. (DriveFormatType builds its list from PSZ Main's messages, whose class needs WPF.)
    /// </summary>
    public class InformationTests
    {
        static readonly DriveInfo Drive = new DriveInfo(Path.GetPathRoot(Path.GetTempPath()));

        [Fact]
        public void FreeSpaceIsShownInGigabytesBelowOneTerabyte()
        {
            string text = DriveFreeSpace.GetString(Drive);

            Match m = Regex.Match(text, @"^([\d.,]+) ?(GB|TB)$");
            Assert.True(m.Success, text);
            long free = Drive.TotalFreeSpace;
            bool tera = free > 1099511627775L;
            Assert.Equal(tera ? "TB" : "GB", m.Groups[2].Value);
            double shown = double.Parse(m.Groups[1].Value);
            Assert.InRange(free / Math.Pow(1024, tera ? 4 : 3) - shown, -0.1, 0.2);
            Assert.Equal("-", DriveFreeSpace.GetString(null));
        }
    }
}
