/*
 * Formats a media list entry's drive strings for display. The left and right drive lists are each
 * split on commas, raw physical-drive entries are dropped, and the device prefix is stripped from
 * the rest. Each non-empty side is wrapped in its own parentheses, left side first.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;

namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
    public class DriveletterConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // Only a ViewParam is formatted; null or any other type falls through to the empty
            // string at the end.
            if (value != null && value.GetType() == typeof(MediaChangeListItem.ViewParam))
            {
                // ドライブレター
                string[] arrDriveL = ((MediaChangeListItem.ViewParam)value).DriveL.Split(',');
                string strBuf = string.Empty;
                foreach (string buf in arrDriveL)
                {
                    // 物理ドライブは表示しない
                    if (!buf.StartsWith(@"\\.\PHYSICALDRIVE"))
                    {
                        // 2個以上の場合は区切り
                        if (strBuf != string.Empty)
                        {
                            strBuf += ",";
                        }

                        // Only the device prefix is removed, so an entry such as \\.\E: is shown
                        // as E:.
                        strBuf += buf.Replace(@"\\.\", "");
                    }
                }

                string[] arrDriveR = ((MediaChangeListItem.ViewParam)value).DriveR.Split(',');
                string strBufR = string.Empty;
                foreach (string buf in arrDriveR)
                {
                    // 物理ドライブは表示しない
                    if (!buf.StartsWith(@"\\.\PHYSICALDRIVE"))
                    {
                        // 2個以上の場合は区切り
                        if (strBufR != string.Empty)
                        {
                            strBufR += ",";
                        }

                        strBufR += buf.Replace(@"\\.\", "");
                    }
                }

                string strRet = string.Empty;
                if (strBuf != string.Empty)
                {
                    // Worked example: DriveL "\\.\E:,\\.\PHYSICALDRIVE2" with an empty DriveR
                    // gives "(E:)"; with DriveL empty and DriveR "\\.\F:" the result is just
                    // "(F:)".
                    strRet = "(" + strBuf + ")";
                }

                if (strBufR != string.Empty)
                {
                    strRet += "(" + strBufR + ")";
                }

                return strRet;
            }

            // 型が違う場合はドロップダウンリストにはなにも表示されないように空文字を返す
            return string.Empty;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // One-way converter: nothing is converted back, and null is returned.
            return null;
        }
    }
}
