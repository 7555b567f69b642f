/*
 * Writes a precomputed exFAT layout to a writer in a fixed order: the MBR, then the boot region
 * copied to its main, backup and two reserved offsets, then both FAT copies and the cluster heap.
 * Progress is reported twice, matching GetTotalTaskSize, and then OnFinish fires. Run catches
 * every exception, logs it and calls OnError instead of rethrowing, so callers learn of a failure
 * only through the callback.
 */
using Sony.MemoryCardManagementUtility.Lib.Progress;
using System;

namespace Sony.MemoryCardManagementUtility.SxS.Format
{
    class exFATFormat : IFormat
    {
        public OnProgressCallBack OnProgress { get; set; }
        public OnFinishCallBack OnFinish { get; set; }
        public OnErrorCallBack OnError { get; set; }
        private exFATParameter parameter;

        public int GetTotalTaskSize()
        {
            // Equals the number of onProgress calls made by mainTask.
            return 2;
        }

        public void Run(SxSWriter writer)
        {
            try
            {
                mainTask(writer);
            }
            catch (ExceptionDriveError ex)
            {
                SxSDebugLog.WriteLine("Format failed : " + ex.Reason.ToString(), ((int)ex.Reason).ToString());
                onError();
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine(ex.ToString(), ex.GetType().ToString());
                onError();
            }
        }

        public exFATFormat(exFATParameter param)
        {
            this.parameter = param;
        }

        private void mainTask(SxSWriter writer)
        {
            // The same BootRegion_Data and BootRegionSize are written at all four boot region
            // offsets.
            writer.Write(parameter.MBROffset, parameter.MBRSize, parameter.MBR_Data);
            writer.Write(parameter.MainBootRegionOffset, parameter.BootRegionSize, parameter.BootRegion_Data);
            writer.Write(parameter.BackupBootRegionOffset, parameter.BootRegionSize, parameter.BootRegion_Data);
            writer.Write(parameter.FirstReservedBootRegionOffset, parameter.BootRegionSize, parameter.BootRegion_Data);
            onProgress();


            writer.Write(parameter.SecondReservedBootRegionOffset, parameter.BootRegionSize, parameter.BootRegion_Data);
            writer.Write(parameter.FATAOffset, (uint)parameter.FATSize, parameter.FATA_Data);
            writer.Write(parameter.FATBOffset, (uint)parameter.FATSize, parameter.FATB_Data);

            writer.Write(parameter.ClusterHeapOffset, parameter.ClusterHeapSize, parameter.ClusterHeap_Data);
            onProgress();

            onFinish();
        }

        private void onProgress()
        {
            // Each callback is optional: it is skipped when unset and otherwise receives empty
            // strings.
            if (OnProgress != null) OnProgress("");
        }

        private void onFinish()
        {
            if (OnFinish != null) OnFinish("");
        }

        private void onError()
        {
            if (OnError != null) OnError("", "");
        }
    }
}
