namespace Sony.MemoryCardManagementUtility
{
    /// <summary>
    /// DriveChecクラスの引数になり得る情報を格納
    /// </summary>
    public class DriveCheckArgs
    {
        /// <summary>
        /// ドライブに挿入されているかどうか
        /// </summary>
        public bool IsInserted { get; set; }

        /// <summary>
        /// ハンドルされているかどうか
        /// </summary>
        public bool IsHandled { get; set; }

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public DriveCheckArgs():this(true){}

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="IsInseted">ドライブに挿入されているかどうか</param>
        public DriveCheckArgs(bool IsInseted)
        {
            // The parameterless constructor assumes a card is inserted.
            this.IsInserted = IsInseted;
            // Every check starts out unhandled; a check along the chain can mark it handled.
            this.IsHandled = false;
        }
    }
}
