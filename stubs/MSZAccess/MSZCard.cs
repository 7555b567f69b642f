// Stand-in for an MSZ card in a card reader: one in-memory card with its capacity, access lock
// (mode, status, password and failed tries), reliability mode and contents. A card is put in a
// drive with Insert and taken out with Eject; MSZAccessLib acts on the card in that drive. When
// the MSZ_CARD_DRIVE variable names a drive ("G:"), an unlocked 64 GiB card is in it from the
// start.
using System;
using System.Collections.Generic;

namespace Sony.MemoryCardManagementUtility.MSZ.MSZAccess
{
    public class MSZCard
    {
        /// <summary>Wrong passwords in a row after which the card refuses every password.</summary>
        public const int MaxPasswordTries = 5;

        private static readonly Dictionary<char, MSZCard> slots = new Dictionary<char, MSZCard>();

        static MSZCard()
        {
            string drive = Environment.GetEnvironmentVariable("MSZ_CARD_DRIVE");
            if (!string.IsNullOrEmpty(drive))
                Insert(drive, new MSZCard("MSZ-64", 64L << 30));
        }

        public string ModelName { get; private set; }
        public long Capacity { get; private set; }
        public AccessLockMode AccessLockMode { get; internal set; }
        public AccessLockStatus AccessLockStatus { get; internal set; }
        public ReliabilityMode ReliabilityMode { get; internal set; }
        internal string Password { get; set; }
        internal int FailedTries { get; set; }

        /// <summary>Files on the card by name.</summary>
        public Dictionary<string, byte[]> Files { get; private set; }

        public MSZCard(string modelName, long capacity)
        {
            ModelName = modelName;
            Capacity = capacity;
            AccessLockMode = AccessLockMode.XDCAM_PDZTSP;
            AccessLockStatus = AccessLockStatus.AL_UNLOCK;
            ReliabilityMode = ReliabilityMode.STANDARD;
            Password = string.Empty;
            Files = new Dictionary<string, byte[]>();
        }

        /// <summary>Puts the card in a drive ("X:" or "\\.\X:"). A card with the lock on powers up locked.</summary>
        public static void Insert(string drive, MSZCard card)
        {
            lock (slots)
            {
                if (card.AccessLockMode == AccessLockMode.AL_ON)
                    card.AccessLockStatus = AccessLockStatus.AL_LOCK;
                slots[Letter(drive)] = card;
            }
        }

        public static void Eject(string drive)
        {
            lock (slots)
            {
                slots.Remove(Letter(drive));
            }
        }

        /// <summary>The card in the drive, or null.</summary>
        public static MSZCard Find(string drive)
        {
            lock (slots)
            {
                MSZCard card;
                return (drive != null && drive.IndexOf(':') > 0 && slots.TryGetValue(Letter(drive), out card)) ? card : null;
            }
        }

        private static char Letter(string drive)
        {
            int colon = drive.IndexOf(':');
            if (colon < 1) throw new ArgumentException("no drive letter: " + drive);
            return char.ToUpperInvariant(drive[colon - 1]);
        }

        internal void Fill(MediaInformation info)
        {
            if (info == null) return;
            info.ModelName = ModelName;
            info.Capacity = Capacity;
            info.AccessLockMode = AccessLockMode;
            info.AccessLockStatus = AccessLockStatus;
            info.ReliabilityMode = ReliabilityMode;
        }
    }
}
