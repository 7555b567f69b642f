/*
 * Builds the menu item that saves the list as CSV, loading its header text from SatelliteMessage
 * once in the constructor and wiring its click to a Normal-mode export.
 */
using Sony.MemoryCardManagementUtility.ProUI;


namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
  class MediaMainMenuItemFactory
  {

    private string
       MENUITEM_EXPORT_LIST;


    private void GetSatteliteMessage()
    {
      // メニュー
      MENUITEM_EXPORT_LIST = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0012");
    }


    public MediaMainMenuItemFactory()
    {
      GetSatteliteMessage();
    }

    public NormalMenuItem CreateExportCSVMenuItem()
    {
      // 一覧をCSVに保存
      NormalMenuItem exportCSV_menuItem = new NormalMenuItem()
      {
        Header = MENUITEM_EXPORT_LIST
      };

      // The export's result is ignored here because ExportCSV shows its own success or error
      // message.
      exportCSV_menuItem.Click += (sender, e) =>
      {
        MediaInfoExport.ExportCSV(MediaInfoExport.ExportData.Normal);
        return;
      };

      return exportCSV_menuItem;
    }
  }
}
