/*
 * Holds the firmware update dialog texts in static fields. The fields start out null and are
 * shared by the whole process, so every reader sees the value assigned last. Most messages come in
 * four variants, one per reader model named in the suffix (SBAC_US10, SBAC_US20, SBAC_US30,
 * SBAC_UT100). The caller picks the field that matches the device being updated.
 */
namespace Sony.MemoryCardManagementUtility.SxS.Main.FWUpdate
{
    /// <summary>
    /// Localized texts of the firmware update dialog; FWUpdate fills them from the satellite
    /// messages before it shows anything.
    /// </summary>
    static class MessageTable
    {
        /// <summary>
        /// Texts without a model suffix, such as the button captions, RunningMessage and UpToDate,
        /// serve all four models.
        /// </summary>
        public static string CancelButton;
        public static string CanceledMessageForSBAC_US10;
        public static string CanceledMessageForSBAC_US20;
        public static string CanceledMessageForSBAC_US30;
        public static string CanceledMessageForSBAC_UT100;
        public static string ConfirmMessage;
        public static string FWUpdateTitleForSBAC_US10;
        public static string FWUpdateTitleForSBAC_US20;
        public static string FWUpdateTitleForSBAC_US30;
        public static string FWUpdateTitleForSBAC_UT100;
        public static string FWUpdateUsageForSBAC_US10;
        public static string FWUpdateUsageForSBAC_US20;
        public static string FWUpdateUsageForSBAC_US30;
        public static string FWUpdateUsageForSBAC_UT100;
        public static string FinishedMessageForSBAC_US10;
        public static string FinishedMessageForSBAC_US20;
        public static string FinishedMessageForSBAC_US30;
        public static string FinishedMessageForSBAC_UT100;
        /// <summary>
        /// One field per model. Each is read as it stands, so a field never assigned stays null;
        /// nothing falls back to another model's text.
        /// </summary>
        public static string MediaEjectRequestMessageForSBAC_US10;
        public static string MediaEjectRequestMessageForSBAC_US20;
        public static string MediaEjectRequestMessageForSBAC_US30;
        public static string MediaEjectRequestMessageForSBAC_UT100;
        public static string NoDriveSelectedMessage;
        public static string RunningMessage;
        public static string SomeFailedMessageForSBAC_US10;
        public static string SomeFailedMessageForSBAC_US20;
        public static string SomeFailedMessageForSBAC_US30;
        public static string SomeFailedMessageForSBAC_UT100;
        public static string StartButton;
        public static string UpToDate;
    }
}
