/*
 * Checks SxSAccessLib against SimulatedSxSCard objects registered by drive name. Each test inserts
 * a card, opens its drive, and checks either the values the library reads back or how it fails.
 * These tests never remove their cards, and each one uses its own drive letters.
 */
using Sony.MemoryCardManagementUtility.SxS.SxSAccess;
using Sony.MemoryCardManagementUtility.SxS.SxSAccess.Internal;
using Xunit;

namespace Sony.MemoryCardManagementUtility.Tests
{
    public class SxSAccessTests
    {
        /// <summary>
        /// Builds a card with fixed identity, capacity, lifetime and status values, registers it
        /// under the given drive and returns it. A test can then change properties such as
        /// RegisterSupported before the drive is opened.
        /// </summary>
        private static SimulatedSxSCard Insert(string drive)
        {
            var card = new SimulatedSxSCard
            {
                SerialNumber = 0x0123456789ABCDEF,
                AssemblyDate = new byte[] { 0x20, 0x24, 0x01, 0x02, 0, 0, 0, 0, 0, 0, 0, 0x0C },
                TotalCapacity = 1000,
                AlternativeRate = 3,
                LifetimeStatus = 0x8028,
                LifetimeInformation = 0x00012345,
                FirmwareVersion = 0x0210,
                FlashMakerCode = 0x98,
                MakerInfoSupport = true,
                Status = 0x03,
            };
            SimulatedSxSCard.Insert(drive, card);
            return card;
        }

        [Fact]
        public void ReadsSystemInformationAndLifetimeFromTheCard()
        {
            Insert("Q:");
            var lib = new SxSAccessLib();
            var info = new SxSSystemInformaion();
            var spec = new SxSVenderSpecInformation();
            var register = new SxSRegisterInformation();

            // The drive must be opened before any query. IsSxS fills all three information objects
            // in one call, and the values stay readable after SxSClose.
            Assert.True(lib.SxSOpen("Q:"));
            Assert.True(lib.IsSxSDrive());
            Assert.True(lib.IsSxS(info, spec, register));
            Assert.True(lib.SxSClose());

            // SerialNumberEx is the sixteen uppercase hex digits of SerialNumber followed by the
            // hex of the twelve AssemblyDate bytes.
            Assert.Equal("0123456789ABCDEF20240102000000000000000C", info.SerialNumberEx);
            Assert.Equal(1000UL, info.TotalCapacity);
            Assert.Equal((ushort)0x8028, info.LifetimeStatus);
            Assert.Equal(3, info.AlternativeRate);
            Assert.Equal(0x00012345u, spec.LifetimeInformation);
            Assert.Equal((ushort)0x0210, spec.FirmwareVersion);
            Assert.True(spec.MakerInfoSupport);
            Assert.Equal((ushort)0x98, spec.FlashMakerCode);
            // The card's Status of 0x03 shows up as an ExpireBit of 1 in the status register.
            Assert.Equal(1, register.StatusReg.ExpireBit);
        }

        [Fact]
        public void CardWithoutRegistersIsStillAccepted()
        {
            // Even with RegisterSupported off, GetSxSRegister returns true. The register object is
            // marked disabled, and ExpireBit holds 0xFF instead of a read value.
            Insert("R:").RegisterSupported = false;
            var lib = new SxSAccessLib();
            var register = new SxSRegisterInformation();

            Assert.True(lib.SxSOpen("R:"));
            Assert.True(lib.GetSxSRegister(register));
            Assert.False(register.IsEnabled);
            Assert.Equal(0xFF, register.StatusReg.ExpireBit);
        }

        [Fact]
        public void UnknownDriveSilentCardAndMissingMediumFail()
        {
            var lib = new SxSAccessLib();
            // No card was inserted as Z:, so opening fails outright.
            Assert.False(lib.SxSOpen("Z:"));

            // A card that does not answer still opens, but the drive check and the
            // system-information read then return false.
            Insert("S:").Answers = false;
            Assert.True(lib.SxSOpen("S:"));
            Assert.False(lib.IsSxSDrive());
            Assert.False(lib.GetSystemInformaion(new SxSSystemInformaion()));

            Insert("N:").MediaPresent = false;
            uint sense = 0;
            // Opening works without a medium. Only the unit-ready command fails, and it reports
            // SenseNoMedium through the ref argument.
            Assert.True(lib.SxSOpen("N:"));
            Assert.False(lib.SCSICmdTestUnitReady(ref sense));
            Assert.Equal(SimulatedSxSCard.SenseNoMedium, sense);
        }
    }
}
