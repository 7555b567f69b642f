// Stand-in for the MSZ device library's types (the vendor's library is not available here):
// the card modes and the media information that the device calls fill in.
namespace Sony.MemoryCardManagementUtility.MSZ.MSZAccess
{
    /// <summary>Reliability mode of the card. Off is the standard mode.</summary>
    public enum ReliabilityMode
    {
        STANDARD,
        MIRROR,
        HIGHSPEED,
        UNKNOWN,
        Off = STANDARD,
    }

    /// <summary>XDCAM_PDZTSP: no access lock; AL_ON: the card asks for its password.</summary>
    public enum AccessLockMode
    {
        XDCAM_PDZTSP,
        AL_ON,
    }

    /// <summary>AL_LOCK until the password is given after the card is inserted.</summary>
    public enum AccessLockStatus
    {
        AL_UNLOCK,
        AL_LOCK,
    }

    public enum FormatMode
    {
        Full,
        Quick,
    }

    /// <summary>Progress of a long card operation in percent; false asks to stop.</summary>
    public delegate bool ProgressDelegate(uint percent);

    /// <summary>Card state as read by the last device call.</summary>
    public class MediaInformation
    {
        public string ModelName { get; set; }
        public long Capacity { get; set; }
        public AccessLockMode AccessLockMode { get; set; }
        public AccessLockStatus AccessLockStatus { get; set; }
        public ReliabilityMode ReliabilityMode { get; set; }

        public MediaInformation()
        {
            ModelName = string.Empty;
            ReliabilityMode = ReliabilityMode.UNKNOWN;
        }
    }
}
