/*
 * Converts between one CSV row and its fields. Parsing uses the Visual Basic TextFieldParser with
 * a comma delimiter, and writing quotes every non-null value.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using Microsoft.VisualBasic.FileIO;

namespace Sony.MemoryCardManagementUtility.SxS.DataManagement
{
    internal class CSVUtil
    {
        public const char CSVdelimiter = ',';

        public static string[] CSVRowToStrings(string csvrow)
        {
            // Only the first record of csvrow is read. Spaces around field values are kept, and an
            // empty input gives an empty array.
            var parser = new TextFieldParser(new StringReader(csvrow));
            parser.Delimiters = new[] { CSVdelimiter.ToString() };
            parser.TrimWhiteSpace = false;

            string[] datalist = parser.ReadFields();

            // null時は空配列を返す
            if( datalist is null )
            {
                datalist = new string[0];
            }

            return datalist;
        }

        public static string StringsToCSVRow(params string[] columns)
        {
            return StringsToCSVRow(columns.AsEnumerable());
        }

        public static string StringsToCSVRow(IEnumerable<string> columns)
        {
            StringBuilder sb = new StringBuilder();

            bool firstColumn = true;
            foreach (string value in columns)
            {
                // Add separator if this isn't the first value
                if (firstColumn)
                    firstColumn = false;
                else
                    sb.Append(CSVdelimiter);

                // A null column becomes an empty field with no quotes. For example, the values a"b
                // and null give "a""b", with the inner quote doubled, followed by one empty field.
                if (value != null)
                {
                    // Enclose in quotes and double up any double quotes
                    string str = value.Replace("\"", "\"\"");
                    sb.Append( "\"");
                    sb.Append( str);
                    sb.Append( "\"");
                }
            }

            return sb.ToString();
        }
    }
}
