using PortableStorageFormatter.Common;
using Xunit;

namespace PSZTests
{
    /// <summary>
    /// 004's checks of the formatter's input: label characters and length, disk size. (012's
    /// wrapper and 004's DiskInfoUtil are tested with the formatter and the PSZ main.)
    /// </summary>
    public class CheckUtilTests
    {
        [Fact]
        public void CheckUtilRules()
        {
            Assert.True(CheckUtil.CheckContainsChar("MY CARD_1"));
            Assert.False(CheckUtil.CheckContainsChar("a*b"));
            Assert.True(CheckUtil.CheckLengthChar(FileSystemTypes.NTFS, new string('a', 32)));
            Assert.False(CheckUtil.CheckLengthChar(FileSystemTypes.exFAT, new string('a', 12)));
            Assert.True(CheckUtil.CheckDiskSize(2199023255552));
            Assert.False(CheckUtil.CheckDiskSize(2199023255553));
        }
    }
}
