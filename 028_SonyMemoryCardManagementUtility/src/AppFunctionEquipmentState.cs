/*
 * Holds two on/off feature flags for a drive plus the drive-check object they belong to. Copy
 * merges another state into this one as a logical OR, and Clear resets both flags so merging can
 * start again.
 */
namespace Sony.MemoryCardManagementUtility
{
    /// <summary>
    /// 各ドライブで制御する機能装備の状態.
    /// </summary>
    public class AppFunctionEquipmentState
    {
        #region プロパティ

        /// <summary>
        /// 常駐モードかどうか.
        /// </summary>
        public bool IsResident
        {
            get;
            set;
        }
        /// <summary>
        /// 通知領域にアイコンを表示するかどうか.
        /// </summary>
        public bool ShowNotifyIcon
        {
            get;
            set;
        }

        #endregion
        
        /// <summary>
        /// このクラスの内容をコピーする.
        /// </summary>
        /// <param name="EquipState">コピー元となるインスタンス</param>
        public void Copy(AppFunctionEquipmentState EquipState)
        {
            // OR条件でコピーする.
            this.IsResident = !this.IsResident ? EquipState.IsResident : this.IsResident;
            // A flag can only be turned on here, never off. For example, with this false and the
            // source true the result is true; with this true and the source false it stays true.
            this.ShowNotifyIcon = !this.ShowNotifyIcon ? EquipState.ShowNotifyIcon : this.ShowNotifyIcon;
        }

        /// <summary>
        /// このクラスの要素を空っぽにする.
        /// </summary>
        public void Clear()
        {
            // Only the flags are reset; DriveCheckInstance is left as it is.
            this.IsResident = false;
            this.ShowNotifyIcon = false;
        }

        /// <summary>
        /// ドライブのチェックを行うクラスのインスタンス.
        /// </summary>
        public AbstractDriveCheck DriveCheckInstance
        { get; set; }
    }
}
