// Stand-in: the command blocks of the SxS device layer, which is not in the tree. The standard
// SCSI operations carry their standard opcodes; the vendor operations use opcodes chosen here
// (0xC1-0xC5, and 0xF7 for the F7 pass-through), which SimulatedSxSCard understands.
namespace Sony.MemoryCardManagementUtility.SxS.SxSAccess.Internal
{
    /// <summary>
    /// Each property returns a new block, so the caller may fill in its fields.
    /// </summary>
    public class SCSICommand
    {
        public const byte VendorCommand = 0xC1;      // byte 1: VendorOperation
        public const byte PassThrough = 0xC2;        // byte 1: direction 0 none, 1 in, 2 out
        public const byte PassThroughF7 = 0xF7;
        public const byte VersionCommand = 0xC3;     // byte 1: 1 firmware, 2 driver
        public const byte UpdateCommand = 0xC4;      // byte 1: 1 start, 2 flash write, 3 end
        public const byte SromCommand = 0xC5;        // byte 1: 1 enable vendor, 2 read, 3 write

        public enum VendorOperation : byte { Blank = 1, SuperBlank, GetProgress, ReadResponseRegister, Erase, ReadRegister }

        public byte[] TestUnitReady { get { return new byte[6]; } }
        public byte[] InquiryCommand { get { return new byte[] { 0x12, 0, 0, 0, 0, 0 }; } }
        public byte[] ModeSense10Command { get { return Block(10, 0x5A, 0); } }
        public byte[] Read10Command { get { return Block(10, 0x28, 0); } }
        public byte[] Write10Command { get { return Block(10, 0x2A, 0); } }
        public byte[] BlankCommand { get { return Block(12, VendorCommand, (byte)VendorOperation.Blank); } }
        public byte[] SuperBlankCommand { get { return Block(12, VendorCommand, (byte)VendorOperation.SuperBlank); } }
        public byte[] GetProgressCommand { get { return Block(12, VendorCommand, (byte)VendorOperation.GetProgress); } }
        public byte[] ReadResponseRegisterCommand { get { return Block(12, VendorCommand, (byte)VendorOperation.ReadResponseRegister); } }
        public byte[] EraseCommand { get { return Block(12, VendorCommand, (byte)VendorOperation.Erase); } }
        public byte[] ReadRegister { get { return Block(12, VendorCommand, (byte)VendorOperation.ReadRegister); } }
        public byte[] SxSPassThroughNone { get { return Block(12, PassThrough, 0); } }
        public byte[] SxSPassThroughIn { get { return Block(12, PassThrough, 1); } }
        public byte[] SxSPassThroughOut { get { return Block(12, PassThrough, 2); } }
        public byte[] SxSPassThroughF7In { get { return Block(12, PassThroughF7, 1); } }
        public byte[] SxSPassThroughF7Out { get { return Block(12, PassThroughF7, 2); } }
        public byte[] GetFWVersionCommand { get { return Block(10, VersionCommand, 1); } }
        public byte[] GetDrvVersionCommand { get { return Block(10, VersionCommand, 2); } }
        public byte[] StartUpdateCommand { get { return Block(10, UpdateCommand, 1); } }
        public byte[] FlashWriteCommand { get { return Block(10, UpdateCommand, 2); } }
        public byte[] EndUpdateCommand { get { return Block(10, UpdateCommand, 3); } }
        public byte[] SBAC_US20_ENABLE_VENDOR { get { return Block(10, SromCommand, 1); } }
        public byte[] SBAC_US20_SROM_READ { get { return Block(10, SromCommand, 2); } }
        public byte[] SBAC_US20_SROM_WRITE { get { return Block(10, SromCommand, 3); } }

        private static byte[] Block(int length, byte opcode, byte function)
        {
            byte[] cdb = new byte[length];
            cdb[0] = opcode;
            cdb[1] = function;
            return cdb;
        }
    }
}
