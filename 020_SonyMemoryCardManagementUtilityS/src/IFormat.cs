/*
 * Describes a format job run with an SxSWriter that reports its total task size and raises error,
 * finish and progress callbacks.
 */
using System;

namespace Sony.MemoryCardManagementUtility.SxS.Format
{
    interface IFormat
    {
        /// <summary>
        /// フォーマット処理を実行します。
        /// </summary>
        void Run(SxSWriter writer);

        int GetTotalTaskSize();

        Lib.Progress.OnErrorCallBack OnError { get; set; }
        Lib.Progress.OnFinishCallBack OnFinish { get; set; }
        Lib.Progress.OnProgressCallBack OnProgress { get; set; }
    }
}
