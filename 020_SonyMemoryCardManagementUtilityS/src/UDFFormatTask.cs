/*
 * Formats one drive as UDF through a native wrapper on a background task. The constructor creates
 * the wrapper and CheckReady asks it whether the drive can be formatted. If either fails, IsError
 * is set and mainTask skips to the final tick and error report. A static lock lets only one
 * instance format at a time. The wrapper's progress becomes one tick per ten units, and after a
 * successful format the drive must open repeatedly before finish is reported.
 */
using System;
using System.Threading.Tasks;

using System.Text.RegularExpressions;

using System.Threading;

using Sony.MemoryCardManagementUtility.SxS.Format.SxSUtilWrapper;
using Sony.MemoryCardManagementUtility.SxS.SxSAccess;

namespace Sony.MemoryCardManagementUtility.SxS.Format
{
    class UDFFormatTask : IFormatTask
    {
        private char driveletter = '\0';
        private SxSUDFFormatWrapper wrapper = null;

        private Task task = null;

        private int lastProgress = 0;

        private bool isCanceled = false;

        /// <summary>
        /// Static, so UDF formats run one at a time across drives even though the owner starts up
        /// to ten tasks together.
        /// </summary>
        private static object MainTaskMutex = new object();

        const int MAIN_TASK_SIZE = 10;

        public String FileSystem { get; set; }

        public bool IsError { get; set; }

        private const string MEDIALABEL = "";

        private bool callback(int progress)
        {
            lock (this)
            {
                //100%は使用しない。
                int currentProgressPercent = progress / UDFFormatTask.MAIN_TASK_SIZE;
                // One tick per ten-unit step crossed: with lastProgress 0, progress 35 gives three
                // ticks and sets lastProgress to 3, and a later 38 gives none. Returns true every
                // time.
                if (currentProgressPercent > this.lastProgress)
                {
                    for (int count = this.lastProgress; count < currentProgressPercent; count++)
                    {
                        //callback関数を呼び出す
                        if (this.OnProgress != null)
                        {
                            this.OnProgress(MEDIALABEL);
                        }
                    }
                    this.lastProgress = currentProgressPercent;
                }
                return true;
            }
        }


        public UDFFormatTask(char driveletter)
        {
            this.driveletter = driveletter;
            this.IsError = false;
            this.FileSystem = "SXSUDF";

            try
            {
                wrapper = new SxSUDFFormatWrapper();
            }
            catch (Exception e)
            {
                //in this timing, just log output.
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                this.IsError = true;
            }
        }

        public override int GetTotalTaskSize()
        {
            // Fixed at 11, unlike FormatTask's count, even when IsError is set.
            return 11;
        }

        private int findErrorCodeInSxSUtilException(string what){

            try
            {
                Regex reg = new Regex("GetLastError=([0-9]+)");
                MatchCollection matches = reg.Matches(what);
                if (matches.Count != 0)
                {
                    // The last match wins: "GetLastError=5 ... GetLastError=32" gives 32; no
                    // match, or a number too large for int, gives 0.
                    return int.Parse(matches[matches.Count - 1].Groups[1].Value);
                }
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine("unknown format : " + what);
            }

            return 0;
        }

        public override void CheckReady()
        {
            try
            {
                //対象デバイスで、フォーマットが可能かを判断する
                //.net frameworkの実装によるが、bool -> C++ BOOL -> .NET boolの順に自動変換されているものと推測
                bool formattable = wrapper.isFormattable(this.driveletter.ToString());
                if (!formattable)
                {
                    SxSUtilExceptionWrapper exceptionWrapperFormattableFalse = this.wrapper.getLastError();

                    // Logs the wrapper's error code and message in full, plus a short form with
                    // the code and the extracted number.
                    string logFormattableFalse = "UDF format " + this.driveletter.ToString() + " failed : " + exceptionWrapperFormattableFalse.getCode().ToString("x") + "," + exceptionWrapperFormattableFalse.getWhat();
                    string logShortFormattableFalse = exceptionWrapperFormattableFalse.getCode().ToString("x") + "," + this.findErrorCodeInSxSUtilException(exceptionWrapperFormattableFalse.getWhat()).ToString();

                    SxSDebugLog.WriteLine(logFormattableFalse , logShortFormattableFalse);

                    this.IsError = true;
                }
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                this.IsError = true;
            }
        }

        private bool waitRemount()
        {
            //try to remount with 500ms interval till 10 sec
            bool isRemounted = false;

            
            try
            {
                SxSAccessLib sxsa = new SxSAccessLib();
                double i;
                double success = 0.0;
                // Twenty attempts, i from 0 to 9.5 in steps of 0.5, with a 500 ms sleep after each
                // attempt that does not end the loop, about ten seconds in all.
                for (i = 0; i < 10.0; i += 0.5)
                {
                    bool r;
                    try
                    {
                        r = sxsa.SxSOpen(string.Format(@"\\.\{0}:", this.driveletter));
                    }
                    catch (Exception e)
                    {
                        SxSDebugLog.WriteLine("remount open failed : " + e.ToString());
                        r = false;
                    }finally
                    {
                        // Close runs after every attempt, even when the open threw.
                        sxsa.SxSClose();
                    }

                    if (r)
                    {
                        //success count
                        success += 0.5;
                        // success grows 0.5 per consecutive successful open and resets on failure,
                        // so it passes 1.0 only on the third success in a row (0.5, 1.0, 1.5).
                        if (success > 1.0)
                        {
                            isRemounted = true;
                            break;
                        }
                    }
                    else
                    {
                        //reset success count
                        success = 0.0;
                    }
                    Thread.Sleep(500);
                }
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine("remount error : " + e.ToString(), e.GetType().ToString());
            }

            if (!isRemounted)
            {
                SxSDebugLog.WriteLine("remount failed", "failed");
            }

            return isRemounted;
        }
        
        private void mainTask()
        {
            bool result = false;
            if (!this.IsError)
            {
                //排他
                lock (MainTaskMutex)
                {
                    // Checked after taking the lock, so a task cancelled while queued returns with
                    // no progress, finish or error callback; a running format is not interrupted.
                    if (this.isCanceled)
                    {
                        return;
                    }
                    //formatを開始する
                    this.wrapper.setCallback((progress) => { return this.callback(progress); });
                    // doFormatを実行しないと、まだUDF-Formatしていない状態なので
                    // 次のUDFロードに時間がかかります。
                    // useBlankが指定でBLANKもする 
                    result = this.wrapper.doFormat(this.driveletter.ToString(), this.IsBlankRequired, MEDIALABEL, this.FileSystem);
                }
            }
            if (result)
            {
                // Runs outside the static lock, so the next drive's format can start during this
                // wait.
                result = this.waitRemount();
            }

            //必ず100％で終了させる
            if (this.OnProgress != null)
            {
                this.OnProgress(MEDIALABEL);
            }

            if(result){
                //正常終了
                if (this.OnFinish != null)
                {
                    this.OnFinish(MEDIALABEL);
                }
                return;
            }

            if (this.wrapper != null)
            {
                // Logs the wrapper's last error whatever step failed, including the remount wait
                // or an earlier IsError.
                SxSUtilExceptionWrapper exceptionWrapper = this.wrapper.getLastError();

                string log = "UDF format " + this.driveletter.ToString() + " failed : " + exceptionWrapper.getCode().ToString("x") + "," + exceptionWrapper.getWhat();
                string logShort = exceptionWrapper.getCode().ToString("x") + "," + this.findErrorCodeInSxSUtilException(exceptionWrapper.getWhat()).ToString();

                SxSDebugLog.WriteLine(log, logShort);
            }

            if (this.OnError != null)
            {
                // The drive letter goes first; the owner keeps its first character as the failed
                // drive.
                this.OnError(this.driveletter.ToString(), MEDIALABEL);
            }
        }

        public override void Run()
        {
            // Returns at once; Wait blocks until mainTask ends and releases nothing.
            this.task = Task.Factory.StartNew( () => mainTask() );
        }

        public override void Wait()
        {
            if (task != null)
                this.task.Wait();
        }

        public override void Cancel()
        {
            // Read only once mainTask holds the static lock.
            this.isCanceled = true;    
        }
    }
}
