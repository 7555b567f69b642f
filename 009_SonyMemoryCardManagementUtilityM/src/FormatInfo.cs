/*
 * Holds the shared UI strings for the format feature and the error codes that its results report.
 */
namespace Sony.MemoryCardManagementUtility.MSZ.Format
{
    /// <summary>
    /// Static fields start with asterisk-marked text that Format.setMessageTable overwrites;
    /// FormatHelper reads them when it builds dialogs, progress text and results.
    /// </summary>
    class MessageTable
    {
        public static string Button = "***format";
        public static string Description = "***description";
        
        public static string Title = "***formattitle";
        public static string FullFormatTitle = "***full";
        public static string QuickFormatTitle = "***quick";

        public static string FullFormatUsage = "***fullusage";
        public static string QuickFormatUsage = "***quickusage";

        public static string Start = "***start";

        public static string ProgressMessage = "***working";
        public static string FailedMessage = "***failed";
        public static string SuccessedMessage = "***successed";
        public static string ConfirmTopMessage = "***confirmtop";
        public static string ConfirmMainMessage = "***confirmmain";

        public static string Yes = "***yes";
        public static string No = "***no";
        
        public static string Cancel = "***cancel";
        public static string CancelMessage = "***canceled";
    }

    /// <summary>
    /// Failure is set on a failed format result, and Cancel is passed to ProgressiveWork as its
    /// CancelCode.
    /// </summary>
    static class ErrorCode
    {
        public static string Failure = "2002";
        public static string Cancel = "2003";
    }
}
