/*
 * Maps a drive's file-system name to one of three localized format labels, and decides whether a
 * drive is supported. The label list is built lazily on the first read of FormatTypeList and is
 * then shared by both public methods. Both methods scan the list in the same order, using a suffix
 * test against DriveInfo.DriveFormat. Any exception, such as reading DriveFormat on a drive that
 * is not ready or passing a null drive, is swallowed and becomes "-" or false.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Sony.MemoryCardManagementUtility.PSZ.Information
{
    /// <summary>
    /// ドライブのフォーマットを文字列で取得するクラス
    /// </summary>
    class DriveFormatType
    {
        /// <summary>
        /// Stays null until the first read; assigning null through the setter makes the next read
        /// rebuild the list from the message resources.
        /// </summary>
        static List<string> _formatTypeList = null;
        static List<string> FormatTypeList
        {
            get
            {
                // 作ってなければ作る
                if (_formatTypeList == null)
                {
                    _formatTypeList = new List<string>() { PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0002_0008")
                                                         , PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0002_0017")
                                                         , PSZ.Main.Main.SatelliteMessage.GetMessage("NormalMsg_01_0002_0018")
                    };
                    if (_formatTypeList == null || _formatTypeList.Count == 0)
                    {
                        return new List<string>(0);
                    }
                }
                return _formatTypeList;
            }
            // TestCase のためだよ
            set { _formatTypeList = value; }
        }

        /// <summary>
        /// フォーマットタイプを文字列で返す
        /// </summary>
        /// <param name="dInfo"></param>
        /// <returns>見つかったならそれを返す、見つからなかったら[ - ]</returns>
        public static string GetString(DriveInfo dInfo)
        {
            try
            {
                foreach (string formatType in FormatTypeList)
                {
                    // Suffix match, so the first list entry that DriveFormat ends with wins;
                    // GetString and IsSupported always agree because they use this same test in
                    // the same order.
                    if (dInfo.DriveFormat.EndsWith(formatType))
                    {
                        return formatType;
                    }
                }
                return "-";
            }
            catch (Exception)
            {
                return "-";
            }
        }

        /// <summary>
        /// 引数で与えられたドライブが対応しているならTRUEを返す
        /// </summary>
        /// <param name="dInfo"></param>
        /// <returns>対応していればTRUE、非対応ならFALSE、メソッド内で失敗したときもFALSE</returns>
        public static bool IsSupported(DriveInfo dInfo)
        {
            try
            {
                foreach (string formatType in FormatTypeList)
                {
                    if (dInfo.DriveFormat.EndsWith(formatType))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
