using System.Collections.Generic;

namespace Sony.MemoryCardManagementUtility.PSZ.Main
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
        /// <param name="drive_all">左スロット[0]、右スロット[1]のドライブ一覧</param>
        /// </summary>
        bool UpdateControl(string drive, List<List<string>> drive_all);

    }
}
