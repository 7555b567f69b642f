using System.Globalization;
using PortableStorageFormatter.SatelliteResource;
using Sony.MemoryCardManagementUtility.Common;
using Sony.MemoryCardManagementUtility.MSZ.SatelliteResource;
using Xunit;

namespace Sony.MemoryCardManagementUtility.Tests.Resources
{
    public class MszPsfSatelliteTests
    {
        [Fact]
        public void MszMessageComesThroughSatelliteLibrary()
        {
            // As the MSZ modules read it (009 FormatControl).
            var lib = new SatelliteLibrary(MSSatelliteResource.ResourceManager, null);
            Assert.False(string.IsNullOrEmpty(lib.GetMessage("NormalMsg_02_0004_0000")));
        }

        [Fact]
        public void FormatterMessageComesThroughResourceManager()
        {
            // The culture the formatter's SatelliteLibrary passes outside ja-JP.
            string text = PSFSatelliteResource.ResourceManager.GetString("title_Format", new CultureInfo("en-US"));
            Assert.False(string.IsNullOrEmpty(text));
        }
    }
}
