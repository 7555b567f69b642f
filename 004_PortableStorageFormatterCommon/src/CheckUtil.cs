/*
 * Input checks used before formatting: whether a value parses as a disk number, whether a volume
 * label uses only permitted characters and fits the length limit for a file system, and whether a
 * disk size is within the 2 TB cap. Each method is static, keeps no state and returns true when
 * the input passes.
 */
using PortableStorageFormatter.Common;
using System;
using System.Text.RegularExpressions;

namespace PortableStorageFormatter.Common
{
    /// <summary>
    /// 入力値の判定を行うクラスです。
    /// </summary>
    public static class CheckUtil
    {

        /// <summary>
        /// ディスク番号であるかチェックを行います。
        /// </summary>
        /// <param name="value">チェックを行う入力値</param>
        /// <returns>checkResult　true：正常、false：異常</returns>
        public static bool isSelectedDisk(string value)
        {
            //判定結果格納
            bool checkResult = false;
            // int.TryParse with default styles accepts a sign and surrounding whitespace, so "-1"
            // and " 2 " pass, while null, "" and "2a" fail.
            int convertResult;

            //数値に変換できるかどうか確認
            if (int.TryParse(value, out convertResult))
            {
                //正常を戻り値に設定
                checkResult = true;
            }
            //判定結果を返却
            return checkResult;
        }
        /// <summary>
        /// パラメータの文字列に使用不可文字が含まれていないかチェックする。
        /// </summary>
        /// <param name="targetString">チェック対象の文字列</param>
        /// <returns>True 使用可能文字 / False 使用文字エラー</returns>
        public static bool CheckContainsChar(String targetString)
        {
            // A null or empty label is accepted without running the pattern.
            if (String.IsNullOrEmpty(targetString))
            {
                return true;
            }
            // Permitted characters are ASCII letters, digits, space and the symbols
            // ^!#$%&'()~{}@`_- listed in the class; any other character, including non-ASCII,
            // fails the match.
            var match = Regex.Match(targetString, @"^[a-zA-Z0-9 ^!#$%&'()~{}@`_-]+$");
            return match.Success ? true : false;
        }

        /// <summary>
        /// パラメータが文字長の条件を満たしているかチェックする。
        /// </summary>
        /// <param name="fileSystem">ファイルシステム</param>
        /// <param name="targetString">チェック対象の文字列</param>
        /// <returns>True 文字長OK / False 文字長範囲外</returns>
        public static bool CheckLengthChar(FileSystemTypes fileSystem, String targetString)
        {
            // NTFS labels may have up to 32 characters; FAT32 and exFAT fall to the default of 11,
            // so a 12-character label fails for FAT32 but passes for NTFS.
            var limitlength = fileSystem switch
            {
                FileSystemTypes.NTFS => 32,
                _ => 11,
            };
            // targetString must not be null here, since its Length is read directly.
            return targetString.Length <= limitlength;
        }
        /// <summary>
        /// ディスクサイズが最大サイズであるかチェックを行います。
        /// </summary>
        /// <param name="diskSize">チェックを行うディスクサイズ</param>
        /// <returns>最大サイズであればtrue、それ以外はfalseを返却する。</returns>
        public static bool CheckDiskSize(ulong diskSize)
        {
            //ファイルシステムの最大容量（2TB）と現在のディスクのサイズを判定
            return 2199023255552 >= diskSize;
        }
    }
}
