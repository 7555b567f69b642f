/*
 * Runs a firmware update job for an IProgressive host. The caller fills Destinations with groups
 * of drive letters, the host reads GetTotalTaskSize, then calls Run on a worker thread, and Cancel
 * may come from another thread. Run makes a new engine for each drive through
 * FWUpdaterEngine.GetFWUpdaterEngine, counts failures across every group and reports once at the
 * end, through OnError or OnFinish. The cancel flag and every callback are used only under
 * lock(this), so callbacks run while that lock is held.
 */
using System.Collections.Generic;
using Sony.MemoryCardManagementUtility.Lib.Progress;

namespace Sony.MemoryCardManagementUtility.SxS.Main.FWUpdate
{
    /// <summary>
    /// Runs the firmware update of the chosen drives for the progress window. The drives of a
    /// group are all set up (locked) before any of them is written, and closed after; a drive that
    /// is not ready (not locked, card inserted, up to date) or whose write fails counts as failed.
    /// One progress step per drive.
    /// </summary>
    public class FWUpdaterWrapper : IProgressive
    {
        private readonly FWUpdaterEngine.UpdateDevice device;
        private bool isCanceled;

        /// <summary>
        /// Each inner list is one group that Run sets up together. The caller fills it after
        /// construction; with an empty list, Run goes straight to OnFinish.
        /// </summary>
        public List<List<char>> Destinations { get; private set; }
        public string FinishedMessage { get; set; }
        public string SomeErrorMessage { get; set; }
        public string RunningMessage { get; set; }
        public string ErrorCodeFailed { get; set; }

        public OnProgressCallBack OnProgress { get; set; }
        public OnFinishCallBack OnFinish { get; set; }
        public OnErrorCallBack OnError { get; set; }

        public FWUpdaterWrapper(FWUpdaterEngine.UpdateDevice device)
        {
            this.device = device;
            this.Destinations = new List<List<char>>();
        }

        public long GetTotalTaskSize()
        {
            return FWUpdateHelper.GetCount(Destinations);
        }

        public void Run()
        {
            // Counts failures over all groups. With groups [E,F] and [G] where only F fails,
            // failed ends at 1 and Run reports OnError with SomeErrorMessage and ErrorCodeFailed.
            int failed = 0;
            foreach (List<char> group in Destinations)
            {
                // Cancel is checked before each group and once at the end, so a group that has
                // started still runs and closes its engines.
                if (IsCanceled()) return;

                var engines = new List<KeyValuePair<IFWUpdaterEngine, FWUpdaterDriveStatus>>();
                foreach (char drive in group)
                {
                    IFWUpdaterEngine engine = FWUpdaterEngine.GetFWUpdaterEngine(device);
                    // Setup gets isJustCheck false, so the engine tries to lock the drive, and the
                    // version check is on.
                    engines.Add(new KeyValuePair<IFWUpdaterEngine, FWUpdaterDriveStatus>(engine, engine.Setup(drive.ToString(), false, true)));
                }
                foreach (var item in engines)
                {
                    // The && short-circuits, so Execute runs only for drives that Setup reported
                    // ready.
                    if (!(item.Value.IsReadyForUpdate && item.Key.Execute()))
                    {
                        failed++;
                    }
                    Notify(RunningMessage);
                }
                foreach (var item in engines)
                {
                    // End runs for every engine of the group, ready or not, so each drive opened
                    // by Setup is closed again.
                    item.Key.End();
                }
            }

            lock (this)
            {
                // After Cancel, no result callback fires; Cancel has also set the callbacks to
                // null by then.
                if (isCanceled) return;
                if (failed != 0)
                {
                    OnError?.Invoke(SomeErrorMessage, ErrorCodeFailed);
                }
                else
                {
                    OnFinish?.Invoke(FinishedMessage);
                }
            }
        }

        public void Cancel()
        {
            lock (this)
            {
                // Notify and Run take the same lock, so once Cancel returns no callback can start.
                isCanceled = true;
                OnProgress = null;
                OnFinish = null;
                OnError = null;
            }
        }

        private bool IsCanceled()
        {
            lock (this)
            {
                return isCanceled;
            }
        }

        private void Notify(string message)
        {
            lock (this)
            {
                OnProgress?.Invoke(message);
            }
        }
    }
}
