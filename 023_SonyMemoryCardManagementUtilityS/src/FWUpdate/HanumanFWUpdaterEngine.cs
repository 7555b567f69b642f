/*
 * Updates a US10 reader through SxSAccessLib, for one drive letter. Setup opens the volume, locks
 * it for a real update, and checks the device type, the media and the firmware version. Execute
 * loads the image from the assembly resources and streams it to flash, and End closes the handle.
 * All three use the same AccessLibInstance, so Setup must run first and one instance serves one
 * drive. Each step catches its own exceptions and answers with a status or false instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using Sony.MemoryCardManagementUtility.SxS.SxSAccess;

namespace Sony.MemoryCardManagementUtility.SxS.Main.FWUpdate
{
    /// <summary>
    /// US10 updater for one drive at a time: the image goes to the reader with the start, flash
    /// write and end update commands, in blocks of FlashBlockSize numbered from 0.
    /// </summary>
    internal class HanumanFWUpdaterEngine : IFWUpdaterEngine
    {
        /// <summary>
        /// The image may be at most 65536 bytes. This also keeps the block numbers in Execute
        /// within 0..15 for the byte cast.
        /// </summary>
        private const int MaxFWSize = 64 * 1024;
        private const int FlashBlockSize = 4 * 1024;
        private const string FWName = "US10_FW_V106_Update";
        private const string FWSize = "SBACUS10FWSize";
        private const string FWVersion = "SBACUS10FWVersion";

        private SxSAccessLib AccessLibInstance = new SxSAccessLib();
        /// <summary>
        /// The image, its declared size and the target version are read from this assembly's
        /// Properties.Resources.
        /// </summary>
        private ResourceManager RM = new ResourceManager("Sony.MemoryCardManagementUtility.SxS.Main.Properties.Resources", typeof(HanumanFWUpdaterEngine).Assembly);

        public FWUpdaterDriveStatus Setup(string Drive, bool isJustCheck = true, bool VersionCheck = true)
        {
            FWUpdaterDriveStatus driveStatus = new FWUpdaterDriveStatus();

            try
            {
                // Opens the volume path; drive "E" becomes \\.\E:.
                if (!AccessLibInstance.SxSOpenWithPhysicalLock(@"\\.\" + Drive + ":"))
                {
                    throw new FWUpdaterEngineException("SxSOpen Error");
                }

                // Locks only for a real update; a check-only Setup leaves IsLocked false.
                if (!isJustCheck && AccessLibInstance.FSCTLCmdLock())
                {
                    driveStatus.IsLocked = true;
                }

                // Both US10 variants take this update; the jig variant (version "Jnnn") always
                // counts as outdated.
                SxSAccessLib.DeviceType type = SxSAccessLib.DeviceType.DeviceTypeUnknown;
                if (!AccessLibInstance.GetDeviceType(ref type) ||
                    (type != SxSAccessLib.DeviceType.DeviceTypeHanuman && type != SxSAccessLib.DeviceType.DeviceTypeHanumanJigu))
                {
                    throw new FWUpdaterEngineException("It is not target device");
                }

                uint senseCode = 0;
                // A successful test unit ready means a card is in the reader.
                if (AccessLibInstance.SCSICmdTestUnitReady(ref senseCode))
                {
                    driveStatus.IsMediaExist = true;
                }

                if (VersionCheck)
                {
                    string version = "";
                    if (!AccessLibInstance.SCSICmdExGetFWVersion(ref version))
                    {
                        throw new FWUpdaterEngineException("SCSICmdExGetFWVersion Error");
                    }
                    // The versions are compared as numbers in invariant culture. A device at 1.05
                    // against a resource version of 1.06 gives 1.05 < 1.06, so the drive is not up
                    // to date.
                    driveStatus.IsUpToDate = !version.StartsWith("J") &&
                        FWUpdateCommon.DoubleParseInvariantCulture(version) >= FWUpdateCommon.DoubleParseInvariantCulture(RM.GetString(FWVersion));
                }

                driveStatus.IsValidDrive = true;
            }
            catch (Exception)
            {
                // Flags set before the failure, such as IsLocked and IsMediaExist, keep their
                // values.
                driveStatus.IsValidDrive = false;
            }

            return driveStatus;
        }

        public bool Execute()
        {
            try
            {
                uint length = uint.Parse(RM.GetString(FWSize));
                byte[] data = (byte[])RM.GetObject(FWName);
                // The declared size must equal the length of the resource bytes and must not
                // exceed 64 KB.
                if (length > MaxFWSize || data == null || length != data.Length)
                {
                    throw new FWUpdaterEngineException("FW Read Error");
                }

                if (!AccessLibInstance.SCSICmdExStartUpdate(0, new byte[4], 4))
                {
                    throw new FWUpdaterEngineException("Start update error");
                }
                // A 10000-byte image goes out as block 0 (4096 bytes), block 1 (4096 bytes) and
                // block 2 (1808 bytes).
                for (int offset = 0; offset < data.Length; offset += FlashBlockSize)
                {
                    byte[] block = new byte[Math.Min(FlashBlockSize, data.Length - offset)];
                    Array.Copy(data, offset, block, 0, block.Length);
                    if (!AccessLibInstance.SCSICmdExFlashWrite((byte)(offset / FlashBlockSize), (uint)block.Length, block, (uint)block.Length))
                    {
                        throw new FWUpdaterEngineException("Flash write error");
                    }
                }
                if (!AccessLibInstance.SCSICmdExEndUpdate())
                {
                    throw new FWUpdaterEngineException("End update error");
                }
                return true;
            }
            catch (Exception ex)
            {
                // A failing step lands here and returns false without sending the end update
                // command; the log line carries the exception.
                SxSDebugLog.WriteLine("[US10 FW Update] " + ex, ex.GetType().ToString() + "-" + ex.Message);
                return false;
            }
        }

        public bool End()
        {
            try
            {
                return AccessLibInstance.SxSClose();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// One drive per group.
        /// </summary>
        public List<List<KeyValuePair<char, bool>>> Grouping(List<KeyValuePair<char, bool>> drives)
        {
            List<List<KeyValuePair<char, bool>>> retval = new List<List<KeyValuePair<char, bool>>>();
            foreach (KeyValuePair<char, bool> item in drives)
            {
                // The input order is kept, and an empty input gives an empty result.
                retval.Add(new List<KeyValuePair<char, bool>> { item });
            }
            return retval;
        }
    }
}
