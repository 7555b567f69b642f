/*
 * Exports the media list to a CSV file chosen in a save dialog, for either the normal list or the
 * backup list. ExportCSV shows the dialog, stores the chosen path in the settings, picks the title
 * and message strings for the list kind, and calls doExport. doExport chooses the column
 * definitions and has DataManagementLib.MakeExportFileData fill a StringBuilder with the file
 * text. It then writes that text to disk. The message and column strings are static fields that
 * are looked up once, when the class is first used. Every failure comes back to ExportCSV as
 * false, and ExportCSV turns it into an error box.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Win32;

using Sony.MemoryCardManagementUtility.SxS.DataManagement;

namespace Sony.MemoryCardManagementUtility.SxS.Main
{
    /// <summary>
    /// Exportに関わるメソッドの宣言
    /// </summary>
    static class MediaInfoExport
    {
        #region 定数
        /// <summary>
        /// Dialog titles and result messages, loaded from the satellite message resources in the
        /// current language; the ForBackup variants replace them when exporting the backup list.
        /// </summary>
        static private string WindowTitle = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_000A");
        static private string WindowTitleForBackup = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_002D");
        static private string SuccessMessage = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_000B");
        static private string SuccessMessageForBackup = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_002F");
        static private string FailedMessage = Main.SatelliteMessage.GetMessage("ErrorMsg_01_0000_0000");
        static private string FailedMessageForBackup = Main.SatelliteMessage.GetMessage("ErrorMsg_01_0000_000B");

        // 列名
        static private string MediaNameTitle    = Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0001");
        static private string ModelNameTitle    = Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0003");
        static private string SeriesTitle       = Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0002");
        static private string CapacityTitle     = Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0004");
        static private string RewritingLifeTitle = Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0008");
        static private string LastUpdateTitle = Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0006");
        static private string LastBackupedTitle = Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_000A");
        static private string CommentTitle = Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0009");
        static private string BackUpPathTitle = Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0011");

        /// <summary>
        /// Error codes passed with the failure message to SxSErrorMessageBox, one for each list
        /// kind.
        /// </summary>
        static private string ID_FailedMessage = "3001";
        static private string ID_FailedMessageForBackup = "3100";

        /// <summary>
        /// FilterExplain is the text the dialog shows for the "*.csv" pattern; DefaultFileExt is
        /// added by the dialog when the user types a name without an extension.
        /// </summary>
        static private string FilterExplain = "CSV";
        static private string DefaultFileName = "MediaInfo";
        static private string DefaultFileNameForBackup = "BackupMediaInfo";
        static private string DefaultFileExt = ".csv";

        /// <summary>
        /// Chooses which list is exported, and with it the strings, the dialog owner and whether a
        /// success box is shown.
        /// </summary>
        public enum ExportData
        {
            Normal,
            Backup
        }
        #endregion

        #region private メソッド
        #region ファイル作成

        /// <summary>
        /// Adapts SatelliteMessage.GetDateString to the callback that MakeExportFileData takes for
        /// turning stored date values into text.
        /// </summary>
        private static string dateTimeBinaryToString(long dateTimeBinary)
        {
            return Main.SatelliteMessage.GetDateString(dateTimeBinary);
        }

        /// <summary>
        /// Exportで参照した最後のパスを取得
        /// </summary>
        /// <returns>ファイルパス</returns>
        static private string loadOldPath()
        {
            // When no export path has been saved yet, the default "MediaInfo" is returned, so the
            // dialog opens with that bare name instead of a full path.
            return SxSSettingManager.GetExportFilePath(DefaultFileName);
        }
        /// <summary>
        /// Exportで参照した最後のパスを保管
        /// </summary>
        /// <param name="path">ファイルパス</param>
        static private void saveNewPath(string path)
        {
            // ファイルパスの保存
            SxSSettingManager.SetExportFilePath(path);
        }
        /// <summary>
        /// Export処理
        /// </summary>
        static private bool doExport(string savePath, ExportData Type = ExportData.Normal)
        {
            StringBuilder exportData = new StringBuilder();
            bool result = false;

            try
            {
                // メディアリストの情報を取り出す
                IEnumerable<ExportDataColumn> dataProvider;

                // The backup flag given to MakeExportFileData below is what tells the two kinds
                // apart; both branches list the same columns in the same order.
                if (Type == ExportData.Backup)
                {
                    // バックアップ用定義を取得する
                    dataProvider = new ExportDataColumn[]
                    {
                        new ExportDataColumn(ExportDataColumn.ColumnTypes.MediaName, MediaInfoExport.MediaNameTitle),
                        new ExportDataColumn(ExportDataColumn.ColumnTypes.ModelName, MediaInfoExport.ModelNameTitle),
                        new ExportDataColumn(ExportDataColumn.ColumnTypes.Series, MediaInfoExport.SeriesTitle),
                        new ExportDataColumn(ExportDataColumn.ColumnTypes.RewritingLife, RewritingLifeTitle),
                        new ExportDataColumn(ExportDataColumn.ColumnTypes.LastUpdate, LastUpdateTitle),
                        new ExportDataColumn(ExportDataColumn.ColumnTypes.LastBackuped, LastBackupedTitle),
                        new ExportDataColumn(ExportDataColumn.ColumnTypes.BackUpPath, BackUpPathTitle),
                        new ExportDataColumn(ExportDataColumn.ColumnTypes.OnlyName, null),    
                        // 最終列以外は入れ替え可能なこと
                        new ExportDataColumn(ExportDataColumn.ColumnTypes.BoundToEND, CommentTitle)
                    };
                }
                else
                {
                    dataProvider = new ExportDataColumn[]
                    {
                        new ExportDataColumn(ExportDataColumn.ColumnTypes.MediaName, MediaInfoExport.MediaNameTitle),
                        new ExportDataColumn(ExportDataColumn.ColumnTypes.ModelName, MediaInfoExport.ModelNameTitle),
                        new ExportDataColumn(ExportDataColumn.ColumnTypes.Series, MediaInfoExport.SeriesTitle),
                        new ExportDataColumn(ExportDataColumn.ColumnTypes.RewritingLife, RewritingLifeTitle),
                        new ExportDataColumn(ExportDataColumn.ColumnTypes.LastUpdate, LastUpdateTitle),
                        new ExportDataColumn(ExportDataColumn.ColumnTypes.LastBackuped, LastBackupedTitle),
                        new ExportDataColumn(ExportDataColumn.ColumnTypes.BackUpPath, BackUpPathTitle),
                        new ExportDataColumn(ExportDataColumn.ColumnTypes.OnlyName, null),
                        // 最終列以外は入れ替え可能なこと
                        new ExportDataColumn(ExportDataColumn.ColumnTypes.BoundToEND, CommentTitle)
                    };
                }

                // The callback formats the date columns, and the last argument selects backup
                // data. On false nothing is written and the existing file is left untouched.
                if (!DataManagementLib.MakeExportFileData(ref exportData, dataProvider, dateTimeBinaryToString, Type == ExportData.Backup))
                {
                    SxSDebugLog.WriteLine("[MediaInfoExport] fail to make export file data");
                    return false;
                }

                // 出力用のファイル準備
                using (FileStream fs = new FileStream(savePath, System.IO.FileMode.Create))
                {
                    // Encoding.UTF8 makes the writer put a byte order mark at the start of the
                    // file. FileMode.Create above replaces any file already at the path.
                    StreamWriter writer = new StreamWriter(fs, System.Text.Encoding.UTF8);
                    writer.WriteLine(exportData.ToString());
                    // Flush moves the writer's buffered text into the stream before the using
                    // block closes that stream; without it the file could be left empty or cut
                    // short.
                    writer.Flush();

                    // result becomes true only after the flush succeeds, so any exception above,
                    // from the builder, the path or the disk, leaves it false.
                    result = true;
                }
            }
            catch (System.Exception)
            {
            }

            return result;
        }
        #endregion
        #endregion

        #region public
        /// <summary>
        /// The dialog, saving the path and the export all run synchronously on the calling thread.
        /// The method returns true only when a file was written, and false when the dialog is
        /// cancelled or the export fails.
        /// </summary>
        public static bool ExportCSV(MediaInfoExport.ExportData Type = MediaInfoExport.ExportData.Normal)
        {
            SaveFileDialog dialog = new SaveFileDialog();

            // 通常一覧とバックアップ一覧で初期文字反映
            if (Type == MediaInfoExport.ExportData.Normal)
            {
                // Normal exports reopen at the last saved path; backup exports always start from
                // the fixed name "BackupMediaInfo".
                dialog.FileName = loadOldPath();
            }
            else
            {
                dialog.FileName = DefaultFileNameForBackup;
            }
            dialog.DefaultExt = DefaultFileExt;
            dialog.Filter = FilterExplain + "|*.csv";

            // The file dialog can change the process's current directory while the user browses.
            // It is saved here and restored right after, so that relative paths used elsewhere
            // keep working.
            string currendDir = Environment.CurrentDirectory;
            bool? result = true;
            if (Type == MediaInfoExport.ExportData.Normal)
            {
                result = dialog.ShowDialog();
            }
            else
            {
                // Backup exports are owned by the main window, so the dialog stays on top of it;
                // normal exports use the default owner.
                result = dialog.ShowDialog(Application.Current.MainWindow);
            }
            Environment.CurrentDirectory = currendDir;

            // A null or false dialog result means the user cancelled; it returns false without any
            // message box.
            if (!result.GetValueOrDefault())
            {
                return false;
            }

            // Both list kinds write the chosen path to the same setting. The next normal export
            // then opens there, even if the path came from a backup export.
            string savePath = dialog.FileName;

            if (Type == MediaInfoExport.ExportData.Normal)
            {
                // ファイルパスの保存
                saveNewPath(savePath);
            }
            else
            {
                // ファイルパスの保存
                saveNewPath(savePath);
            }

            string title;
            string successMessage;
            string failedMessage;
            string failedMessageID;

            if (Type == ExportData.Normal)
            {
                title = WindowTitle;
                successMessage = SuccessMessage;
                failedMessage = FailedMessage;
                failedMessageID = ID_FailedMessage;
            }
            else
            {
                title = WindowTitleForBackup;
                successMessage = SuccessMessageForBackup;
                failedMessage = FailedMessageForBackup;
                failedMessageID = ID_FailedMessageForBackup;
            }

            // Export処理
            if (doExport(savePath, Type))
            {
                /// Export成功 ダイアログ表示
                if (Type == ExportData.Normal)
                {
                    SxSMessageBox.Show(title,
                    successMessage,
                    SxSMessageBox.SxSMessageBoxButton.OK,
                    SxSMessageBox.SxSMessageIcon.Info);
                }

                return true;
            }
            else
            {
                /// Export失敗 ダイアログ表示
                SxSErrorMessageBox.Show(title, failedMessage, failedMessageID);

                return false;
            }
        }
        #endregion
    }
}
