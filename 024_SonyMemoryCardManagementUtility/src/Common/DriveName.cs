/*
 * Cuts a drive path down to its letter and colon, for example "E:". Paths starting with a
 * backslash lose their first four characters as a prefix first. Empty input returns empty, and
 * null throws from the indexer.
 */
using System;

namespace Sony.MemoryCardManagementUtility.Common
{
    /// <summary>
    /// ドライブ名を変更するクラス
    /// </summary>
    public class DriveName
    {
        public static string Normalize(string drive)
        {
            if (drive == "")
            {
                return "";
            }

            int index;
            if (drive[0] == '\\')
            {
                // 先頭4文字の接頭辞を除き、ドライブ文字から:までを返す
                index = drive.IndexOf(':');
                if(index == -1)
                {
                    throw new ArgumentException();
                }
                // For "\\.\E:\" the colon is at index 5, so Substring(4, 2) gives "E:".
                return drive.Substring(4, index + 1 - 4);
            }
            else
            {
                // 先頭から:までを返す
                index = drive.IndexOf(":");
                if (index == -1)
                {
                    throw new ArgumentException();
                }
                // "E:\DCIM" gives "E:"; input without a colon throws ArgumentException.
                return drive.Substring(0, index + 1);
            }
        }

        public static string ToDriveInfoStyle(string path)
        {
            // Normalizing first removes any folder part before Path.GetPathRoot sees the text.
            return System.IO.Path.GetPathRoot(DriveName.Normalize(path));
        }
    }
}
