/*
 * Formats one drive as FAT32 or exFAT on a background task. CheckReady opens a writer, reads the
 * geometry and picks the format object; a failure there only sets IsError. After that,
 * GetTotalTaskSize reports zero and mainTask reports the error at once. Otherwise mainTask
 * prepares the writer, optionally blanks the card, runs the format, then remounts and closes the
 * writer. Its progress ticks add up to GetTotalTaskSize. IsError is shared with the format
 * callbacks on the worker thread and is read and written under the object's monitor.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Sony.MemoryCardManagementUtility.Lib.Progress;
using Sony.MemoryCardManagementUtility.SxS.Format.SxSUtilWrapper;
using Sony.MemoryCardManagementUtility.SxS.SxSAccess;
using Sony.MemoryCardManagementUtility.Common;

namespace Sony.MemoryCardManagementUtility.SxS.Format
{
    /// <summary>
    /// ロード中のSxSメディアに対してFAT32/exFATフォーマットを行うクラスです。
    /// </summary>
    class FormatTask: IFormatTask
    {
        private char driveLetter;
        private SxSFormat.FormatType targetFormat;

        private IFormat format;
        private SxSWriter writer;

        private Task task = null;
        private bool isError = false;

        public bool IsError
        {
            get { lock (this) { return this.isError; } }
            private set { lock (this) { this.isError = value; } }
        }

        /// <summary>
        /// Starts true so releaseResources skips remounting a drive whose format never began;
        /// mainTask clears it just before touching the card.
        /// </summary>
        private bool isRemounted=true;


        /// <summary>
        /// ロード中のSxSメディアに対してFAT32/exFATフォーマットを行うクラスです。
        /// </summary>
        /// <param name="driveLetter">処理対象のドライブレター</param>
        /// <param name="targetFormat">処理対象のフォーマット方式</param>
        public FormatTask(char driveLetter, SxSFormat.FormatType targetFormat)
        {
            this.driveLetter = driveLetter;
            this.targetFormat = targetFormat;
        }

        public override void CheckReady()
        {
            try
            {
                // The writer stays open for mainTask and is closed only in releaseResources.
                this.writer = new SxSFormatWriter(driveLetter);
                SxSParameter parameter = writer.GetFormatParameter();

                switch (this.targetFormat)
                {
                    case SxSFormat.FormatType.FAT32:
                        //FAT32で初期化
                        this.format = new FAT32Format(new FAT32Parameter(parameter));
                        break;
                    case SxSFormat.FormatType.exFAT:
                        //exFATで初期化
                        this.format = new exFATFormat(new exFATParameter(parameter));
                        break;
                    default:
                        // Caught below like any failure here, so it only sets IsError.
                        throw new Exception("not implemented");
                }
            }
            catch (ExceptionDriveError e)
            {
                SxSDebugLog.WriteLine(e.Reason.ToString(), ((int)e.Reason).ToString());
                this.IsError = true;
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                this.IsError = true;
            }
        }

        private void onFormatError(string msg, string nomean_errorcode)
        {
            // IsError is set whether or not an error handler is attached, so a failed drive is
            // neither remounted nor reported as finished.
            this.IsError = true;
            if (this.OnError != null)
            {
                // The drive letter goes first because the owner keeps the message's first
                // character as the failed drive.
                this.OnError(this.driveLetter.ToString(), "");
            }
        }

        private void onFormatFinish(string message)
        {
        }

        private void onFormatProgress(string msg)
        {
            if (this.OnProgress != null)
            {
                this.OnProgress(msg);
            }
        }

        /// <summary>
        /// A FAT32 format with blanking gives 2 + 1 + 1 = 4, each counted tick matched by one
        /// onFormatProgress call in mainTask.
        /// </summary>
        public override int GetTotalTaskSize()
        {
            //実際のページ数を返す
            return this.IsError ? 0 :
                this.format.GetTotalTaskSize()
                + (this.IsBlankRequired ? 1 : 0)              //ブランク処理を実施するか
                + 1;        //最後に100％実行する
            
        }

        private void mainTask()
        {
            if (this.IsError)
            {
                // Reports the CheckReady failure, so the owner still counts this task as finished.
                this.onFormatError("", "");
                return;
            }

            // Format errors set IsError, format finish is ignored and progress is forwarded, so
            // this task decides when finish is reported.
            this.format.OnError = new OnErrorCallBack(this.onFormatError);
            this.format.OnFinish = new OnFinishCallBack(this.onFormatFinish);
            this.format.OnProgress = new OnProgressCallBack(this.onFormatProgress);

            this.isRemounted = false;

            try
            {
                this.writer.MakeReady();
            }
            catch (ExceptionDriveError e)
            {
                SxSDebugLog.WriteLine("Format FAT32 " + e.DriveLetter.ToString() + " failed : " + e.Reason.ToString(), ((int)e.Reason).ToString());

                this.onFormatError("", "");
                return;
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                this.onFormatError("", "");
                return;
            }

            if (this.IsBlankRequired)
            {
                try
                {
                    this.writer.Blank();
                }
                catch (ExceptionDriveError e)
                {
                    SxSDebugLog.WriteLine("Format Blank failed :" + e.Reason.ToString(), ((int)e.Reason).ToString());
                    this.onFormatError("", "");
                    return;
                }
                catch (Exception e)
                {
                    SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                    this.onFormatError("", "");
                    return;
                }
                this.onFormatProgress("");
            }

            // Run catches its own exceptions and reports them through onFormatError, so execution
            // reaches releaseResources even after a failed format.
            this.format.Run(this.writer);

            // Remount or close failures are only logged and do not set IsError, so OnFinish can
            // still follow.
            this.releaseResources();

            this.onFormatProgress("");

            if (this.OnFinish != null && !this.IsError)
            {
                this.OnFinish(this.driveLetter.ToString());
            }
        }

        public override void Run()
        {
            lock (this)
            {
                // mainTask runs on a thread-pool task; Run returns at once and Wait joins it.
                this.task = Task.Factory.StartNew(() => this.mainTask());
                Monitor.PulseAll(this);
            }
        }

        private void releaseResources()
        {
            try
            {
                if (this.writer != null)
                {
                    if (!this.IsError && !this.isRemounted)
                    {
                        //リマウント
                        SxSWriter.FormatType targetFormat;

                        // Any target other than FAT32 is remounted as exFAT.
                        if (this.targetFormat == SxSFormat.FormatType.FAT32)
                            targetFormat = SxSWriter.FormatType.FAT32;
                        else
                            targetFormat = SxSWriter.FormatType.exFAT;

                        this.writer.Remount(targetFormat);
                        this.isRemounted = true;
                    }

                    // Clearing writer makes a later call, such as the one from Wait, do nothing;
                    // if Remount throws, Close is skipped and writer stays set, so the next call
                    // tries the remount again.
                    this.writer.Close();
                    this.writer = null;
                }
            }
            catch (ExceptionDriveError e)
            {
                SxSDebugLog.WriteLine("Fail to release resources : " + e.Reason.ToString(), ((int)e.Reason).ToString());
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
            }
        }

        /// <summary>
        /// フォーマット処理を取り消す
        /// </summary>
        public override void Cancel()
        {

        }

        public override void Wait()
        {
            if (this.task != null)
            {
                this.task.Wait();
                this.task = null;
            }
            // Also closes the writer CheckReady opened when the task never ran; isRemounted is
            // then still true, so no remount happens.
            this.releaseResources();
        }
    }
}
