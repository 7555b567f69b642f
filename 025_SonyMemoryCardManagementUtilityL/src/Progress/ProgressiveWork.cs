/*
 * Runs a caller-supplied process behind a modal ProgressiveWindow and returns its result.
 * ProgressiveWork copies its texts into the window, wraps the process in a ProgressWrapper, starts
 * it and blocks in ShowDialog until the window closes. ProgressWrapper turns the process's
 * done-of-total reports into one window progress event per percent, raises finish or error from
 * the returned result, and stores that result for Run to return.
 */
using System.Windows;

namespace Sony.MemoryCardManagementUtility.Lib.Progress
{
    public class ProgressiveWork
    {
        /// <summary>
        /// Success closes the window with an optional message, Fail closes it with an error box,
        /// and Cancel raises no event.
        /// </summary>
        public enum ExecuteResultType : int
        {
            Success = 0,
            Fail = 1,
            Cancel = 2
        }

        public class ExecuteResult
        {
            public ExecuteResultType Type;
            public string Message;
            public string Code;
        }

        public delegate void ProgressCallback(int total, int done, string message = null);
        /// <summary>
        /// The process receives a callback for reporting done out of total and returns how it
        /// ended.
        /// </summary>
        public delegate ExecuteResult ProgressiveProcess(ProgressCallback callback);

        public string ProgressText { get; set; }
        public string CancelButtonText { get; set; }
        public string TitleText { get; set; }
        public string CancelMessage { get; set; }
        public string CancelCode { get; set; }

        public ProgressiveWork()
        {
            ProgressText = "";
            CancelButtonText = "";
            TitleText = "";
            CancelMessage = "";
            CancelCode = "";
        }

        public ExecuteResult Run(ProgressiveProcess main, System.Action cancel = null)
        {
            ProgressWrapper wrapper = new ProgressWrapper(main, cancel);

            wrapper.ProgressiveText = this.ProgressText;

            ProgressiveWindow window = new ProgressiveWindow(wrapper);
            window.Title = TitleText;
            window.CancelButtonMessage = CancelButtonText;
            window.CancelMessage = CancelMessage;
            window.CancelErrorCode = CancelCode;
            window.Owner = Application.Current.MainWindow;

            // Without a cancel action, the cancel button is hidden, so the dialog can only close
            // by finishing or failing.
            if (cancel == null)
                window.CancelButtonVisibility = Visibility.Collapsed;



            window.Start();
            // ShowDialog returns only after the window has closed, which happens once the job task
            // has ended; if the process threw, Result is still null.
            window.ShowDialog();

            return wrapper.Result;
        }
    }

    internal class ProgressWrapper : IProgressive, ICancelable
    {
        private ProgressiveWork.ProgressiveProcess main;
        private System.Action cancel;
        private int percent;

        public OnFinishCallBack OnFinish { get; set; }
        public OnErrorCallBack OnError { get; set; }
        public OnProgressCallBack OnProgress { get; set; }
        private bool isFirstProgress = true;

        /// <summary>
        /// Reports 100 steps, so each OnProgress event moves the window's bar by one percent.
        /// </summary>
        public long GetTotalTaskSize()
        {
            return 100;
        }

        public void Run()
        {
            // Result is stored only after the finish or error event has been raised.
            ProgressiveWork.ExecuteResult result = main(manageProgress);

            switch (result.Type)
            {
                case ProgressiveWork.ExecuteResultType.Success:
                    if (OnFinish != null)
                        OnFinish(result.Message);
                    break;

                case ProgressiveWork.ExecuteResultType.Fail:
                    if (OnError != null)
                        OnError(result.Message, result.Code);
                    break;

                case ProgressiveWork.ExecuteResultType.Cancel:

                    break;
            }
            this.Result = result;
        }

        public void Cancel()
        {
            if (cancel != null)
                cancel();
        }

        public ProgressiveWork.ExecuteResult Result { get; set; }


        public string ProgressiveText { get; set; }

        void manageProgress(int total, int done, string message)
        {
            // Converts done/total into a percent and raises one OnProgress for each percent
            // gained; going from 10 to 35 of 200 moves the percent from 5 to 17 and raises 12
            // events. A lower percent raises none, the long cast keeps done*100 from overflowing
            // int, and a total of zero throws DivideByZeroException.
            int newPercent = (int)((long)done * 100 / total);
            for (int i = newPercent - percent; i > 0; i--)
            {
                if (OnProgress != null)
                {
                    // The first event without a message shows ProgressiveText instead; after that,
                    // an empty message is passed on and leaves the label unchanged.
                    if (((message == null) || (message == "")) && isFirstProgress)
                        OnProgress(ProgressiveText);
                    else
                        OnProgress(message);
                    isFirstProgress = false;
                }
            }
            percent = newPercent;
        }

        public ProgressWrapper(ProgressiveWork.ProgressiveProcess main, System.Action cancel = null)
        {
            this.main = main;
            this.cancel = cancel;
            percent = 0;
            Result = null;
        }
    }
}
