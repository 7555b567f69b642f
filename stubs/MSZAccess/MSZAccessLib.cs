// Stand-in for the MSZ device library's card commands. Each call acts on the simulated card
// (MSZCard) in the given drive and fills the caller's MediaInformation with the card's new state.
// A drive without a card throws MSZDriveAccessException; a command the card refuses returns false.
namespace Sony.MemoryCardManagementUtility.MSZ.MSZAccess
{
    public static class MSZAccessLib
    {
        /// <summary>False when the drive holds no MSZ card.</summary>
        public static bool GetMediaInformation(string drive, MediaInformation info)
        {
            MSZCard card = MSZCard.Find(drive);
            if (card == null) return false;
            lock (card)
            {
                card.Fill(info);
            }
            return true;
        }

        /// <summary>
        /// AL_ON sets the password (1 to 16 characters) and keeps the card usable until it is
        /// taken out; XDCAM_PDZTSP takes the lock off. A locked card refuses both.
        /// </summary>
        public static bool ChangeAccessLockMode(string drive, AccessLockMode mode, string password, MediaInformation info)
        {
            MSZCard card = open(drive);
            lock (card)
            {
                if (card.AccessLockStatus == AccessLockStatus.AL_LOCK)
                    return false;
                if (mode == AccessLockMode.AL_ON)
                {
                    if (string.IsNullOrEmpty(password) || password.Length > 16)
                        return false;
                    card.Password = password;
                }
                else
                {
                    card.Password = string.Empty;
                }
                card.AccessLockMode = mode;
                card.AccessLockStatus = AccessLockStatus.AL_UNLOCK;
                card.FailedTries = 0;
                card.Fill(info);
                return true;
            }
        }

        /// <summary>
        /// Unlocks a locked card. A wrong password throws PasswordUnmatchException; the
        /// MaxPasswordTries-th wrong one, and every try after it, throws PasswordExpireException.
        /// </summary>
        public static bool PasswordUnlock(string drive, string password, MediaInformation info)
        {
            MSZCard card = open(drive);
            lock (card)
            {
                if (card.AccessLockStatus == AccessLockStatus.AL_LOCK)
                {
                    if (card.FailedTries >= MSZCard.MaxPasswordTries)
                        throw new PasswordExpireException();
                    if (password != card.Password)
                    {
                        card.FailedTries++;
                        if (card.FailedTries >= MSZCard.MaxPasswordTries)
                            throw new PasswordExpireException();
                        throw new PasswordUnmatchException();
                    }
                    card.AccessLockStatus = AccessLockStatus.AL_UNLOCK;
                    card.FailedTries = 0;
                }
                card.Fill(info);
                return true;
            }
        }

        /// <summary>Erases the contents; refused while the card is locked.</summary>
        public static bool Format(string drive, FormatMode mode, ProgressDelegate callback, MediaInformation info)
        {
            MSZCard card = open(drive);
            lock (card)
            {
                if (card.AccessLockStatus == AccessLockStatus.AL_LOCK)
                    return false;
                // A full erase goes over the whole card and reports each step.
                if (!erase(card, mode == FormatMode.Full ? 10u : 1u, callback))
                    return false;
                card.Fill(info);
                return true;
            }
        }

        /// <summary>Erases the card even when it is locked, and takes the access lock off.</summary>
        public static bool SuperFormat(string drive, ProgressDelegate callback, MediaInformation info)
        {
            MSZCard card = open(drive);
            lock (card)
            {
                if (!erase(card, 10u, callback))
                    return false;
                card.Password = string.Empty;
                card.FailedTries = 0;
                card.AccessLockMode = AccessLockMode.XDCAM_PDZTSP;
                card.AccessLockStatus = AccessLockStatus.AL_UNLOCK;
                card.Fill(info);
                return true;
            }
        }

        /// <summary>Switches the mode, which erases the card; refused while locked.</summary>
        public static bool ChangeReliabilityMode(string drive, ReliabilityMode mode, ProgressDelegate callback, MediaInformation info)
        {
            MSZCard card = open(drive);
            lock (card)
            {
                if (card.AccessLockStatus == AccessLockStatus.AL_LOCK || mode == ReliabilityMode.UNKNOWN)
                    return false;
                if (!erase(card, 10u, callback))
                    return false;
                card.ReliabilityMode = mode;
                card.Fill(info);
                return true;
            }
        }

        private static MSZCard open(string drive)
        {
            MSZCard card = MSZCard.Find(drive);
            if (card == null) throw new MSZDriveAccessException();
            return card;
        }

        /// <summary>Clears the contents in steps; a callback that returns false stops it.</summary>
        private static bool erase(MSZCard card, uint steps, ProgressDelegate callback)
        {
            for (uint step = 1; step <= steps; step++)
            {
                if (step == steps) card.Files.Clear();
                if (callback != null && !callback(step * 100 / steps))
                    return false;
            }
            return true;
        }
    }
}
