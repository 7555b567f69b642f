/*
 * Holds the singleton core of the drive checker: its message text fields, the volatile instance,
 * the message-queue event, a lock-guarded proxy to the main window's drive-check lock flag, and
 * the setup entry point. The private constructor attaches EventMessgaQueue.HandleMediaEventMessage
 * to msgQueueEvent, sets the priority to PSZ and loads the message strings, so all of these are
 * ready once Instance first returns.
 */
using System.Management;
using System.Windows;
using System.Windows.Forms;

using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;

namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
    /// <summary>
    /// ドライブ判別、登録を行う静的クラス。
    /// </summary>
    public sealed partial class DriveChecker : AbstractDriveCheck
    {
        /// <summary>新規登録確認メッセージ</summary>
        private string DIALOG_CONFIRM_MSG_NEW_REGIST_PSZ;
        /// <summary>編集失敗メッセージ</summary>
        private string ERR_MSG_FAIL_TO_EDIT;
        /// <summary>アプリケーションタイトル</summary>
        private string APPLICATION_TITLE;
        /// <summary>寿命低下警告メッセージ</summary>
        private string DIALOG_MSG_LOWER_LIFETIME_WARNING_NUM_2;
        /// <summary>寿命到達メッセージ</summary>
        private string MSG_LIFETIME_IS_LIMIT_2;

        /// <summary>シングルトンのインスタンス</summary>
        private static volatile DriveChecker instance;

        /// <summary>
        /// Started asynchronously after a media event has been queued; its handler is attached in
        /// the constructor.
        /// </summary>
        private event AddMessageQueueEventHandler msgQueueEvent;

        /// <summary>
        /// ドライブチェックのロック状態
        /// </summary>
        public static bool Locked
        {
            get
            {
                // Reads and writes both go through syncRoot, the same lock the Instance getter
                // uses.
                lock (syncRoot)
                {
                    return MainWindow.DriveCheckState.Locked;
                }
            }
            set
            {
                lock (syncRoot)
                {
                    MainWindow.DriveCheckState.Locked = value;
                }
            }
        }

        /// <summary>
        /// メインウィンドウのインスタンスを設定
        /// </summary>
        /// <param name="Main">メインウィンドウ</param>
        public static void Initialize(Main Main)
        {
            // Must run before Check or CheckPhysic, which use this window without a null test;
            // ReCheck returns early while it is unset.
            MediaMainInstanse = Main;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private DriveChecker()
        {
            msgQueueEvent += new AddMessageQueueEventHandler(EventMessgaQueue.HandleMediaEventMessage);
            State = AbstractDriveCheck.Priority.PSZ;
            GetSatteliteMessage();
        }

        /// <summary>
        /// デバイスIDとドライブレターの組
        /// </summary>
        private struct DeviceInfo
        {
            public string DeviceID;
            public string DriveLatter;

            public DeviceInfo(string deviceID, string driveLatter)
            {
                DeviceID = deviceID;
                DriveLatter = driveLatter;
            }
        }
    }
}
