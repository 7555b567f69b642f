/*
 * Exports the media list to a CSV file the user picks, either in Normal mode from the menu or in
 * Backup mode. ExportCSV shows a save dialog seeded with the last saved path or the backup default
 * name and stores the chosen path. It then calls doExport, which asks DataManagementLib to build
 * the CSV text from a fixed column list and writes that text as UTF-8. All message texts are
 * loaded from SatelliteMessage once, when the class is first used, and the error box also receives
 * a numeric ID that differs by mode.
 */
using Sony.MemoryCardManagementUtility.ProUI;
using Sony.MemoryCardManagementUtility.PSZ.DataManagement;
using System;
using System.Text;
using System.IO;

namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
  internal static class MediaInfoExport
  {
    /// <summary>
    /// Normal shows a success box after writing; Backup writes silently on success and sets the
    /// main window as the dialog's owner.
    /// </summary>
    public enum ExportData
    {
      Normal,
      Backup
    }

    #region string message

    static string WindowTitle = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_000A");
    static string WindowTitleForBackup = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_002D");
    static string SuccessMessage = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_000B");
    static string SuccessMessageForBackup = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_002F");

    static string FailedMessage = Main.SatelliteMessage.GetMessage("ErrorMsg_01_0000_0000");
    static string FailedMessageForBackup = Main.SatelliteMessage.GetMessage("ErrorMsg_01_0000_000B");

    static string MediaNameTitle = Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0001");
    static string ModelNameTitle = Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0003");
    static string SeriesTitle = Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0002");
    static string RaidModeTitle = Main.SatelliteMessage.GetMessage("NormalMsg_01_0100_000C");
    static string CapacityTitle = Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0004");
    static string LastUpdateTitle = Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0006");
    static string DiskStateTitle = Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0012");
    static string CommentTitle = Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0009");

    #endregion string message


    /// <summary>
    /// Returns true only after the file has been written. A cancelled dialog returns false, and a
    /// failed write returns false after showing an error box.
    /// </summary>
    public static bool ExportCSV(ExportData Type = ExportData.Normal)
    {
      Microsoft.Win32.SaveFileDialog fileDialog = new Microsoft.Win32.SaveFileDialog();

      if (Type == ExportData.Normal)
      {
        fileDialog.FileName = loadOldPath();
      }
      else
      {
        fileDialog.FileName = DefaultFileNameForBackup;
      }
      fileDialog.DefaultExt = DefaultFileExt;
      fileDialog.Filter = FilterExplain + "|*.csv";

      // The directory is saved here and restored after the dialog, so any change the dialog makes
      // to the process's current directory does not affect later relative paths.
      string currentDir = System.Environment.CurrentDirectory;

      bool? returnVal = true;

      if ((Type == ExportData.Normal))
      {
        returnVal = fileDialog.ShowDialog();
      }
      else
      {
        returnVal = fileDialog.ShowDialog(System.Windows.Application.Current.MainWindow);
      }

      System.Environment.CurrentDirectory = currentDir;

      // ShowDialog returns false or null when the user cancels; in both cases the method ends here
      // without writing.
      if (returnVal != true)
      {
        return false;
      }

      string file = fileDialog.FileName;

      // The chosen path is stored in both modes, but only Normal reads it back as its next default
      // file name.
      if (Type == ExportData.Normal)
      {
        saveNewPath(file);
      }
      else
      {
        saveNewPath(file);
      }

      string caption = null;
      string comp_message = null;
      string error_message = null;
      string id_message = null;
      if (Type == ExportData.Normal)
      {
        caption = WindowTitle;
        comp_message = SuccessMessage;
        error_message = FailedMessage;
        id_message = ID_FailedMessage;
      }
      else
      {
        caption = WindowTitleForBackup;
        comp_message = SuccessMessageForBackup;
        error_message = FailedMessageForBackup;
        id_message = ID_FailedMessageForBackup;
      }

      // In Backup mode a successful export returns true without any message.
      if (doExport(file, Type))
      {
        if (Type == ExportData.Normal)
        {
          SxSMessageBox.Show(
              caption, comp_message,
              SxSMessageBox.SxSMessageBoxButton.OK, SxSMessageBox.SxSMessageIcon.Information);
        }
        return true;
      }
      else
      {
        SxSErrorMessageBox.Show(
          caption, error_message, id_message);

        return false;
      }
    }

    #region string param

    /// <summary>
    /// These codes are shown in the error box together with the failure text, one for each mode.
    /// </summary>
    static string ID_FailedMessage = "3001";
    static string ID_FailedMessageForBackup = "3100";
    static string FilterExplain = "CSV";
    static string DefaultFileName = "DiskInfo";
    static string DefaultFileNameForBackup = "BackupDiskInfo";
    static string DefaultFileExt = ".csv";

    #endregion

    /// <summary>
    /// Passed to MakeExportFileData as the function that turns stored binary date values into
    /// display text.
    /// </summary>
    private static string dateTimeBinaryToString(long dateTimeBinary)
    {
        return Main.SatelliteMessage.GetDateString(dateTimeBinary);
    }

    #region util

    private static string loadOldPath()
    {
      return PSZSettingManager.GetExportFilePath(DefaultFileName);
    }

    private static void saveNewPath(string path)
    {
      PSZSettingManager.SetExportFilePath(path);
    }

    /// <summary>
    /// The column order here is the CSV column order, with header texts taken from the title
    /// strings above. Returns false if building the text fails or if creating or writing the file
    /// throws, for example when the target file is open in another program.
    /// </summary>
    private static bool doExport(string savePath, ExportData Type = ExportData.Normal)
    {
      StringBuilder csv = new StringBuilder();

      bool ret = false;
      try
      {
        ExportDataColumn[] Columns = new ExportDataColumn[] { 
                new ExportDataColumn(ExportDataColumn.ColumnTypes.MediaName, MediaNameTitle),
                new ExportDataColumn(ExportDataColumn.ColumnTypes.ModelName, ModelNameTitle),
                new ExportDataColumn(ExportDataColumn.ColumnTypes.Series, SeriesTitle),
                new ExportDataColumn(ExportDataColumn.ColumnTypes.RaidMode, RaidModeTitle),
                new ExportDataColumn(ExportDataColumn.ColumnTypes.DiskState, DiskStateTitle),
                new ExportDataColumn(ExportDataColumn.ColumnTypes.LastUpdate, LastUpdateTitle),
                new ExportDataColumn(ExportDataColumn.ColumnTypes.Empty, null), // copy番号の前に空白を入れる
                new ExportDataColumn(ExportDataColumn.ColumnTypes.Comment, CommentTitle), 
            };

        // csv is filled in place through ref; nothing is written when building fails, so an
        // existing target file is left untouched.
        if (!DataManagementLib.MakeExportFileData(ref csv, Columns, dateTimeBinaryToString))
        {
          SxSDebugLog.WriteLine("[MediaInfoExport] fail to make export file data");
          return false;
        }

        // FileMode.Create truncates an existing file, so a new export replaces its earlier
        // contents.
        using (FileStream fs = new FileStream(savePath, FileMode.Create))
        {
          // BOM付きUTF-8で保存（Excelでそのまま読めるようにする）
          var sw = new StreamWriter(fs, Encoding.UTF8);
          sw.WriteLine(csv.ToString());
          // Flushed explicitly so that the text reaches the file stream before the using block
          // closes it.
          sw.Flush();

          ret = true;
        }
      }
      catch (System.Exception)
      {
      }

      return ret;
    }

    #endregion
  }
}
