// Stand-in: the handle of the SxS device layer, which sends SCSI command blocks to the card by
// pass-through IOCTLs. Here the drive name selects a SimulatedSxSCard inserted under it, and the
// commands run on that card.
using System;

namespace Sony.MemoryCardManagementUtility.SxS.SxSAccess.Internal
{
    public class SxSAccess
    {
        private const uint ErrorFileNotFound = 2;
        private const uint ErrorInvalidHandle = 6;
        private const uint ErrorSemTimeout = 0x79;

        private SimulatedSxSCard Card;

        /// <summary>
        /// The command block being sent.
        /// </summary>
        public byte[] SCSICmd { get; set; }

        /// <summary>
        /// Sense of the last command as 0x70KKAAQQ (key, additional sense code and qualifier); 0 after success.
        /// </summary>
        public uint SCSISenseCode { get; private set; }

        /// <summary>
        /// Error of the last call that never reached the card; 0 otherwise.
        /// </summary>
        public uint win32LastError { get; private set; }

        public string PhysicalDrive { get; private set; } = string.Empty;

        public bool Open(string Drive, bool isPhysicalExclusive)
        {
            Card = SimulatedSxSCard.Find(Drive);
            win32LastError = Card == null ? ErrorFileNotFound : 0;
            PhysicalDrive = Card == null ? string.Empty : @"\\.\PhysicalDrive" + Card.DiskNumber;
            return Card != null;
        }

        public bool Close()
        {
            Card = null;
            return true;
        }

        public bool IoctlScsi(byte[] Cdb, uint CdbLength)
        {
            return Send(Cdb, null, 0, false);
        }

        public bool IoctlScsiIn(byte[] Cdb, uint CdbLength, byte[] Buffer, uint Size)
        {
            bool Success = Send(Cdb, Buffer, Size, true);
            // A failed read leaves the sense in the last four bytes of the buffer.
            if (!Success && SCSISenseCode != 0 && Buffer != null && Buffer.Length >= 4)
            {
                BitConverter.GetBytes(SCSISenseCode).CopyTo(Buffer, Buffer.Length - 4);
            }
            return Success;
        }

        public bool IoctlScsiOut(byte[] Cdb, uint CdbLength, byte[] Buffer, uint Size)
        {
            return Send(Cdb, Buffer, Size, false);
        }

        public bool IoctlScsiOut(byte[] Cdb, uint CdbLength, byte[] Buffer, uint Size, uint Alignment)
        {
            return Send(Cdb, Buffer, Size, false);
        }

        public bool IoctlLock() { return Volume(c => c.IsLocked = true); }
        public bool IoctlUnlock() { return Volume(c => c.IsLocked = false); }
        public bool IoctlDismount() { return Volume(c => c.IsMounted = false); }
        public bool IoctlSetPartitionInfo(byte PartitionType) { return Volume(c => c.PartitionType = PartitionType); }

        private bool Volume(Action<SimulatedSxSCard> action)
        {
            if (!Reachable()) return false;
            action(Card);
            return true;
        }

        private bool Reachable()
        {
            SCSISenseCode = 0;
            win32LastError = Card == null ? ErrorInvalidHandle : (Card.Answers ? 0 : ErrorSemTimeout);
            return win32LastError == 0;
        }

        private bool Send(byte[] Cdb, byte[] Buffer, uint Size, bool DataIn)
        {
            if (!Reachable()) return false;
            SCSISenseCode = Card.Execute(Cdb, Buffer, (int)Math.Min(Size, Buffer == null ? 0 : (uint)Buffer.Length), DataIn);
            return SCSISenseCode == 0;
        }
    }
}
