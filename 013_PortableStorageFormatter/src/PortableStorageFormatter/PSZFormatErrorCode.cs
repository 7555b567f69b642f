namespace PortableStorageFormatter
{
    /// <summary>
    /// Every short code has the form "6" plus three digits, and the named constants take 6001–6080.
    /// ConvertCode builds codes of the same form, so a converted code can equal one of these
    /// constants.
    /// </summary>
    internal class PSZFormatErrorCode
    {
        // ==========================================
        // NCode
        // ==========================================
        // nCode : 001 / main : format operation

        public const string NCode_001_0001 = "6001";   // OK from usr

        public const string NCode_001_0002 = "6002";   // NG from usr

        public const string NCode_001_0003 = "6003";   // not volume info

        public const string NCode_001_0004 = "6004";   // drive info failed

        public const string NCode_001_0005 = "6005";   // format fatal error

        public const string NCode_001_0006 = "6006";   // get mcenchere failed

        public const string NCode_001_0007 = "6007";   // Control thread signaling failed

        public const string NCode_001_0008 = "6008";   // get control list info failed

        public const string NCode_001_0009 = "6009";   // not supported device

        // ------------------------------
        // nCode : 002 / init : init operation
        public const string NCode_002_0010 = "6010";   // create watching drive list failed

        public const string NCode_002_0020 = "6020";   // register event handler failed

        // ------------------------------
        // nCode : 003 / cancel

        public const string NCode_003_0030 = "6030";   // register event handler failed


        // ------------------------------
        // nCode : 004 / federal : federal operation

        public const string NCode_004_0040 = "6040";   // get programname failed

        public const string NCode_004_0050 = "6050";   // launch program failed

        public const string NCode_004_0060 = "6060";   // management process has been left

        // ------------------------------
        // nCode : 005 / compeleted : last operation

        public const string NCode_005_0070 = "6070";   // end setting event failed


        // ------------------------------
        // nCode : xxx / else : else operation
        public const string NCode_XXX_XXX1 = "6080";   // message format failed


        static PSZFormatErrorCode()
        {
        }

        /// <summary>
        /// Throws on a null orgCode, because Length is read before any check. The result is one of
        /// three shapes: a 4-character code, an empty string, or "6999".
        /// </summary>
        public static string ConvertCode(string orgCode)
        {
            string strCode = string.Empty;

            // Four or more characters keep a leading "6" and the three characters that sit just
            // before the last one; the final character is dropped. Example: "12345678" gives "6" +
            // "567" = "6567", and "1234" gives "6" + "123" = "6123".
            if (orgCode.Length > 3)
            {
                // convert from 8-digits to 7-digits advisory code
                strCode = "6" + orgCode.Substring((orgCode.Length - 4), 3);
            }
            else if (orgCode.Length == 0)
            {
                // Empty input gives empty output rather than "6999", so a caller can tell "no
                // code" apart from "code too short".
                strCode = "";
            }
            else
            {
                // Codes of one to three characters cannot be shortened, so they all collapse to
                // the single catch-all "6999".
                strCode = "6999";
            }

            return strCode;

        }
    }
}
