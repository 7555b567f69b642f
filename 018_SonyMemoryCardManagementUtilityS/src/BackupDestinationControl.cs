using System.Windows.Controls;

namespace Sony.MemoryCardManagementUtility.SxS.BackUp
{
    /// <summary>
    ///     \~english
    ///     Structure that holds the pre-backup destination input environment before backup processing
    /// 
    ///     \~japanese
    ///     バックアップ処理の前に、バックアップ前の送信先入力環境を保持する構造体
    /// </summary>
    internal class BackupDestinationControl
    {
        #region properties
        public TextBox Text { get; set; }
        public CheckBox Check { get; set; }
        #endregion

        #region Method
       
        /// <summary>
        ///     \~english
        ///	    Gets the backup destination status
        /// 
        ///     \~japanese
        ///	    バックアップ先のステータスを取得する
        /// </summary>
        public BackupDestinationStatus GetStatus()
        {
            // An indeterminate (null) check state counts as unchecked.
            return new BackupDestinationStatus(this.Text.Text,
                                             this.Check.IsChecked.GetValueOrDefault());
        }

        /// <summary>
        ///     \~english
        ///	    Set the backup destination status
        /// 
        ///     \~japanese
        ///	    バックアップ先のステータスを設定する
        /// </summary>
        /// <param name="status">
        ///	    \~english
        ///	    Status 
        /// 
        ///	    \~japanese
        ///	    ステータス
        /// </param>
        public void SetStatus(BackupDestinationStatus status)
        {
            // This copies the values into the existing controls. The status object is not kept.
            this.Text.Text = status.Path;
            this.Check.IsChecked = status.IsChecked;
        }
        #endregion

        #region Constructor
        public BackupDestinationControl(TextBox text,
                                        CheckBox check)
        {
            this.Text = text;
            this.Check = check;
        }
        #endregion
    }
}
