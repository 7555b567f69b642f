/*
 * Modal progress dialog that runs an IProgressive job on a thread-pool task and reacts to the
 * job's progress, finish and error events, which arrive on the worker thread and are passed to the
 * UI dispatcher. The Closing handler cancels every ordinary close, so the window closes only
 * through GracefullyClose after the work finishes, fails or is cancelled and the task has ended.
 * Result messages are shown from Closed handlers, after the window is gone. Start must be called
 * after construction to begin the work.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Sony.MemoryCardManagementUtility.Lib.Progress
{
    public partial class ProgressiveWindow : Window
    {
        IProgressive progressiveWork;
        Task task;
        /// <summary>
        /// Total number of progress steps, read once from the job; each OnProgress event counts as
        /// one step.
        /// </summary>
        long taskSize;
        long finishedTaskSize;

        public string CancelMessage { get; set; }
        public string UnknownErrorMessage { get; set; }
        public string CancelErrorCode { get; set; }
        public string UnknownErrorCode { get; set; }

        /// <summary>
        /// These record a finish or error and its messages under lock(this), so the constructor can
        /// replay an outcome that was already recorded.
        /// </summary>
        bool isAlreadyFinished = false;
        bool isAlreadyErrored = false;
        string errorMessage = "";
        string successMessage = "";
        string errorCode = "";
        /// <summary>
        /// Set by the cancel button; once true, later progress, finish and error events change
        /// nothing on screen and the cancel path alone closes the window.
        /// </summary>
        bool isCanceled;

        /// <summary>
        /// Reads and writes go through the dispatcher synchronously, so the property can be used
        /// from any thread and the getter returns the text once it has been read.
        /// </summary>
        public string CancelButtonMessage
        {
            get
            {
                string result = "";
                Lib.Invoker.Invoke(Dispatcher, () =>
                {
                    result = buttonCancel.Content.ToString();
                });
                return result;
            }
            set
            {
                Lib.Invoker.Invoke(Dispatcher, () =>
                {
                    buttonCancel.Content = value;
                });
            }
        }




        /// <summary>
        /// Unlike CancelButtonMessage, this accesses the button directly and must be used on the UI
        /// thread.
        /// </summary>
        public Visibility CancelButtonVisibility
        {
            get
            {
                return buttonCancel.Visibility;
            }
            set
            {
                buttonCancel.Visibility = value;
            }
        }

        /// <summary>
        /// Detaching the close-blocking handler first is required; otherwise Close would be
        /// cancelled and the dialog would stay open.
        /// </summary>
        void GracefullyClose()
        {
            this.Closing -= MainProgressiveWindow_Closing;
            this.Close();
        }

        public ProgressiveWindow(IProgressive work)
        {
            InitializeComponent();

            progressiveWork = work;
            // The bar runs from 0 to 100 percent, and taskSize converts step counts into that
            // range.
            progressBar.Maximum = 100;
            taskSize = progressiveWork.GetTotalTaskSize();

            CancelMessage = "";
            UnknownErrorMessage = "";
            CancelButtonMessage = "Cancel";

            progressiveWork.OnProgress += onProgressFromOtherThread;
            progressiveWork.OnFinish += onFinishedFromOtherThread;
            progressiveWork.OnError += onErrorFromOtherThread;

            // Replays a finish or error that the handlers had already recorded by this point.
            if (isAlreadyFinished)
                onFinishedFromOtherThread(successMessage);
            if (isAlreadyErrored)
                onErrorFromOtherThread(errorMessage, errorCode);
        }

        public void Start()
        {
            // The task is kept so that the finish, error and cancel paths can wait for it before
            // closing the window.
            task = Task.Factory.StartNew(() =>
            {
                try
                {
                    progressiveWork.Run();
                }
                catch (Exception ex)
                {
                    // Any exception from Run is logged and turned into the unknown error, which
                    // closes the window with an error box.
                    SxSDebugLog.WriteLine(ex.ToString(), ex.GetType().ToString());
                    onErrorFromOtherThread(UnknownErrorMessage, UnknownErrorCode);
                }
            });
        }

        void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // The flag and the disabled button stop a second click from cancelling again.
            if (isCanceled)
                return;

            buttonCancel.IsEnabled = false;
            isCanceled = true;

            // Cancelling runs off the UI thread, because waiting for the job task here would
            // freeze the dialog.
            Task.Factory.StartNew(() =>
            {
                progressiveWork.Cancel();

                // Waits until Run has returned, so the window does not close while the job is
                // still running.
                task.Wait();

                // Closes asynchronously on the UI thread; the cancel message box appears after the
                // window has closed, using the title captured before closing.
                Lib.Invoker.Invoke(Dispatcher, true, () =>
                {
                    string title = this.Title;
                    Closed += (inner_sender, inner_e) =>
                    {
                        SxSErrorMessageBox.Show(title, CancelMessage, CancelErrorCode);
                    };
                    GracefullyClose();
                });
            });
        }

        private void MainProgressiveWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancels every close request, including the system close button; only GracefullyClose
            // removes this handler.
            e.Cancel = true;
        }

        private void onProgressFromOtherThread(string message)
        {
            if (isCanceled)
                return;

            // Each event advances one step; with taskSize 100, the 37th event gives 100 * 37 / 100
            // = 37 percent.
            finishedTaskSize++;
            int percent = (int)(100 * finishedTaskSize / (long)taskSize);

            // The synchronous Invoke makes the worker thread wait until the bar and label are
            // updated.
            Lib.Invoker.Invoke(Dispatcher, () =>
            {
                // A null or empty message leaves the previous label text in place.
                if ((message != null) && (message != ""))
                    labelInfo.Content = message;
                progressBar.Value = percent;
                labelNormalProgress.Content = percent.ToString();
            });
        }

        private void onFinishedFromOtherThread(string message)
        {
            lock (this)
            {
                isAlreadyFinished = true;
                successMessage = message;
            }

            if (isCanceled)
                return;

            // BeginInvoke queues the close without blocking the worker; isCanceled is checked
            // again on the UI thread because cancel may have been pressed while this was queued.
            Lib.Invoker.Invoke(Dispatcher, true, () =>
            {
                buttonCancel.IsEnabled = false;

                if (isCanceled)
                    return;

                // A success message box appears only for a non-empty message, and only after the
                // window has closed.
                if ((message != null) && (message != string.Empty))
                {
                    string title = this.Title;
                    Closed += (sender, e) =>
                    {
                        SxSMessageBox.Show(title, message, SxSMessageBox.SxSMessageBoxButton.OK, SxSMessageBox.SxSMessageIcon.None);
                    };
                }
                // Blocks the UI thread until Run has returned, since this event was raised from
                // inside Run.
                task.Wait();

                GracefullyClose();
            });
        }

        private void onErrorFromOtherThread(string message, string errorcode)
        {
            lock (this)
            {
                isAlreadyErrored = true;
                errorMessage = message;
                errorCode = errorcode;
            }

            if (isCanceled)
                return;

            // Same path as finishing, except that an error box with the code is always shown after
            // closing.
            Lib.Invoker.Invoke(Dispatcher, true, () =>
            {
                buttonCancel.IsEnabled = false;

                if (isCanceled)
                    return;

                string title = this.Title;
                Closed += (sender, e) =>
                {
                    SxSErrorMessageBox.Show(title, message, errorcode);
                };
                task.Wait();

                GracefullyClose();
            });
        }

        private void titleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Left-button drag on the title bar moves the window.
            DragMove();
        }
    }
}
