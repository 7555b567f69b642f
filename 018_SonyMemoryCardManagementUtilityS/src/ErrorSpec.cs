/*
 * Pairs a displayable error message with its ErrorCode string.
 */
namespace Sony.MemoryCardManagementUtility.SxS.BackUp
{
    class ErrorSpec
    {
        public string Message { get; set; }
        public string Code { get; set; }

        public ErrorSpec(string message, string code)
        {
            Message = message;
            Code = code;
        }
    }
}
