/*
 * Gives static entry points for the message dialog. Initilize loads the OK and Cancel captions
 * into CustomMessageBox's shared static fields, and each Show overload builds a CustomMessageBox
 * and runs it modally. The enums choose the icon and button layout, and their aliases map every
 * accepted name onto NONE, WARNING or ERROR and the four button layouts. Each Show returns the
 * dialog result, or false when building or showing throws, so a failure reads the same as a
 * cancel. NewCustomMessageBox returns an unshown box, or null on failure, for callers that show it
 * themselves.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Sony.MemoryCardManagementUtility.Common;
namespace Sony.MemoryCardManagementUtility
{
    /// <summary>
    /// SxSファイルシステム作成エラー画面表示
    /// </summary>
    /// <remarks>
    /// 画面の種類(子画面用、親画面用)、ボタン状態(OK、ｷｬﾝｾﾙ)、アイコン等パラメータの条件により
    /// 表示する条件が異なる。
    /// 画面表示の処理の流れ
    /// 初期処理実行
    /// 　↓
    /// Show()実行
    /// </remarks>
    public static class SxSMessageBox
    {
        #region 定数
        /// <summary>
        /// Only NONE, WARNING and ERROR are distinct values; CustomMessageBox.SetIcon handles
        /// exactly these three.
        /// </summary>
        public enum SxSMessageIcon
        {//アイコンの表示の有無
            NONE,
            WARNING,
            ERROR,
            // Names the other parts call; no box shows an icon for information or questions.
            None = NONE,
            Undefined = NONE,
            Information = NONE,
            Info = NONE,
            Question = NONE,
            QUESTION = NONE,
            Warning = WARNING,
            Error = ERROR,
        }

        public enum SxSMessageBoxButton
        {//ボタンの表示の有無
            NONE,
            OK,
            CANCEL,
            /// <summary>
            /// SetButton matches no case for BOTH, so the pair keeps the layout and handlers
            /// defined in the XAML.
            /// </summary>
            BOTH,
            // Names the other parts call: one OK button, or the OK/Cancel pair.
            One = OK,
            Two = BOTH,
            Common = BOTH,
            OKCancel = BOTH,
            PlainOkCancel = BOTH,
            /// <summary>
            /// YesNo shows the same pair with the shared OK and Cancel captions unless custom
            /// captions are passed.
            /// </summary>
            YesNo = BOTH,
        }
        #endregion

        #region 初期処理
        /// <summary>
        /// Must run before any box loads; otherwise the buttons show the String.Empty defaults.
        /// </summary>
        public static void Initilize()
        {
            GetSatteliteMessage();
        }

        private static void GetSatteliteMessage()
        {
            SatelliteLibrary sl = new SatelliteLibrary(SatelliteResource.SxSMmSatelliteResource.ResourceManager, null);
            CustomMessageBox.OKButtonContent = sl.GetMessage("NormalMsg_00_0000_0009");
            CustomMessageBox.CancelButtonContent = sl.GetMessage("NormalMsg_00_0000_000A");
        }
        #endregion

        #region Show処理

        #region 同期

        #region 所有ウィンドウ無しVer

        /// <summary>
        /// パラメータで渡された情報を元に、メッセージを表示し、ボタンの表示を行う。
        /// </summary>
        /// <param name="Message"></param>
        /// <param name="Button"></param>
        /// <param name="Icon"></param>
        /// <param name="Title"></param>
        public static bool? Show(string Title, string Message, SxSMessageBoxButton Button, SxSMessageIcon Icon)
        {
            try
            {
                CustomMessageBox customMessBox = new CustomMessageBox(Title, Message, Button, Icon);
                // ShowDialog blocks until the box closes: true from the left or single OK button,
                // false from the right or cancel button.
                return customMessBox.ShowDialog();
            }
            catch (Exception)
            {
                // A construction or show failure returns false, the same value as a cancel.
                return false;
            }
        }

        /// <summary>
        /// パラメータで渡された情報を元に、メッセージを表示し、ボタンの表示を行う。尚、所有ウィンドウを指定出来るコンストラクタ
        /// </summary>
        /// <param name="Owner"></param>
        /// <param name="Message"></param>
        /// <param name="Button"></param>
        /// <param name="Icon"></param>
        /// <param name="Title"></param>
        public static bool? Show(Window Owner, string Title, string Message, SxSMessageBoxButton Button, SxSMessageIcon Icon)
        {
            try
            {
                CustomMessageBox customMessBox = new CustomMessageBox(Owner, Title, Message, Button, Icon);
                return customMessBox.ShowDialog();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// パラメータで渡された情報を元に、メッセージを表示し、ボタンの表示を行う。尚、所有ウィンドウを指定出来ると最前面表示有無を指定できるコンストラクタ
        /// </summary>
        /// <param name="Owner"></param>
        /// <param name="Message"></param>
        /// <param name="Button"></param>
        /// <param name="Icon"></param>
        /// <param name="Title"></param>
        public static bool? Show(Window Owner, string Title, string Message, SxSMessageBoxButton Button, SxSMessageIcon Icon, bool IsTopMost)
        {
            try
            {
                // Topmost is set by the object initializer after the constructor has run and
                // before the dialog is shown.
                CustomMessageBox customMessBox = new CustomMessageBox(Owner, Title, Message, Button, Icon)
                {
                    Topmost = IsTopMost
                };
                return customMessBox.ShowDialog();
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion 所有ウィンドウ無しVer

        #region ウィンドウボタン表示文字列入りVer

        /// <summary>
        /// パラメータで渡された情報を元に、メッセージを表示し、ボタンの表示を行う。
        /// </summary>
        /// <param name="Title"></param>
        /// <param name="TopMessage"></param>
        /// <param name="Message"></param>
        /// <param name="Button"></param>
        /// <param name="Icon"></param>
        /// <param name="LeftButtonMessage"></param>
        /// <param name="RightButtonMessage"></param>
        /// <param name="topMessageBrush"></param>
        /// <param name="messageBrush"></param>
        public static bool? Show(string Title, string TopMessage, string Message, SxSMessageBoxButton Button, SxSMessageIcon Icon,
            string LeftButtonMessage = null, string RightButtonMessage = null, Brush topMessageBrush = null, Brush messageBrush = null)
        {
            try
            {
                // Null captions and brushes fall back to the shared captions and XAML colors; a
                // null TopMessage hides the top line.
                CustomMessageBox customMessBox = new CustomMessageBox(Title, TopMessage, Message, Button, Icon, LeftButtonMessage, RightButtonMessage, topMessageBrush, messageBrush);
                return customMessBox.ShowDialog();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// パラメータで渡された情報を元に、メッセージを表示し、ボタンの表示を行う。
        /// </summary>
        /// <param name="Owner"></param>
        /// <param name="Message"></param>
        /// <param name="Button"></param>
        /// <param name="Icon"></param>
        /// <param name="Title"></param>
        /// <param name="TopMessage"></param>
        /// <param name="LeftButtonMessage"></param>
        /// <param name="RightButtonMessage"></param>
        /// <param name="TopMessageBrush"></param>
        /// <param name="MessageBrush"></param>
        public static bool? Show(Window Owner, string Title, string TopMessage, string Message, SxSMessageBoxButton Button, SxSMessageIcon Icon,
            string LeftButtonMessage = null, string RightButtonMessage = null, Brush TopMessageBrush = null, Brush MessageBrush = null)
        {
            try
            {
                // Passes the owner through the longest CustomMessageBox constructor, so a null
                // owner keeps the main window as owner and only centers on screen.
                CustomMessageBox customMessBox = new CustomMessageBox(Owner, Title, TopMessage, Message, Button, Icon, LeftButtonMessage, RightButtonMessage, TopMessageBrush, MessageBrush);

                return customMessBox.ShowDialog();
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion ウィンドウボタン表示文字列入りVer

        #endregion 同期

        #region 非同期

        #region 所有ウィンドウ無しVer

        /// <summary>
        /// パラメータで渡された情報を元に、メッセージボックスのインスタンスを生成する。
        /// </summary>
        /// <param name="Message"></param>
        /// <param name="Button"></param>
        /// <param name="Icon"></param>
        /// <param name="Title"></param>
        public static CustomMessageBox NewCustomMessageBox(string Title, string Message, SxSMessageBoxButton Button, SxSMessageIcon Icon)
        {
            // The caller must show the returned box itself; null means construction threw.
            try
            {
                CustomMessageBox customMessBox = new CustomMessageBox(Title, Message, Button, Icon);
                return customMessBox;
            }
            catch
            {
                return null;
            }
        }
        #endregion 所有ウィンドウ無しVer

        #endregion 非同期

        #endregion show処理
    }

}
