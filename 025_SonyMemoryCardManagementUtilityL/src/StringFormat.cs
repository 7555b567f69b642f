/*
 * Wraps each string in double quotes and joins them with newline characters, returning an empty
 * string for an empty sequence.
 */
using System.Collections.Generic;
using System.Linq;

namespace Sony.MemoryCardManagementUtility.Lib
{
    public class StringFormat
    {
        public static string DoubleQuote(IEnumerable<string> lines)
        {
            if (lines.Count() == 0)
                return "";
            return string.Join("\n", lines.Select((line) =>
            {
                return string.Format("\"{0}\"", line);
            }));
        }
    }
}
