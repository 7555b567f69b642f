/*
 * Formats drive letters for confirmation and list text, and counts or flattens the nested
 * drive-group lists that the firmware update window passes around.
 */
using System.Collections.Generic;
using System.Linq;

namespace Sony.MemoryCardManagementUtility.SxS.Main.FWUpdate
{
    class FWUpdateHelper
    {
        #region メソッド

        #region 文字列変換

        /// <summary>
        /// Example: 'E' becomes "E Drive".
        /// </summary>
        private static string driveLetterToString(char driveletter)
        {
            return driveletter.ToString() + " Drive";
        }

        /// <summary>
        /// ドライブレターの配列を文字列に変換する
        /// </summary>
        /// <param name="drives"></param>
        /// <returns></returns>
        public static string DriveLettersToString(IEnumerable<char> drives )
        {
            // Joins the per-letter labels with "\n", so ['E', 'F'] becomes "E Drive", a line
            // break, then "F Drive"; an empty sequence gives an empty string.
            var lettersString = from driveletter in drives select driveLetterToString(driveletter);

            //改行でJOIN
            return string.Join("\n", lettersString);
        }

        /// <summary>
        /// List化したドライブレターを文字列に変換する
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public static string DriveLettersToString(List<List<char>> values)
        {
            // Letters within one group are joined with commas and groups are separated by
            // Environment.NewLine, so [['E', 'F'], ['G']] gives "E Drive,F Drive", a new line,
            // then "G Drive"; an empty outer list gives an empty string.
            string listboxtext = string.Empty;
            foreach (var drivelist in values)
            {
                listboxtext += (listboxtext != string.Empty ? System.Environment.NewLine : string.Empty);

                string drivestr = string.Empty;
                foreach (var drive in drivelist)
                {
                    drivestr += (drivestr != string.Empty ? "," : string.Empty);
                    drivestr += driveLetterToString(drive);
                }
                listboxtext += drivestr;
            }

            return listboxtext;
        }
        #endregion

        /// <summary>
        /// List化したドライブ配列のアイテム数を取得する
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public static int GetCount(List<List<char>> values)
        {
            // Counts letters across all groups rather than groups: [['E', 'F'], ['G']] gives 3,
            // and an empty list or a list of empty groups gives 0.
            int count = 0;
            foreach (var drivelist in values)
            {
                foreach (var drive in drivelist)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// List化したドライブ配列を1次元化
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public static List<char> GetList(List<List<char>> values)
        {
            // Flattens the groups in order into one new list, so [['E', 'F'], ['G']] becomes ['E',
            // 'F', 'G'].
            List<char> list = new List<char>();
            foreach (var drivelist in values)
            {
                foreach (var drive in drivelist)
                {
                    list.Add(drive);
                }
            }

            return list;
        }

        #endregion
    }
}
