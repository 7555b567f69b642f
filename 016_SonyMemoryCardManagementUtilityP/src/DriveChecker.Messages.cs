/*
 * Loads the text for the dialog and error fields from Main.SatelliteMessage by message key; the
 * constructor calls it once, so the strings stay fixed for the singleton's lifetime.
 */
namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
    partial class DriveChecker
    {
        #region 内部メソッド

        /// <summary>
        /// メッセージを設定
        /// </summary>
        private void GetSatteliteMessage()
        {
            DIALOG_CONFIRM_MSG_NEW_REGIST_PSZ = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_001D");
            ERR_MSG_FAIL_TO_EDIT = Main.SatelliteMessage.GetMessage("ErrorMsg_01_0000_0005");
            APPLICATION_TITLE = Main.SatelliteMessage.GetMessage("NormalMsg_00_0000_0000");
            DIALOG_MSG_LOWER_LIFETIME_WARNING_NUM_2 = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0048");
            MSG_LIFETIME_IS_LIMIT_2 = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0047");
        }

        #endregion
    }
}
