/*
 * Reads messages from the main program's and the SxS satellite resources through SatelliteLibrary.
 * The tests check that known keys are found, that two keys in different resources hold the same
 * text, and that every message meant for string.Format has a placeholder for each argument its
 * caller passes.
 */
using System.Linq;
using Sony.MemoryCardManagementUtility.Common;
using Sony.MemoryCardManagementUtility.SatelliteResource;
using Sony.MemoryCardManagementUtility.SxS.SatelliteResource;
using Xunit;

namespace Sony.MemoryCardManagementUtility.Tests.Resources
{
    public class SatelliteTests
    {
        /// <summary>
        /// Both libraries are built once and shared by all tests, each from its resource manager
        /// and null.
        /// </summary>
        static readonly SatelliteLibrary MainMessages = new SatelliteLibrary(SxSMmSatelliteResource.ResourceManager, null);
        static readonly SatelliteLibrary SxSMessages = new SatelliteLibrary(SxSSatelliteResource.ResourceManager, null);

        [Fact]
        public void MainProgramMessageIsFound()
        {
            Assert.False(string.IsNullOrEmpty(MainMessages.GetMessage("NormalMsg_00_0000_0000")));
        }

        [Fact]
        public void SxSMessageIsFound()
        {
            Assert.False(string.IsNullOrEmpty(SxSMessages.GetMessage("NormalMsg_01_0001_0000")));
            // Read by name only (018's backup), not through the designer.
            Assert.False(string.IsNullOrEmpty(SxSMessages.GetMessage("ErrorMsg_01_FFFF_0007")));
            // 028 merges the media's Maintenance menu into its own by header text.
            Assert.Equal(MainMessages.GetMessage("NormalMsg_00_0000_0012"), SxSMessages.GetMessage("NormalMsg_01_0000_0014"));
        }

        [Fact]
        public void FormattedMessagesUseEveryArgument()
        {
            // Each key with the argument count its caller passes to string.Format.
            var keys = new (SatelliteLibrary messages, string key, int count)[]
            {
                (MainMessages, "ErrorMsg_01_FFFF_0000", 1), (SxSMessages, "ErrorMsg_01_FFFF_0000", 1),
                (SxSMessages, "ErrorMsg_01_0000_0002", 1), (SxSMessages, "ErrorMsg_01_0000_0003", 1),
                (SxSMessages, "ErrorMsg_01_0000_0008", 1), (SxSMessages, "ErrorMsg_01_0001_0000", 1),
                (SxSMessages, "ErrorMsg_01_0001_0001", 1), (SxSMessages, "ErrorMsg_01_0001_0003", 1),
                (SxSMessages, "ErrorMsg_01_0001_0006", 1), (SxSMessages, "ErrorMsg_01_0002_0002", 1),
                (SxSMessages, "ErrorMsg_01_0002_0003", 1), (SxSMessages, "ErrorMsg_01_0100_0000", 2),
                (SxSMessages, "NormalMsg_01_0000_001B", 1), (SxSMessages, "NormalMsg_01_0000_001F", 2),
                (SxSMessages, "NormalMsg_01_0000_0029", 1), (SxSMessages, "NormalMsg_01_0000_0036", 1),
                (SxSMessages, "NormalMsg_01_0000_003C", 1), (SxSMessages, "NormalMsg_01_0000_0041", 1),
                (SxSMessages, "NormalMsg_01_0000_002C", 1), (SxSMessages, "NormalMsg_01_0001_0009", 1),
                (SxSMessages, "NormalMsg_01_0002_000B", 1), (SxSMessages, "NormalMsg_01_0002_000C", 1),
                (SxSMessages, "NormalMsg_01_0002_0012", 1), (SxSMessages, "NormalMsg_01_0002_0013", 1),
            };
            foreach (var k in keys)
            {
                // Each argument is a distinct marker, <arg0>, <arg1> and so on, so the check can
                // tell which placeholder a message lacks.
                var args = Enumerable.Range(0, k.count).Select(i => (object)("<arg" + i + ">")).ToArray();
                // If a message has a placeholder at or above the argument count, such as {2} for a
                // 2-argument key, string.Format throws here and the test fails.
                string text = string.Format(k.messages.GetMessage(k.key), args);
                // If a message leaves out a placeholder, say {1} for a 2-argument key, <arg1> is
                // missing from the text and the assertion fails with the key as its message.
                Assert.True(args.All(a => text.Contains((string)a)), k.key);
            }
        }
    }
}
