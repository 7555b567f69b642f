/*
 * Shows modal error dialogs through CustomErrorMessageBox and formats the error ID with a template
 * from the satellite resources. Initialize must run first: it loads that template and the OK
 * caption that all CustomErrorMessageBox instances share. Both Show overloads swallow any
 * exception, so a dialog that fails to build or show gives the caller no sign.
 */
using System;
using System.Windows;
using Sony.MemoryCardManagementUtility.Common;
namespace Sony.MemoryCardManagementUtility
{
    /// <summary>
    /// SxSファイルシステム作成エラー画面表示
    /// </summary>
    public static class SxSErrorMessageBox
    {
        /// <summary>
        /// Format template read by FormatErrorId; before Initialize it is null, string.Format then
        /// throws, and Show swallows that exception.
        /// </summary>
        static String ERROR_ID_BASE;
        #region 汎用メソッド

        /// <summary>
        /// メッセージリソースを取得する
        /// </summary>
        private static void GetSatteliteMessage()
        {
            SatelliteLibrary sl = new SatelliteLibrary(SatelliteResource.SxSMmSatelliteResource.ResourceManager, null);
            CustomErrorMessageBox.OKButtonContent = sl.GetMessage("NormalMsg_00_0000_0009");
            ERROR_ID_BASE = sl.GetMessage("ErrorMsg_01_FFFF_0000");
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public static void Initialize()
        {
            //メッセージリソースの取得
            GetSatteliteMessage();
        }
        #endregion

        #region パブリックメソッド
        public static void Show
            (
                string Title,
                string Message,
                string ErrorId
            )
        {
            try
            {

                CustomErrorMessageBox customMessBox = new CustomErrorMessageBox(Title, Message,FormatErrorId(ErrorId));
                customMessBox.ShowDialog();
            }
            catch (Exception)
            {

            }
        }
       
        /// <summary>
        /// A null owner gives an unowned, screen-centered dialog.
        /// </summary>
        public static void Show
            (
                Window Owner,
                string Title,
                string Message,
                string ErrorId

            )
        {
            try
            {

                CustomErrorMessageBox customMessBox = new CustomErrorMessageBox(Owner, Title, Message, FormatErrorId(ErrorId));
                customMessBox.ShowDialog();
            }
            catch (Exception)
            {

            }
        }


        #endregion

        #region プライベートメソッド

        /// <summary>
        /// エラーIDを表示用の書式に成型する
        /// </summary>
        /// <param name="errId"></param>
        /// <returns></returns>
        private static string FormatErrorId(string errId)
        {
            // string.Format puts errId wherever the template has {0}.
            return string.Format(ERROR_ID_BASE, errId);
        }
        #endregion
    }
}
