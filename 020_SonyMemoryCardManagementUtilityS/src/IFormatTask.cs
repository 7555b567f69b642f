using System;

using Sony.MemoryCardManagementUtility.Lib.Progress;

namespace Sony.MemoryCardManagementUtility.SxS.Format
{
    /// <summary>
    /// Shared contract for the format tasks: call CheckReady, then GetTotalTaskSize, then Run and
    /// Wait. Each progress event is one unit of the total size.
    /// </summary>
    abstract class IFormatTask
    {
        /// <summary>
        /// 全体のタスクサイズを取得する
        /// </summary>
        /// <returns>タスクサイズ</returns>
        public abstract int GetTotalTaskSize();

        /// <summary>
        /// 処理を開始できる状態かを判定する
        /// </summary>
        public abstract void CheckReady();

        /// <summary>
        /// 処理を開始する
        /// </summary>
        public abstract void Run();
        /// <summary>
        /// 処理の完了を待つ
        /// </summary>
        public abstract void Wait();

        /// <summary>
        /// 処理を取り消す
        /// </summary>
        public abstract void Cancel();

        /// <summary>
        /// When true, the card is blanked before the file system is written, and FAT and exFAT
        /// count one more progress unit for it.
        /// </summary>
        public Boolean IsBlankRequired { get; set; }

        /// <summary>
        /// エラーを通知する為に用いられるデリゲート
        /// </summary>
        public OnErrorCallBack OnError { get; set; }

        /// <summary>
        /// 完了を通知する為に用いられるデリゲート
        /// </summary>
        public OnFinishCallBack OnFinish { get; set; }

        /// <summary>
        /// 進捗状況を通知する為に用いられるデリゲート
        /// </summary>
        public OnProgressCallBack OnProgress { get; set; }
    }
}
