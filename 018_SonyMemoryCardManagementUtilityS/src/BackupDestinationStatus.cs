namespace Sony.MemoryCardManagementUtility.SxS.BackUp
{
    /// <summary>
    ///     \~english
    ///     Structure that holds the pre-backup destination input environment before backup processing
    /// 
    ///     \~japanese
    ///     バックアップ処理の前に、バックアップ前の送信先入力環境を保持する構造体
    /// </summary>
    internal class BackupDestinationStatus
    {
        #region properties
        public string Path { get; set; }
        public bool IsChecked { get; set; }
        /// <summary>
        /// A checked destination with an empty path is not used for backup.
        /// </summary>
        public bool IsEnable { get { return IsChecked && this.Path != ""; } }
        #endregion

        #region Constructor
        public BackupDestinationStatus(string path, bool isChecked)
        {
            this.Path = path;
            this.IsChecked = isChecked;
        }
        #endregion
    }
}
