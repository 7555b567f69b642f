/*
 * Builds each message library as the MSZ modules and the formatter do, from a satellite resource
 * manager and null, and checks that one known key gives non-empty text; the two SatelliteLibrary
 * types come from different namespaces.
 */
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
        public void FormatterMessageComesThroughItsSatelliteLibrary()
        {
            // As the formatter reads it (013 PSZFormat).
            var lib = new PortableStorageFormatter.Common.SatelliteLibrary(PSFSatelliteResource.ResourceManager, null);
            Assert.False(string.IsNullOrEmpty(lib.GetMessage("title_Format")));
        }
    }
}
