/*
 * Formats several drives at once and reports one combined result. AddTask creates one task per
 * drive, and CheckReady prepares them all. Run starts the tasks in queue order, at most ten at a
 * time, and blocks until every started task has reported finish or error. Child callbacks count
 * finished tasks and record failed drives under this object's monitor and pulse it, which wakes
 * the waiting loops. At the end OnFinish gets FinishedMessage, or OnError gets
 * SomeDriveErrorMessage filled with the failed drives.
 */
using Sony.MemoryCardManagementUtility.Lib.Progress;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Sony.MemoryCardManagementUtility.SxS.Format
{
    /// <summary>
    /// 複数のSxSMemoryをフォーマットする。
    /// </summary>
    public class SxSFormat : IProgressive, ICancelable
    {
        public enum FormatType : int
        {
            FAT32 = 0,
            UDF = 1,
            exFAT = 2
        }

        private Queue<IFormatTask> waitingTasks;
        private List<IFormatTask> tasks = new List<IFormatTask>();
        /// <summary>
        /// startedThread - finishedThread is the number of tasks still running.
        /// </summary>
        private int startedThread = 0;  // 起動済みのスレッド数
        private int finishedThread = 0; // 終了済みのスレッド数
        private const int MaxWorkAtOneTime = 10; // スレッドの同時実行個数(USBのキューを考慮する)
        private List<char> failedDrives = new List<char>();
        private bool isReady;
        private bool isCanceled;

        /// <summary>
        /// フォーマットの途中経過や失敗、成功の場合のメッセージ
        /// </summary>
        public OnErrorCallBack OnError { get; set; }

        /// <summary>
        /// フォーマットがすべて終了したときに呼ばれるinterface
        /// </summary>
        public OnFinishCallBack OnFinish { get; set; }

        /// <summary>
        /// フォーマットの途中の進捗度のデリゲーター
        /// </summary>
        public OnProgressCallBack OnProgress { get; set; }

        public bool IsMultiFormat { get; set; }
        public string FinishedMessage { get; set; }
        public string SomeDriveErrorMessage { get; set; }
        public string RunningMessage { get; set; }

        public SxSFormat()
        {
            FinishedMessage = "";
            SomeDriveErrorMessage = "";
            IsMultiFormat = true;
            RunningMessage = "";
        }

        public void AddTask(char driveLetter, bool isBlankRequired, FormatType format)
        {
            IFormatTask task;
            // FAT32 and exFAT share FormatTask, UDF has its own task, and any other value adds
            // nothing.
            if (format == FormatType.FAT32)
            {
                task = new FormatTask(driveLetter, format);
            }
            else if (format == FormatType.exFAT)
            {
                task = new FormatTask(driveLetter, format);
            }
            else if (format == FormatType.UDF)
            {
                task = new UDFFormatTask(driveLetter);
            }
            else
            {
                return;
            }
            task.IsBlankRequired = isBlankRequired;
            tasks.Add(task);
        }

        public long GetTotalTaskSize()
        {
            int taskSize = 0;
            foreach (var item in tasks)
            {
                taskSize += item.GetTotalTaskSize();
            }
            // The extra 1 is the RunningMessage tick mainTask sends first: two FAT32 drives with
            // blanking give 1 + 4 + 4 = 9. Call after CheckReady, as FormatTask's size depends on
            // the format chosen there.
            return 1 + taskSize;
        }

        #region MultiThreadベースの処理
        private void onChildFinish(string drive)
        {
            lock (this)
            {
                // Each started task must report once, here or in onChildError, for waitAllTasks to
                // return; the pulse wakes both waiting loops.
                finishedThread++;
                Monitor.PulseAll(this); // ロック中の全スレッドに通達
            }
        }

        private void onChildError(string drive, string nomean_errorcode)
        {
            lock (this)
            {
                finishedThread++;
                // Both task classes pass their drive letter as this message, so its first
                // character is the drive.
                failedDrives.Add(drive[0]);
                Monitor.PulseAll(this);
            }
        }

        private void onChildProgress(string msg)
        {
            // Child messages are dropped; each child tick becomes one empty-message tick.
            if (OnProgress != null) OnProgress("");
        }

        public void Wait()
        {
            foreach (var task in tasks)
            {
                // FormatTask.Wait also closes its drive's writer, so drives are released here.
                task.Wait();
            }
        }

        /// <summary>
        /// 事前に準備できるものは全部計算してしまう
        /// フォーマットに必要なパーティションとか計算しておく
        /// その場でUSBデバイスにアクセスするかもしれないので、UI部分で呼んでおく。
        /// </summary>
        public void CheckReady()
        {
            foreach (var task in tasks)
            {
                task.CheckReady();
            }
            // Set even when children failed their checks; those children report the failure once
            // they run.
            isReady = true;
        }

        public void Cancel()
        {
            lock (this)
            {
                // With callbacks cleared no final result is reported. Started tasks keep running
                // and mainTask still waits for them.
                OnError = null;
                OnFinish = null;
                OnProgress = null;
                isCanceled = true;
            }
        }

        public void Run()
        {
            if (!isReady)
            {
                SxSDebugLog.WriteLine("implementation error(forget to call SxSFormat.MakeReady");
                if (OnError != null)
                {
                    OnError("implementation error(forget to call SxSFormat.MakeReady", "");
                    return;
                }
            }

            // Resetting counters, failures and the queue lets the object run again; child
            // callbacks are rebound, replacing earlier ones.
            finishedThread = 0;
            startedThread = 0;
            failedDrives.Clear();
            waitingTasks = new Queue<IFormatTask>(tasks);
            foreach (var item in tasks)
            {
                item.OnError = onChildError;
                item.OnFinish = onChildFinish;
                item.OnProgress = onChildProgress;
            }

            try
            {
                // mainTask blocks this thread until every started task has reported.
                mainTask();
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine(ex.ToString(), ex.GetType().ToString());
                if (OnError != null) OnError("", "");
            }
        }

        public delegate string DriveLetterToMessageDelegate(char driveletter);
        public DriveLetterToMessageDelegate DriveLetterToMessage = new DriveLetterToMessageDelegate((char c) =>
        {
            return c.ToString();
        });

        private string getErrorDrivesMessage()
        {
            IEnumerable<string> drivesExpectForLast;
            try
            {
                drivesExpectForLast = failedDrives.Select((letter) =>
                {
                    return DriveLetterToMessage(letter);
                });
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine(ex.ToString(), ex.GetType().ToString());
                drivesExpectForLast = failedDrives.Select((letter) =>
                {
                    return letter.ToString();
                });
            }
            // With the default delegate, failed drives E and F give "E" and "F" on separate lines,
            // inserted as {0} into SomeDriveErrorMessage.
            return string.Join("\n", drivesExpectForLast);
        }

        private string getErrorCode()
        {
            // Chosen by IsMultiFormat alone; the number of failed drives is not consulted.
            return IsMultiFormat ? ErrorCode.SomeError : ErrorCode.AllError;
        }

        // エラーがなければ成功することが保証されているSizeチェック済みの
        // リムーバブルドライブ用
        private void mainTask()
        {
            if (OnProgress != null)
                OnProgress(RunningMessage);
            do
            {
                // フォーマットするドライブがなくなったら終了
                //全ドライブをフォーマット中か終了してたら抜ける
                if (waitingTasks.Count == 0 || isCanceled)
                {
                    break;
                }
                //最大実行数以下になるまで待機
                waitFreeSpace();

                // Counting before Run keeps startedThread at least finishedThread, since a child
                // can report as soon as it starts.
                IFormatTask task = waitingTasks.Dequeue();
                startedThread += 1;
                task.Run();
            }
            while (true);

            // Cancellation only stops dequeuing; tasks already started are still awaited here.
            waitAllTasks();

            if (failedDrives.Count == 0)
            {
                if (OnFinish != null) OnFinish(FinishedMessage);
            }
            else
            {
                if (OnError != null)
                {
                    string message = string.Format(SomeDriveErrorMessage, getErrorDrivesMessage());
                    OnError(message, getErrorCode());
                }
            }
        }

        private void waitFreeSpace()
        {
            while (true)
            {
                lock (this)
                {
                    // With ten running, Monitor.Wait releases the lock until a child reports; then
                    // 10 - 1 = 9 is below the limit and the next drive starts.
                    if (startedThread - finishedThread < MaxWorkAtOneTime)
                        break;
                    Monitor.Wait(this);
                }
            }
        }
        private void waitAllTasks()
        {
            while (true)
            {
                lock (this)
                {
                    // A started task that never calls back keeps this loop waiting.
                    if (startedThread == finishedThread)
                        break;
                    Monitor.Wait(this);
                }
            }
        }
        #endregion MultiThreadベースの処理
    }
}
