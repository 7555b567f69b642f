using System;
using System.Collections.Generic;
using Microsoft.VisualBasic.FileIO;
using System.IO;
using System.Text;

namespace Sony.MemoryCardManagementUtility.PSZ.DataManagement
{
    class CSVUtil
    {
        #region Constant definition
        public const char CSVdelimiter = ',';
        #endregion
        #region CSV support
        /// <summary>
        /// CSV to string [ ] conversion.
        /// </summary>
        /// <param name="csvrow"> line of CSV</param>
        /// <returns>Row column of [ ] string array. CSV columns corresponding to each array element</returns>
        public static string[] CSVRowToStrings(string csvrow)
        {
            // TextFieldParser handles quoted fields, so commas and doubled quotes inside quotes
            // come back as part of the value.
            var tfp = new TextFieldParser(new StringReader(csvrow));
            tfp.Delimiters = new string[] { CSVdelimiter.ToString(), };
            // Spaces are kept so values round-trip exactly as written by StringsToCSVRow.
            tfp.TrimWhiteSpace = false;
            string[] values = null;

            values = tfp.ReadFields();

            // ReadFields returns null when there is no line to read, e.g. an empty string; an
            // empty array is returned instead so callers never see null.
            if (values == null)
            {
                values = new string[] { };
            }

            return values;
        }

        /// <summary>
        /// If you pass the columns "CSV format of the line construction service".
        /// </summary>
        /// <param name="columns"></param>
        /// <returns></returns>
        public static string StringsToCSVRow(params string[] columns)
        {
            // The cast selects the IEnumerable overload; without it the call would resolve to this
            // params overload and recurse forever.
            return StringsToCSVRow((IEnumerable<string>)columns);
        }

        /// <summary>
        /// Pass an enumerable object, "the line building services CSV format."
        /// </summary>
        /// <param name="columns"></param>
        /// <returns></returns>
        public static string StringsToCSVRow(IEnumerable<string> columns)
        {
            StringBuilder sb = new StringBuilder();

            // The delimiter goes before every item except the first, so n items give n - 1 commas.
            bool _first = true;
            foreach (string item in columns)
            {
                if (_first == true)
                {
                    _first = false;
                }
                else
                {
                    sb.Append(CSVdelimiter);
                }

                // A null item writes nothing between its delimiters, e.g. ("a", null, "b") gives
                // "a",,"b", which reads back as an empty string, not null.
                if (item != null)
                {
                    // Embedded quotes are doubled and every value is quoted, e.g. say "hi" becomes
                    // "say ""hi""".
                    string s = item.Replace("\"", "\"\"");
                    sb.Append("\"");
                    sb.Append(s);
                    sb.Append("\"");
                }
            }

            return sb.ToString();
        }
        #endregion
    }
}
