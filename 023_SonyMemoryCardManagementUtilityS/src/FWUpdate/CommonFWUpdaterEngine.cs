/*
 * Implements firmware update engines that open a drive through SxSAccessLib, check it, then write
 * a firmware image stored as a resource into the device's SROM and verify it. A caller uses an
 * engine in this order: Setup opens and inspects the drive and leaves the handle open in
 * AccessLibInstance, Execute loads and size-checks the image and passes it to TransferFW, and End
 * closes the handle. TransferFW wraps the virtual TransferFWCore between enabling and disabling
 * vendor mode. The base core runs six write or read-back steps with one retry each, while
 * AllFWUpdaterEngine replaces them with one whole-image write patched with bytes read from the
 * device. Subclasses only set resource keys and the expected device type, and Grouping decides
 * which drives are updated together.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Resources;
using System.Runtime.ExceptionServices;
using Microsoft.Win32.SafeHandles;
using Sony.MemoryCardManagementUtility.SxS.SxSAccess;
using Sony.MemoryCardManagementUtility.SxS.Shared;

namespace Sony.MemoryCardManagementUtility.SxS.Main.FWUpdate
{
    #region Implements of update classes

    /// <summary>
    /// Base engine whose six-step SROM sequence runs against the single device handle opened in
    /// Setup; subclasses configure it by overwriting the protected key and type fields in their
    /// constructors.
    /// </summary>
    internal class CommonFWUpdaterEngine : IFWUpdaterEngine
    {
		#region Definitions
        private string TargetDrive = "";
        /// <summary>
        /// One handle per engine instance: Setup opens it, every SROM read and write in Execute
        /// goes through it, and End closes it, so these calls must reach the same instance in that
        /// order.
        /// </summary>
        protected SxSAccess.SxSAccessLib AccessLibInstance;
        /// <summary>
        /// Resources are read by key from this manager: FWVersion, FWSize and FWName hold resource
        /// names, not the values themselves.
        /// </summary>
        protected ResourceManager RM;
        /// <summary>
        /// Left at E_SBAC_Unknown here, so on the base class alone Setup rejects any device whose
        /// reported type differs from Unknown; subclasses set the real type.
        /// </summary>
        protected SxSAccessLib.DeviceType UpdateType = SxSAccessLib.DeviceType.E_SBAC_Unknown;
        /// <summary>
        /// Number of extra attempts TransferFWCommon allows per step; with 1, each step runs at
        /// most twice before its exception propagates.
        /// </summary>
        private const int SendFWRetryCount = 1;
        /// <summary>
        /// Key of the string resource holding the update's version; Setup parses the looked-up
        /// value, not this key.
        /// </summary>
        protected string FWVersion = string.Empty;
        protected string FWSize = string.Empty;
        protected string FWName = string.Empty;
        /// <summary>
        /// Upper bound in bytes (65536) for the image size checked in Execute, and the size of the
        /// read-back buffers in the compare steps.
        /// </summary>
        protected const int MaxFWSize = 64 * 1024;
        protected string DebugDumpFileName = "";
        #endregion

        /// <summary>
        /// Both members are created before a derived constructor body runs, so subclasses only need
        /// to set the keys and UpdateType.
        /// </summary>
        public CommonFWUpdaterEngine()
        {
			AccessLibInstance = new SxSAccess.SxSAccessLib();
            RM = new ResourceManager("Sony.MemoryCardManagementUtility.SxS.Main.Properties.Resources", GetType().Assembly);
        }

        /// <summary>
        /// Returns a status object instead of throwing: any failure along the way sets IsValidDrive
        /// false, but flags already set before the failure (IsLocked, IsMediaExist, IsUpToDate)
        /// keep their values. The handle opened here is not closed on failure; End closes it.
        /// </summary>
        public FWUpdaterDriveStatus Setup(string Drive, bool isJustCheck=true, bool VersionCheck=true)
        {
            FWUpdaterDriveStatus driveStatus = new FWUpdaterDriveStatus();

            try
            {
                TargetDrive = Drive;

                // Builds a device path such as \\.\E: from a drive letter E.
                string szOpenFilePath = @"\\.\" + Drive + ":";

                if (!AccessLibInstance.SxSOpenWithPhysicalLock(szOpenFilePath))
                {
                    throw new FWUpdaterEngineException("SxSOpen Error");
                }

                // The extra FSCTL lock is only taken for a real update; in check-only mode (the
                // default) the drive is opened but not locked this way.
                if (!isJustCheck)
                {
                    if (AccessLibInstance.FSCTLCmdLock())
                    {
                        driveStatus.IsLocked = true;
                    }
                    // If it failed, ignore it
                }

                SxSAccessLib.DeviceType SbacType = SxSAccessLib.DeviceType.E_SBAC_Unknown;

                if (!AccessLibInstance.GetDeviceType(ref SbacType))
                { 
                    throw new FWUpdaterEngineException("GetDeviceType Error");
                }

                // A drive of another device type makes the whole drive invalid, not just out of
                // date, because the exception reaches the catch below.
                if (SbacType != UpdateType)
                {
                    throw new FWUpdaterEngineException("It is not target device");
                }

                uint uint32Status = 0;

                // A failed unit-ready check is not an error: it only leaves IsMediaExist false.
                if(AccessLibInstance.SCSICmdTestUnitReady(ref uint32Status))
                {
                    driveStatus.IsMediaExist = true;
                }

                // Both version strings are turned into doubles and compared numerically; a device
                // value equal to or above the resource value marks the drive up to date, e.g.
                // device 2.16 against resource 2.12.
                if(VersionCheck)
                {
                    string FirmwareVersion = "";
                    if (!AccessLibInstance.SCSICmdGetSbacUS20FWVersion(ref FirmwareVersion))
                    {
                        throw new FWUpdaterEngineException("SCSICmdGetSbacUS20FWVersion Error");
                    }

                    double DevFWVersion = FWUpdateCommon.DoubleParseInvariantCulture(FirmwareVersion);
                    // FWVersion is a resource key, so the version text comes from the resource
                    // table; a missing or unparsable value throws and marks the drive invalid.
                    double UpdFWVersion = FWUpdateCommon.DoubleParseInvariantCulture(RM.GetString(FWVersion));
                    if (DevFWVersion >= UpdFWVersion)
                    {
                        driveStatus.IsUpToDate = true;
                    }
                }

                // Reached only when no earlier step threw, so IsValidDrive true means the open,
                // type check and (if requested) version read all succeeded.
                driveStatus.IsValidDrive = true;

            }
            catch (Exception)
            {
                // Every exception is swallowed here, including parse failures, so callers must
                // read IsValidDrive rather than expect an exception.
                driveStatus.IsValidDrive = false;
            }

            return driveStatus;
        }

        /// <summary>
        /// Returns true only when the image passes both size checks and TransferFW completes
        /// without throwing; every failure is logged and turned into false. Setup must have opened
        /// the handle first.
        /// </summary>
        public bool Execute()
        {
            bool retval = false;
            
            try
            {
                // The expected size is a resource string parsed as uint; a value above MaxFWSize
                // stops before the image is read. For example, a size of 40000 with a 40000-byte
                // resource passes both checks, while a 39999-byte resource fails the second check.
                uint FWLength = uint.Parse(RM.GetString(FWSize));

                // Check FW size
                if (FWLength > MaxFWSize)
                {
                    throw new FWUpdaterEngineException("FW Size Error");
                }

                // Read FW
                byte[] Data = (byte[])RM.GetObject(FWName);

                // A missing image resource makes Data null, so this line throws
                // NullReferenceException, which the general catch below turns into false.
                if (FWLength != Data.Length)
                {
                    throw new FWUpdaterEngineException("FW Read Error");
                }

                // Transfer
                TransferFW(Data);

                // Set only after TransferFW returns, so any exception from vendor mode handling or
                // the core leaves retval false.
                retval = true;
            }
            catch (FWUpdaterEngineException fwex)
            {
                SxSDebugLog.WriteLine("[Common FW Update] FWUpdaterEngineException" + fwex, fwex.GetType().ToString() + "-" + fwex.Message);
                retval = false;
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[Common FW Update] Exception" + ex, ex.GetType().ToString());
                retval = false;
            }

            return retval;
        }

        /// <summary>
        /// Closes the handle Setup opened; a failed close is reported as false, never as an
        /// exception.
        /// </summary>
        public bool End()
        {
            bool retval = false;
            try
            {

                retval = AccessLibInstance.SxSClose();
                if (!retval)
                {
                    throw new FWUpdaterEngineException("SxSClose Error");
                }

            }
            catch (Exception)
            {
                retval = false;
            }

            return retval;
        }

        /// <summary>
        /// Any exception from the core or from disabling vendor mode leaves this method; if vendor
        /// mode cannot be enabled, the core never runs.
        /// </summary>
        private void TransferFW(byte[] data)
        {
            CommonFWData fwData = new CommonFWData(data);
            Exception transferEx = null;

            // Vendor mode is enabled before any SROM access; the finally block below disables it
            // on every path once enabling succeeded.
            if (AccessLibInstance.SCSICmdExSbacUs20EnableVendor(true))
            {
                try
                {
                    TransferFWCore(fwData);
                }
                catch (FWUpdaterEngineException ex2)
                {
                    // Recording the exception lets the finally block know a failure is already
                    // propagating, so a disable failure does not replace it.
                    transferEx = ex2;
                    throw transferEx;
                }
                catch (Exception ex)  // Other exceptions
                {
                    SxSDebugLog.WriteLine("[Common FW Update] WriteFW Unknown error." + ex);
                    // Non-engine exceptions are logged and wrapped so Execute's first catch
                    // handles every transfer failure the same way.
                    transferEx = new FWUpdaterEngineException("Write FW error:" + ex.GetType().ToString());
                    throw transferEx;
                }
                finally
                {
                    // Runs after success and after failure; a disable failure throws only when the
                    // transfer itself succeeded, so the update still reports false in that case.
                    if (!AccessLibInstance.SCSICmdExSbacUs20EnableVendor(false))
                    {
                        SxSDebugLog.WriteLine("[Common FW Update] Disable vendor error.");
                        if (transferEx == null)
                        {
                            throw new FWUpdaterEngineException("Vndor disable error");
                        }
                    }
                }
            }
            else
            {
                // Vendor enable error
                SxSDebugLog.WriteLine("[Common FW Update] Enable vendor error.");
                // Raised without touching the SROM, because the core is inside the enable branch.
                throw new FWUpdaterEngineException("Vendor enable error");
            }
        }


        /// <summary>
        /// Runs the steps in a fixed order, and any step that fails after its retry stops the rest.
        /// As a result, SignatureMainFW is written only after the firmware areas compare equal, and
        /// a failure partway leaves earlier writes on the device.
        /// </summary>
        protected virtual void TransferFWCore(CommonFWData fwData)
        {
            try
            {
                // Name built from the current time to the second, shared by every FileDump call in
                // this transfer.
                DebugDumpFileName = "FW_" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".bin";
                
                // Each write is followed by its own read-back compare, so a mismatch is found
                // before the next area is touched.
                TransferFWCommon(fwData, this.WriteSignature1);
                TransferFWCommon(fwData, this.CompareSignature1);

                TransferFWCommon(fwData, this.WriteFW);
                TransferFWCommon(fwData, this.CompareFW);

                // Replaces the default signature written in the first step at the same address
                // 0x7FFC.
                TransferFWCommon(fwData, this.WriteSignature2);
                TransferFWCommon(fwData, this.CompareSignature2);
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[Common FW Update] FW Update error", "Common FW Update error ");
                throw ex;
            }
        }

        /// <summary>
        /// Calls the step until it returns without throwing. Every failure is retried the same way,
        /// and a retry runs the whole step again, including writes that already succeeded within
        /// it.
        /// </summary>
        private void TransferFWCommon(CommonFWData fwData, Action<CommonFWData> action)
        {
            int RetryCount = 0;

            while (true)
            {
                try
                {
                    action(fwData);
                    break;
                }
                catch (Exception ex)
                {
                    // With SendFWRetryCount 1: first failure at RetryCount 0 retries and sets it
                    // to 1; a second failure fails this check and rethrows, so two attempts in
                    // all.
                    if (RetryCount < SendFWRetryCount)
                    {
                        SxSDebugLog.WriteLine("[Common FW Update] FW Update retry " + RetryCount, "Common FW Update retry " + RetryCount);
                        RetryCount++; // Retry
                        continue;
                    }
                    else
                    {
                        // Only the exception from the last attempt propagates; the earlier one is
                        // only logged.
                        throw ex;
                    }
                }
            }
        }


        /// <summary>
        /// Writes the header at 0x0004 and the default signature at 0x7FFC; the second write is
        /// skipped if the first fails.
        /// </summary>
        private void WriteSignature1(CommonFWData fwData)
        {
            if (!AccessLibInstance.SCSICmdExSbacUs20SromWriteEx(0x0004, (ushort)fwData.USB3380Header.Length, fwData.USB3380Header, (uint)fwData.USB3380Header.Length))
            {
                SxSDebugLog.WriteLine("[Common FW Update] SROM Write(0004h-000Bh) error.", "FW write error(1)");
                throw new FWUpdaterEngineException("Write (0004h-000Bh) error");
            }
            if (!AccessLibInstance.SCSICmdExSbacUs20SromWriteEx(0x7FFC, (ushort)CommonFWData.SignatureDefaultFW.Length, CommonFWData.SignatureDefaultFW, (uint)CommonFWData.SignatureDefaultFW.Length))
            {
                SxSDebugLog.WriteLine("[Common FW Update] SROM Write(7FFCh-7FFFh(1)) error.", "FW write error(2)");
                throw new FWUpdaterEngineException("Write (7FFCh-7FFFh(1)) error");
            }
        }

        /// <summary>
        /// Reads back both areas written by WriteSignature1 and compares them byte for byte with
        /// the source arrays.
        /// </summary>
        private void CompareSignature1(CommonFWData fwData)
        {
            // This buffer is passed by ref to each read. Only the first Length
            // bytes are compared.
            byte[] ReadBuffer = new byte[MaxFWSize];
            if (!AccessLibInstance.SCSICmdExSbacUs20SromReadEx(0x0004, (ushort)fwData.USB3380Header.Length, ref ReadBuffer, (uint)fwData.USB3380Header.Length))
            {
                SxSDebugLog.WriteLine("[Common FW Update] SROM Read(0004h-0007(1)h) error.", "FW read error(1)");
                throw new FWUpdaterEngineException("Read (0004h-0007h) error");
            }

            FileDump(DebugDumpFileName, ReadBuffer, 0x4, fwData.USB3380Header.Length);

            // ByteCmp compares from index 0 on both sides, so the read data must start at the
            // beginning of ReadBuffer.
            if (!ByteCmp(fwData.USB3380Header, ReadBuffer, fwData.USB3380Header.Length))
            {
                SxSDebugLog.WriteLine("[Common FW Update] SROM Compare(0004h-0007h(1)) error.", "FW compare error(1)");
                throw new FWUpdaterEngineException("Compare (0004h-0007h) error");
            }
            // Reuses the same buffer, so bytes beyond this read's length may still hold data from
            // the previous read, but they are outside the compared range.
            if (!AccessLibInstance.SCSICmdExSbacUs20SromReadEx(0x7FFC, (ushort)CommonFWData.SignatureDefaultFW.Length, ref ReadBuffer, (uint)CommonFWData.SignatureDefaultFW.Length))
            {
                SxSDebugLog.WriteLine("[Common FW Update] SROM Read(7FFCh-7FFFh) error.", "FW read error(2)");
                throw new FWUpdaterEngineException("Read (7FFCh-7FFFh) error");
            }

            FileDump(DebugDumpFileName, ReadBuffer, 0x7FFC, CommonFWData.SignatureDefaultFW.Length);

            if (!ByteCmp(CommonFWData.SignatureDefaultFW, ReadBuffer, CommonFWData.SignatureDefaultFW.Length))
            {
                SxSDebugLog.WriteLine("[Common FW Update] SROM Compare(7FFCh-7FFFh) error.", "FW compare error(2)");
                throw new FWUpdaterEngineException("Compare (7FFCh-7FFFh) error");
            }

        }
        /// <summary>
        /// Writes the three firmware areas at 0x0010, 0x00C0 and 0x7FF8 in that order; a failed
        /// write stops the later ones.
        /// </summary>
        private void WriteFW(CommonFWData fwData)
        {
            if (!AccessLibInstance.SCSICmdExSbacUs20SromWriteEx(0x0010, (ushort)fwData.UpdateFW1.Length, fwData.UpdateFW1, (uint)fwData.UpdateFW1.Length))
            {
                SxSDebugLog.WriteLine("[Common FW Update] SROM Write(0010h-009Fh) error.", "FW write error(3)");
                throw new FWUpdaterEngineException("Write (0010h-009Fh) error");
            }
            if (!AccessLibInstance.SCSICmdExSbacUs20SromWriteEx(0x00C0, (ushort)fwData.UpdateFW2.Length, fwData.UpdateFW2, (uint)fwData.UpdateFW2.Length))
            {
                SxSDebugLog.WriteLine("[Common FW Update] SROM Write(00C0h-77FFh) error.", "FW write error(4)");
                throw new FWUpdaterEngineException("Write (00C0h-77FFh) error");
            }
            if (!AccessLibInstance.SCSICmdExSbacUs20SromWriteEx(0x7FF8, (ushort)fwData.StartJMPAdr.Length, fwData.StartJMPAdr, (uint)fwData.StartJMPAdr.Length))
            {
                SxSDebugLog.WriteLine("[Common FW Update] SROM Write(7FF8h-7FFBh error.", "FW write error(5)");
                throw new FWUpdaterEngineException("Write (7FF8h-7FFBh) error");
            }
        }

        /// <summary>
        /// Read-back counterpart of WriteFW: each area is read into the reused 64 KiB buffer and
        /// compared over its own length before the next area is read.
        /// </summary>
        private void CompareFW(CommonFWData fwData)
        {
            byte[] ReadBuffer = new byte[MaxFWSize];
            if (!AccessLibInstance.SCSICmdExSbacUs20SromReadEx(0x0010, (ushort)fwData.UpdateFW1.Length, ref ReadBuffer, (uint)fwData.UpdateFW1.Length))
            {
                SxSDebugLog.WriteLine("[Common FW Update] SROM Read(0010h-009Fh) error.", "FW read error(3)");
                throw new FWUpdaterEngineException("Read (0010h-009Fh) error");
            }

            FileDump(DebugDumpFileName, ReadBuffer, 0x10, fwData.UpdateFW1.Length);

            if (!ByteCmp(fwData.UpdateFW1, ReadBuffer, fwData.UpdateFW1.Length))
            {
                SxSDebugLog.WriteLine("[Common FW Update] SROM Compare(0010h-009Fh) error.", "FW compare error(3)");
                throw new FWUpdaterEngineException("Compare (0010h-009Fh) error");
            }
            if (!AccessLibInstance.SCSICmdExSbacUs20SromReadEx(0x00C0, (ushort)fwData.UpdateFW2.Length, ref ReadBuffer, (uint)fwData.UpdateFW2.Length))
            {
                SxSDebugLog.WriteLine("[Common FW Update] SROM Read(00C0h-77FFh) error.", "FW read error(4)");
                throw new FWUpdaterEngineException("Read (00C0h-77FFh) error");
            }

            FileDump(DebugDumpFileName, ReadBuffer, 0xC0, fwData.UpdateFW2.Length);

            if (!ByteCmp(fwData.UpdateFW2, ReadBuffer, fwData.UpdateFW2.Length))
            {
                SxSDebugLog.WriteLine("[Common FW Update] SROM Compare(0010h-009Fh) error.", "FW compare error(4)");
                throw new FWUpdaterEngineException("Compare (0010h-009Fh) error");
            }
            if (!AccessLibInstance.SCSICmdExSbacUs20SromReadEx(0x7FF8, (ushort)fwData.StartJMPAdr.Length, ref ReadBuffer, (uint)fwData.StartJMPAdr.Length))
            {
                SxSDebugLog.WriteLine("[Common FW Update] SROM Read(7FF8h-7FFBh error.", "FW read error(5)");
                throw new FWUpdaterEngineException("Read (7FF8h-7FFBh) error");
            }

            FileDump(DebugDumpFileName, ReadBuffer, 0x7FF8, fwData.StartJMPAdr.Length);

            if (!ByteCmp(fwData.StartJMPAdr, ReadBuffer, fwData.StartJMPAdr.Length))
            {
                SxSDebugLog.WriteLine("[Common FW Update] SROM Compare(0010h-009Fh) error.", "FW compare error(5)");
                throw new FWUpdaterEngineException("Compare (0010h-009Fh) error");
            }
        }

        /// <summary>
        /// Writes the main signature over 0x7FFC; reached only after CompareFW has passed.
        /// </summary>
        private void WriteSignature2(CommonFWData fwData)
        {
            if (!AccessLibInstance.SCSICmdExSbacUs20SromWriteEx(0x7FFC, (ushort)CommonFWData.SignatureMainFW.Length, CommonFWData.SignatureMainFW, (uint)CommonFWData.SignatureMainFW.Length))
            {
                SxSDebugLog.WriteLine("[Common FW Update] SROM Write(7FFCh-7FFFh(2)) error.", "FW write error(6)");
                throw new FWUpdaterEngineException("TransferFW(7FFCh-7FFFh(2)) error");
            }
        }
        /// <summary>
        /// Final step of the base sequence; a mismatch here fails the transfer after all firmware
        /// areas were already written.
        /// </summary>
        private void CompareSignature2(CommonFWData fwData)
        {
            byte[] ReadBuffer = new byte[MaxFWSize];
            if (!AccessLibInstance.SCSICmdExSbacUs20SromReadEx(0x7FFC, (ushort)CommonFWData.SignatureMainFW.Length, ref ReadBuffer, (uint)CommonFWData.SignatureMainFW.Length))
            {
                SxSDebugLog.WriteLine("[Common FW Update] SROM Read(7FFCh-7FFFh(2)) error.", "FW read error(6)");
                throw new FWUpdaterEngineException("Read (7FFCh-7FFFh(2)) error");
            }

            FileDump(DebugDumpFileName, ReadBuffer, 0x7FFC, CommonFWData.SignatureMainFW.Length);

            if (!ByteCmp(CommonFWData.SignatureMainFW, ReadBuffer, CommonFWData.SignatureMainFW.Length))
            {
                SxSDebugLog.WriteLine("[Common FW Update] SROM Compare(7FFCh-7FFFh(2)) error.", "FW compare error(6)");
                throw new FWUpdaterEngineException("Compare (7FFCh-7FFFh(2)) error");
            }
        }

        /// <summary>
        /// Base rule puts each drive in its own group, keeping input order: [E, F] becomes [[E],
        /// [F]]. An empty input gives an empty list.
        /// </summary>
        public virtual List<List<KeyValuePair<char, bool>>> Grouping(List<KeyValuePair<char, bool>> drives)
        {
            // At US20/US30 usecase, the devices does not support tunneling concurrency.
            // so, update execution program does not check.
            List<List<KeyValuePair<char, bool>>> retval = new List<List<KeyValuePair<char, bool>>>();

            foreach (KeyValuePair<char, bool> item in drives)
            {
                List<KeyValuePair<char, bool>> tmpdrives = new List<KeyValuePair<char, bool>>();
                tmpdrives.Add(item);
                retval.Add(tmpdrives);
            }

            return retval;
        }

        /// <summary>
        /// Returns true when the first Length bytes of both arrays are equal. Either array being
        /// shorter than Length gives false, and Length 0 gives true without comparing.
        /// </summary>
        protected bool ByteCmp(byte[] buffer1, byte[] buffer2, int Length)
        {
            bool retVal = true;

            // Checking lengths first keeps the loop from indexing past either array.
            if ((buffer1.Length < Length) || (buffer2.Length < Length))
            {
                retVal = false;
            }
            else
            {
                // Stops at the first differing byte, e.g. {1,2,3} against {1,9,3} over length 3 is
                // false at index 1.
                for (int i = 0; i < Length; i++)
                {
                    if (buffer1[i] != buffer2[i])
                    {
                        retVal = false;
                        break;
                    }
                }
            }

            return retVal;
        }

        protected void FileDump(string FileName, byte[] Buffer, int Address, int Length)
        {
        }
    }


    /// <summary>
    /// US20 FW Update Class
    /// </summary>
    internal class SBACUS20FWUpdaterEngine : CommonFWUpdaterEngine
    {
        /// <summary>
        /// Sets the resource keys for image, size and version and the device type Setup must see;
        /// the base six-step transfer is used unchanged.
        /// </summary>
        public SBACUS20FWUpdaterEngine()
        {
            FWName = "US20_FW_V212_Update";
            FWSize = "SBACUS20FWSize";
            FWVersion = "SBACUS20FWVersion";
            UpdateType = SxSAccessLib.DeviceType.E_SBAC_US20;
        }
    }


    /// <summary>
    /// Engine that replaces the six-step transfer with one write of the whole image starting at
    /// address 0.
    /// </summary>
    internal class AllFWUpdaterEngine : CommonFWUpdaterEngine
    {
        public AllFWUpdaterEngine()
            : base()
        {
        }

        /// <summary>
        /// Ignores fwData and reads the image again from the resource by FWName. Because TransferFW
        /// calls this override directly, it runs once with no retry. It reads 4 bytes at 0x0003 and
        /// checks ReadBuffer[2]: 0x06 selects a 32-byte read at 0x00A0, 0x66 selects one at 0x0100,
        /// and any other value skips the read and the patch below.
        /// </summary>
        protected override void TransferFWCore(CommonFWData fwData)
        {
            // Sized for the 4-byte read at 0x0003 and the 32-byte reads below.
            byte[] ReadBuffer = new byte[4];
            byte[] HWVersion = new byte[32];

            // A failed read stops the update before the write, so the image never carries bytes
            // that were not read from the device.
            if (!AccessLibInstance.SCSICmdExSbacUs20SromReadEx(0x0003, 4, ref ReadBuffer, 4))
            {
                SxSDebugLog.WriteLine("[Common FW Update] SROM Read(0003h-0006h) error.", "FW read error");
                throw new FWUpdaterEngineException("Read (0003h-0006h) error");
            }

            if (ReadBuffer[2] == 0x06) // for UT100-16/32GB
            {
                if (!AccessLibInstance.SCSICmdExSbacUs20SromReadEx(0x00a0, 32, ref HWVersion, 32))
                {
                    SxSDebugLog.WriteLine("[Common FW Update] SROM Read(00A0h-00BFh) error.", "FW read error");
                    throw new FWUpdaterEngineException("Read (00A0h-00BFh) error");
                }
            }
            else if (ReadBuffer[2] == 0x66) // for UT100-64GB/128/256GB
            {
                if (!AccessLibInstance.SCSICmdExSbacUs20SromReadEx(0x0100, 32, ref HWVersion, 32))
                {
                    SxSDebugLog.WriteLine("[Common FW Update] SROM Read(0100h-011Fh) error.", "FW read error");
                    throw new FWUpdaterEngineException("Read (0100h-011Fh) error");
                }
            }

            // The image that is written, patched and compared is this object, not the copy Execute
            // checked.
            byte[] Data = (byte[])RM.GetObject(FWName);

            // Same condition as the read above, so the patch only uses bytes actually read into
            // HWVersion.
            if (ReadBuffer[2] == 0x06 || ReadBuffer[2] == 0x66)
            {
                // The same 32 bytes go to two places in the image, offsets 256 and 32928;
                // Array.Copy throws if the image is shorter than 32960 bytes, which stops the
                // update before the write.
                Array.Copy(HWVersion, 0, Data, 256, 32);
                Array.Copy(HWVersion, 0, Data, 32928, 32);
            }

            // The whole image goes out in one call with the Us30 write command, while the
            // read-back below uses the Us20 read command.
            if (!AccessLibInstance.SCSICmdExSbacUs30SromWriteEx(0x0000, (ushort)Data.Length, Data, (uint)Data.Length))
            {
                SxSDebugLog.WriteLine("[Common FW Update] SROM Write(0000h-0xBFFF) error.", "FW write error");
                throw new FWUpdaterEngineException("Write (0000h-0xBFFF) error");
            }

            // Buffer sized exactly to the image so the read-back and compare cover all of it.
            byte[] ReadBufferTest = new byte[Data.Length];
            if (!AccessLibInstance.SCSICmdExSbacUs20SromReadEx(0x0000, (ushort)Data.Length, ref ReadBufferTest, (uint)Data.Length))
            {
                SxSDebugLog.WriteLine("[Common FW Update] SROM Read(0000h-0xBFFF) error.", "FW read error");
                throw new FWUpdaterEngineException("Read (0000h-0xBFFF) error");
            }

            FileDump(DebugDumpFileName, ReadBufferTest, 0x0000, Data.Length);

            // The compare includes the patched 32-byte areas, so they must read back equal too.
            if (!ByteCmp(Data, ReadBufferTest, Data.Length))
            {
                SxSDebugLog.WriteLine("[Common FW Update] SROM Compare(0000h-0xBFFF) error.", "FW compare error");
                throw new FWUpdaterEngineException("Compare (0000h-0xBFFF) error");
            }
        }
    }


    /// <summary>
    /// US30 FW Update Class
    /// </summary>
    internal class SBACUS30FWUpdaterEngine : AllFWUpdaterEngine
    {
        /// <summary>
        /// Sets the keys and device type; the transfer is the whole-image one from
        /// AllFWUpdaterEngine.
        /// </summary>
        public SBACUS30FWUpdaterEngine()
            : base()
        {
            FWName = "US30_ALLFW_V216";
            FWSize = "SBACUS30FWSize";    // I chose this value for combonation with US20 name(size)
            FWVersion = "SBACUS30FWVersion";
            UpdateType = SxSAccessLib.DeviceType.E_SBAC_US30;

        }

    }

    /// <summary>
    /// UT100FW Update Class
    /// </summary>
    internal class SBACUT100FWUpdaterEngine : AllFWUpdaterEngine
    {
        /// <summary>
        /// Same whole-image transfer as the US30 engine, but with its own keys and a Grouping
        /// override.
        /// </summary>
        public SBACUT100FWUpdaterEngine()
            : base()
        {
            FWName = "UT100_ALLFW_V216";
            FWSize = "SBACUT100FWSize";
            FWVersion = "SBACUT100FWVersion";
            UpdateType = SxSAccessLib.DeviceType.E_SBAC_UT100;
        }

        /// <summary>
        /// Groups drives whose physical drives report the same parent serial string, e.g. E and F
        /// under parent X and G under Y give [[E, F], [G]]. Drives whose physical drive cannot be
        /// found are left out of every group.
        /// </summary>
        public override List<List<KeyValuePair<char, bool>>> Grouping(List<KeyValuePair<char, bool>> drives)
        {
            // At UT100 usecase, the devices support tunneling concurrency.
            // so, update execution program need to check and group them
            Dictionary<string, List<KeyValuePair<char, bool>>> GroupDict = new Dictionary<string, List<KeyValuePair<char, bool>>>();
            List<List<KeyValuePair<char, bool>>> retval;

            foreach (KeyValuePair<char, bool> drive in drives)
            {
                // Uses a separate handle per drive, so this works without Setup and does not touch
                // AccessLibInstance.
                string pdrive = GetPhysicalDrive(drive.Key.ToString());

                // An empty result covers both a failed open and an exception, and such a drive is
                // dropped, not kept as a group of its own.
                if (pdrive != String.Empty)
                {
                    string SerialString = GetParentSerialString(pdrive);
                    // The first drive seen with a given serial string creates its group; later
                    // drives with the same string join it in input order.
                    if (!GroupDict.ContainsKey(SerialString))
                    {
                        // Create new group
                        GroupDict.Add(SerialString, new List<KeyValuePair<char, bool>>());
                    }
                    GroupDict[SerialString].Add(drive);
                }
            }

            retval = new List<List<KeyValuePair<char, bool>>>();

            // Each group holds at least one drive, because a group is only created together with
            // its first drive.
            foreach (KeyValuePair<string,List<KeyValuePair<char,bool>>> item in GroupDict)
            {
                retval.Add(item.Value);
            }

            return retval;
        }

        /// <summary>
        /// Returns the physical drive reported for a drive letter, or an empty string if opening
        /// fails or anything throws.
        /// </summary>
        private string GetPhysicalDrive(string ldrive)
        {
            string pdrive = String.Empty;

            try
            {
                string path = @"\\.\" + ldrive + ":";
                // A fresh instance is opened and closed here, leaving the engine's own handle
                // alone.
                SxSAccessLib SxS = new SxSAccessLib();
                if (SxS.SxSOpen(path))
                {
                    pdrive = SxS.PhysicalDrive;
                }

                // Close is called whether or not the open succeeded.
                SxS.SxSClose();
            }
            catch(Exception)
            {
                pdrive = String.Empty;
            }

            return pdrive;
        }

        /// <summary>
        /// Looks up the serial strings of the physical drive and returns only the Parent value,
        /// which Grouping uses as its key.
        /// </summary>
        private string GetParentSerialString(string pdrive)
        {
            // Limit of the function
            // If the update program does not have correct information about UT100 via here,
            // Device Manager of Windows may not show the correct disk type UT100,
            // and instead show Generic USB Device.
            // So the update command may affect to the other devices XAVC-I Storage(UT100)
            
            // Here is 3rd layer.
            USBUtility.SerialStrings SerialString = USBUtility.GetSerialString(pdrive);
            // Drives that return the same Parent string are put into one group.
            return SerialString.Parent;


        }

    }



    #endregion Implements of update classes

}
