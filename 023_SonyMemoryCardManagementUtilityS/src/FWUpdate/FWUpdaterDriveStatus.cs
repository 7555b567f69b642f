/*
 * Holds one drive's probe result as four independent flags, all false by default, and derives from
 * them whether that drive is ready for a firmware update.
 */
namespace Sony.MemoryCardManagementUtility.SxS.Main.FWUpdate
{
    /// <summary>
    /// FWUpdaterで使用するドライブレターのステータスを格納します
    /// </summary>
    public class FWUpdaterDriveStatus
    {
        #region プロパティ(KEY)

        /// <summary>
        /// 有効なドライブ
        /// </summary>
        public bool IsValidDrive { get; set; }

        /// <summary>
        /// アクセス可能
        /// </summary>
        public bool IsLocked { get; set; }

        /// <summary>
        /// アップデート済み
        /// </summary>
        public bool IsUpToDate { get; set; }

        /// <summary>
        /// メディアの挿入
        /// </summary>
        public bool IsMediaExist { get; set; }

        #endregion

        #region プロパティ(制御)
        /// <summary>
        /// 対象ドライブレターの情報が適正
        /// </summary>
        public bool IsReadyForUpdate
        {
            // True only when no media is inserted, IsLocked and IsValidDrive are set, and
            // IsUpToDate is not. Example: valid, locked, outdated and empty gives true; the same
            // drive with a card inserted gives false.
            get
            {
                //メディア挿入済み
                if (this.IsMediaExist)
                    return false;

                //見えているデバイス、アクセス可能、まだアップデートされていない
                return (this.IsLocked) && (this.IsValidDrive) && (!this.IsUpToDate);
            }
        }
        #endregion

        #region メソッド
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FWUpdaterDriveStatus()
        {
            // With every flag false, a status that was never filled in reads as an invalid drive
            // and as not ready for update.
            this.IsValidDrive = false;
            this.IsLocked = false;
            this.IsUpToDate = false;
            this.IsMediaExist = false;
        }
        #endregion
    }
}
