namespace Sony.MemoryCardManagementUtility.SxS.Main
{

    /// <summary>Functions 部品用インターフェース		</summary>
    public interface IFunctions
    {
        /// <summary>FUNCTIONDATA				</summary>
        FunctionData functionData { get; set; }

        /// <summary>DRIVELIST		</summary>
        DriveList driveList { get; set; }

        /// <summary>コントロール更新
        /// <param name="drive">選択中のドライブ</param>
        /// </summary>
        bool UpdateControl(string drive);

    }
}
