/*
 * Holds the format feature's localized strings as static fields, empty until Format.setMessages
 * fills them from the satellite message library. It also holds two brushes for confirmation text
 * and a settable date formatter.
 */
using System.Windows.Media;

namespace Sony.MemoryCardManagementUtility.SxS.Format
{
    /// <summary>
    /// <para>リソースファイルはここに置く。</para>
    /// </summary>
    public static class Messages
    {




        public delegate string DateLongFormatterDelegate(long datetime);
        public static DateLongFormatterDelegate DateLongFormatter;
        /// <summary>
        /// Returns null while DateLongFormatter is unset; Format.setMessages sets it to the
        /// library's date conversion.
        /// </summary>
        public static string GetDateString(long date) => DateLongFormatter != null ? DateLongFormatter(date) : null;

        public static string FormatTitle = string.Empty;
        public static string FormatDescription = string.Empty;

        public static string FullFormatTitle = string.Empty;
        public static string FullFormatUsage = string.Empty;
        public static string QuickFormatTitle = string.Empty;
        public static string QuickFormatUsage = string.Empty;
        public static string FileSystemTitle = string.Empty;
        public static string StartButton = string.Empty;

        public static string FormatFinishedMessage = string.Empty;

        public static string FullFormatConfirmMessage = string.Empty;
        public static string QuickFormatConfirmMessage = string.Empty;
        public static string MultiFullFormatConfirmMessage = string.Empty;
        public static string MultiQuickFormatConfirmMessage = string.Empty;

        public static string CompletelyDeleteAreYouSureMessage = string.Empty;

        public static string StopOtherAppConfirmMessage = string.Empty;

        public static string FormattingMessage = string.Empty;
        public static string MultiFormattingMessage = string.Empty;

        public static Brush ConfirmTopMessageBrush = null;

        /// <summary>
        /// A gray with red, green and blue all at 0x81; ConfirmTopMessageBrush above starts as
        /// null.
        /// </summary>
        public static Brush ConfirmMainMessageBrush = new SolidColorBrush(Color.FromRgb(0x81, 0x81, 0x81));

        public static string MultiFormatTitle = string.Empty;
        public static string MultiFormatDescription = string.Empty;
        /// <summary>
        /// Loaded from the same message key as MultiFormatTitle.
        /// </summary>
        public static string MultiFormatMenuTitle = string.Empty;
        public static string SeriesTitle = string.Empty;
        public static string ModelNameTitle = string.Empty;
        public static string CapacityTitle = string.Empty;
        public static string LatestMediaInfoTitle = string.Empty;
        public static string RegisteredDateTitle = string.Empty;
        public static string RewritingLifeTitle = string.Empty;
        public static string CommentTitle = string.Empty;

        public static string MultiFormatHANNYU_exFAT = string.Empty;

        public static string ReadyErrorMessage = string.Empty;
        public static string NoMediaErrorMessage = string.Empty;
        public static string AllErrorMessage = string.Empty;
        public static string SomeErrorMessage = string.Empty;

        public static string CancelMessage = string.Empty;

        /// <summary>
        /// These three labels also serve as the file system combo items and are removed by value in
        /// Format.UpdateControl, so they must stay distinct from one another.
        /// </summary>
        public static string FAT32Format = string.Empty;
        public static string UDFFormat = string.Empty;
        public static string exFATFormat = string.Empty;

        public static string OK = string.Empty;
        public static string Cancel = string.Empty;
    }
}
