namespace Sony.MemoryCardManagementUtility.MSZ.Main
{

    /// <summary>Functions 部品用インターフェース		</summary>
    public interface IFunctions
    {
        /// <summary>FUNCTIONDATA				</summary>
        FunctionData functionData { get; set; }

        /// <summary>DRIVELIST		</summary>
        DriveList driveList { get; set; }

        /// <summary>コントロール更新
        /// <param name="drive">更新するドライブレター</param>
        /// </summary>
        void UpdateControl(string drive);

    }
}
