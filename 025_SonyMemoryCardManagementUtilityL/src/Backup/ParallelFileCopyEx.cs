/*
 * Copies one source file to every destination at once, giving each destination its own
 * Win32CopyFileEx worker on its own task, then blocks until all tasks end and returns the
 * destinations whose copy reported failure. Cancel sets a shared flag and cancels each worker
 * created so far. Failures reported after the flag is set are not recorded.
 */
using Sony.MemoryCardManagementUtility.Lib.Backup;
using Sony.MemoryCardManagementUtility.Lib.Progress;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Sony.MemoryCardManagementUtility.Lib.Backup
{
    /// <summary>
    /// 1個のコピー元のファイルを複数のコピー先に同時にコピーするためのクラス
    /// </summary>
    internal class ParallelFileCopyEx : ICancelable
    {
        #region 内部パラメータ
        string src;
        List<string> dests;
        List<string> failedPaths = new List<string>();
        List<Win32CopyFileEx> works = new List<Win32CopyFileEx>();
        List<Task> tasks = new List<Task>();
        #endregion

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="src">コピー元</param>
        /// <param name="dests">コピー先のリスト</param>
        public ParallelFileCopyEx(string src, List<string> dests)
        {
            this.src = src;
            // Copies the list, so later changes by the caller cannot shift the indexes the running
            // tasks read.
            this.dests = new List<string>(dests);
        }

        bool isCanceled;

        public void Cancel()
        {
            isCanceled = true;

            // Only workers that Copy has already added to the list are reached here.
            foreach (var work in works)
            {
                work.Cancel();
            }
        }

        /// <summary>
        /// 並行して複数のコピーを開始し、終了するまで待つ。
        /// </summary>
        /// <returns>コピーに失敗した場所のリスト</returns>
        public List<string> Copy()
        {
            // コピー先の数だけループ
            for (int i = 0; i < dests.Count; i++)
            {
                var work = new Win32CopyFileEx();
                works.Add(work);
                // The loop variable i is shared by all the lambdas, so without this copy a task
                // could read i after later increments, for example dests.Count, which is past the
                // end of the list.
                int localI = i;
                var task = Task.Factory.StartNew(() =>
                {
                    if (!work.Copy(src, dests[localI]))
                    {
                        // キャンセルの場合と区別するためにキャンセル時は失敗パスリストを作成しない
                        if (!isCanceled)
                        {
                            // Tasks finish concurrently and List is not synchronized, so adds are
                            // serialized.
                            lock (failedPaths)
                            {
                                failedPaths.Add(dests[localI]);
                            }
                        }
                    }
                });
                tasks.Add(task);
            }

            // 全タスク終了までを待つ
            foreach (var task in tasks)
            {
                // Wait rethrows a task's exception wrapped in an AggregateException.
                task.Wait();
            }

            // Returns an empty list when every copy succeeded.
            return failedPaths;
        }
    }
}
