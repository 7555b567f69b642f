/*
 * Holds six format outcome codes as numeric strings, named for an error before formatting, all or
 * some errors, single or multi cancel, and no media.
 */
namespace Sony.MemoryCardManagementUtility.SxS.Format
{
    internal static class ErrorCode

    {
        public static string BeforeFormatError =        "2001";
        public static string AllError =                 "2002";
        public static string SingleCancel =             "2003";
        public static string NoMediaError =             "2004";
        public static string MultiCancel =              "2005";
        public static string SomeError =                "2006";
    }
}
