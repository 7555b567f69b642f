/*
 * Holds the user-visible strings for the backup screens as writable static fields, plus helpers
 * for dates and quoted line lists. Because the fields are public and mutable, they can be replaced
 * at run time. The date formatter likewise starts unset and is assigned later. Some strings, such
 * as BackUpFailedMessage, are used as string.Format templates by callers.
 */
using System;
using System.Linq;

namespace Sony.MemoryCardManagementUtility.SxS.BackUp
{
    /// <summary>
    /// アプリケーションで必要なメッセージのテーブル。
    /// メソッドラッパーが必要なメッセージはラッパーも作る。
    /// もちろん、表示言語切替についてはラッパーに実装する。
    /// </summary>
    static class MessageTable
    {
        // window title

        public static string ApplicationTitle = @"***";
        // main
        public static string BackUpTitle = @"***";
        public static string BackUpDescription = @"***";
        public static string BackUpDestination = @"***";
        public static string IsVerifyNeeded = @"***";
        public static string ReferDir = @"***";
        public static string StartButton = @"***";

        public static string CreationDate = @"***";
        public static string TotalSize = @"***";

        public static string BackUpConfirmMessage = @"***";
        public static string BackUpFinishedMessage = @"***";
        public static string BackUpFailedMessage = @"***";
        public static string DateFormat = @"";
        public static string InfoSearching = @"***";
        public static string InfoNotFound = @"***";
        public static string Cancel = @"***";

        public static string BackUpDestination0 = @"***";
        public static string BackUpDestination1 = @"***";
        public static string BackUpDestination2 = @"***";
        public static string VerifyFinishedMessage = @"***";
        public static string SamePathError = @"***";
        public static string PathDependencyError = @"***";
        public static string BadPathError = @"***";
        public static string TooLongPathError = @"***";
        public static string NotEnoughDiskError = @"***";
        public static string NoDestinationError = @"***";
        public static string BackUpCancelMessage = @"***";
        public static string NothingToDo = @"***";

        public delegate string DateTimeFormatterDelegate(DateTime datetime);
        /// <summary>
        /// Replaced after ResourceManager is ready
        /// </summary>
        public static DateTimeFormatterDelegate DateTimeFormatter;

        /// <summary>
        /// Delegates to DateTimeFormatter once one is assigned. Before that it returns null, so
        /// callers must cope with a missing date string.
        /// </summary>
        public static string GetDateString(DateTime date)
        {
            if (DateTimeFormatter != null)
            {
                return DateTimeFormatter(date);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 各行の頭と末尾に""をつける。""はなくてもよい。
        /// </summary>
        /// <param name="lines">対象</param>
        /// <returns>結合済み文字列</returns>
        public static string DoubleQuotedLines(System.Collections.Generic.IEnumerable<string> lines)
        {
            // For the lines C:\x and D:\y the result is "C:\x" and "D:\y" joined by a newline. An
            // empty input gives an empty string.
            var quotedLines = lines.Select(line => @"""" + line + @"""");
            return string.Join("\n", quotedLines);
        }
    }
}
