/*
 * Holds the string codes attached to ErrorSpec values. Most failure kinds get their own four-digit
 * code, and several backup failures share Failed.
 */
namespace Sony.MemoryCardManagementUtility.SxS.BackUp
{
    static class ErrorCode
    {
        public static string TooLongPathError = @"1001";
        public static string NotEnoughDiskError = @"1002";
        public static string Cancel = @"1003";
        public static string Failed = @"1004";
        public static string SamePath = @"1005";
        public static string PathDependency = @"1006";
        public static string BadPath = @"1007";
        public static string ApplicationFatalError = @"9999";
    }
}
