/*
 * Wraps an opened SxS storage device with methods that build SCSI command blocks, send them
 * through the handle, and interpret the replies: device-type detection, firmware and driver
 * version checks, system, vendor and register information, blank-progress polling, firmware update
 * commands and serial ROM transfers. The command methods share one pattern: take a template from
 * the SCSICommand instance into SxSHandle.SCSICmd, patch big-endian fields into it, issue it with
 * IoctlScsi, IoctlScsiIn or IoctlScsiOut, and turn any exception into a logged false result.
 * Higher-level queries call GetDeviceType first, and each call sends its own INQUIRY. The device
 * type then picks the command variant, fallback path or version rule. Each call replaces the
 * command block held by the handle, so the bytes sent are always those the latest call wrote.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

using System.Security.Permissions;
using Sony.MemoryCardManagementUtility.SxS.SxSAccess.Internal;


namespace Sony.MemoryCardManagementUtility.SxS.SxSAccess
{
    // Inside this namespace the bare name would mean the namespace itself.
    using SxSAccess = Sony.MemoryCardManagementUtility.SxS.SxSAccess.Internal.SxSAccess;

    //********************************************************************************
    // SxSAccess Library
    //********************************************************************************

    /// <summary>
    /// 
    /// </summary>
    public class SxSAccessLib
    {
        /// <summary>
        /// Values 0 to 6 are the distinct device kinds. Every later member is an alias that shares
        /// one of those values, so a comparison or switch case written with an alias matches the
        /// same device as the first-listed name. Because values are shared, a switch can name each
        /// value only once, and ToString on a shared value may return any of its names.
        /// </summary>
        public enum DeviceType : uint
        {
            DeviceTypePCDriver = 0,
            DeviceTypeHanuman = 1,
            DeviceTypeHanumanJigu = 2,
            DeviceTypeSBAC_US20 = 3,
            DeviceTypeSBAC_US30 = 4,
            DeviceTypeSBAC_UT100 = 5,
            DeviceTypeUnknown = 6,
            // Names the callers use for the same types.
            Type0 = DeviceTypePCDriver, SxS1 = DeviceTypeHanuman, SxS2 = DeviceTypeHanumanJigu,
            SxS3 = DeviceTypeSBAC_US20, SxS30 = DeviceTypeSBAC_US30, SxS3_1 = DeviceTypeSBAC_UT100,
            E_SBAC_US20 = DeviceTypeSBAC_US20, E_SBAC_US30 = DeviceTypeSBAC_US30, E_SBAC_UT100 = DeviceTypeSBAC_UT100, E_SBAC_Unknown = DeviceTypeUnknown,
            DEVICE_DRIVE_TYPE_0 = DeviceTypePCDriver, DEVICE_DRIVE_TYPE_1 = DeviceTypeHanuman, DEVICE_DRIVE_TYPE_2 = DeviceTypeHanumanJigu,
            Internal = DeviceTypePCDriver, External = DeviceTypeHanuman, SxSOne = DeviceTypeHanumanJigu
        }

        /// <summary>
        /// IsOldDevice and CmpPCDriverVersion produce these values. Unnecessary means the current
        /// version is at or above the highest threshold. Recommend means it sits between
        /// thresholds, or, for the Jigu model, is below its single minimum. Necessary means it is
        /// below the lowest threshold. NONE, RECOMMEND and NOT_USE are aliases sharing the same
        /// three values.
        /// </summary>
        public enum UpdateStatus : uint
        {
            UpdateStatusUnnecessary = 0,
            UpdateStatusRecommend = 1,
            UpdateStatusNecessary = 2,
            NONE = UpdateStatusUnnecessary, RECOMMEND = UpdateStatusRecommend, NOT_USE = UpdateStatusNecessary
        }

        /// <summary>
        /// The member's byte value goes unchanged to IoctlSetPartitionInfo. 12 (0x0C) and 7 are the
        /// standard MBR partition-type bytes for FAT32 with LBA addressing and for the IFS type
        /// used by exFAT. FAT32 and exFAT are aliases of those two values.
        /// </summary>
        public enum PartitionType : byte
        {
            FAT32_XINT13 = 12,
            PARTITION_IFS = 7,
            FAT32 = FAT32_XINT13, exFAT = PARTITION_IFS
        }

        /// <summary>
        /// Reads the drive path from the access handle, and returns an empty string rather than
        /// throwing when no handle object exists.
        /// </summary>
        public string PhysicalDrive
        {
            get
            {
                // The constructor assigns SxSHandle, so this branch only matters if the field is
                // later set to null.
                if (SxSHandle == null)
                {
                    return string.Empty;
                }
                else
                {
                    return SxSHandle.PhysicalDrive;
                }
            }
        }

        /// <summary>
        /// ScsiCmd supplies the command-block templates. SxSHandle is the device connection that
        /// sends them. SxSHandle also carries the current command block, the last SCSI sense code
        /// and the last Win32 error, which later code reads right after a call fails.
        /// </summary>
        private SCSICommand ScsiCmd = null;
        private SxSAccess SxSHandle = null;

        // ***********************************************
        // Number of page settings

        // Number of bytes to access for each single page
        private const uint SxSPageSize = 2048;
        // Sony vender name.
        private const string TargetVenderName = "Sony";
        /// <summary>
        /// CheckSystemInformation tests both names as case-sensitive substrings of the
        /// ASCII-decoded names in the system information. Extra padding or text around them in the
        /// device's fields still passes.
        /// </summary>
        private const string TargetDeviceName = "SxS";

        // Maximum number of bytes for a single serial ROM transfer
        private const UInt16 SbacUs20MaxTransferSize = 2048;
        // Serial ROM transfer size alignment
        private const UInt16 SbacUs20MinTransferSize = 4;

        // ***********************************************
        // model name

        private byte[] ModelNameUS10 = {
                0x53, 0x6F, 0x6E, 0x79, 0x20, 0x20, 0x20, 0x20,
                0x53, 0x42, 0x41, 0x43, 0x2D, 0x55, 0x53, 0x31
            };

        /// <summary>
        /// GetDeviceType compares each model-name array, starting at its index 0, with 16 bytes of
        /// INQUIRY data beginning at offset 8. In standard INQUIRY data, bytes 8 to 15 are the
        /// vendor ID and 16 to 31 the product ID. Only the first 16 bytes of each array take part,
        /// so the extra trailing bytes in the US30 and UT100 arrays are not checked.
        /// </summary>
        private byte[] ModelNameUS20 = {
                0x53, 0x6F, 0x6E, 0x79, 0x20, 0x20, 0x20, 0x20,
                0x53, 0x42, 0x41, 0x43, 0x2D, 0x55, 0x53, 0x32
            };

        private byte[] ModelNameUS30 = {
                0x53, 0x6F, 0x6E, 0x79, 0x20, 0x20, 0x20, 0x20,
                0x53, 0x42, 0x41, 0x43, 0x2D, 0x55, 0x53, 0x33, 0x30
            };

        private byte[] ModelNameUT100 = {
                0x53, 0x6F, 0x6E, 0x79, 0x20, 0x20, 0x20, 0x20,
                0x53, 0x42, 0x41, 0x43, 0x2D, 0x55, 0x54, 0x31, 0x30, 0x30
            };

        private byte[] ModelNameSxS = {
                0x53, 0x6F, 0x6E, 0x79, 0x20, 0x20, 0x20, 0x20,
                0x53, 0x78, 0x53, 0x20, 0x20, 0x20, 0x20, 0x20
            };

        private byte[] DeviceName = {
                0x53, 0x78, 0x53, 0x20, 0x20, 0x20, 0x20, 0x20,
                0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20
            };

        // ***********************************************
        // Firmware Version

        // The firmware version for Hanuman
        private string HanumanFWVersion = "1.06";
        // The firmware version for Hanuman Jigu
        private string HanumanJiguFWVersion = "J006";
        // For PC driver "1.04.00.00000"
        private string PCDriverVersionUnnecessary = "1.04.00.00000";
        // For PC driver Necessary "1.01.00.00000"
        private string PCDriverVersionRecommended = "1.01.00.00000";
        // For PC driver "1.00.01.00000"
        private string PCDriverVersionNecessary = "1.00.01.00000";
        /// <summary>
        /// CmpHanumanFWVersion compares these SBAC minimums as invariant-culture decimal numbers
        /// against the four-character revision read from INQUIRY. For example, a reported "2.10"
        /// parses to 2.10, which is below 2.12, so IsOldDevice reports UpdateStatusNecessary for an
        /// SBAC_US20.
        /// </summary>
        private string SBAC_US20_FWVersion = "2.12";
        private string SBAC_US30_FWVersion = "2.16";
        private string SBAC_UT100_FWVersion = "2.16";

        /// <summary>
        /// 
        /// </summary>
        public SxSAccessLib()
        {
            // Both helper objects exist from construction on, but no device is attached until
            // SxSOpen succeeds. Commands sent before that go through a handle that has not been
            // opened.
            ScsiCmd = new SCSICommand();
            SxSHandle = new SxSAccess();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="Drive"></param>
        /// <returns></returns>
        public bool SxSOpen(string Drive)
        {
            // Opens the drive without asking for physical exclusivity. The private overload passes
            // false to SxSHandle.Open.
            return SxSOpen(Drive, false);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="Drive"></param>
        /// <returns></returns>
        public bool SxSOpenWithPhysicalLock(string Drive)
        {
            // Same as SxSOpen but passes true, asking the handle to open the drive with physical
            // exclusivity.
            return SxSOpen(Drive, true);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="Drive"></param>
        /// <param name="isPhysicalExclusive"></param>
        /// <returns></returns>
        bool SxSOpen(string Drive, bool isPhysicalExclusive)
        {
            // The result is whatever SxSHandle.Open returns. An exception from Open is logged with
            // its type name and reported as false, so callers only ever see a boolean.
            bool Success = true;

            try
            {
                Success = SxSHandle.Open(Drive, isPhysicalExclusive);
                if (Success == false)
                {
                    Success = false;
                }
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SxSOpen Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool SxSClose()
        {
            // Closes through the handle. A thrown exception is logged and becomes false, the same
            // as a reported close failure.
            bool Success = false;

            // multi access
            try
            {
                Success = SxSHandle.Close();
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SxSClose Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="SenseCode"></param>
        /// <returns></returns>
        public bool SCSICmdTestUnitReady(ref UInt32 SenseCode)
        {
            // Sends TEST UNIT READY, which has no data phase. The boolean says whether the ioctl
            // succeeded, and the device's condition comes back separately in SenseCode.
            bool Success = false;

            try
            {
                // command
                SxSHandle.SCSICmd = ScsiCmd.TestUnitReady;

                // Issue command
                Success = SxSHandle.IoctlScsi(SxSHandle.SCSICmd, (uint)SxSHandle.SCSICmd.Length);

                // The sense code is copied even when IoctlScsi returned false, which is how
                // IsBlankEnd sees the device's state. If an exception is thrown before this line,
                // SenseCode keeps the value the caller passed in.
                SenseCode = SxSHandle.SCSISenseCode;
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdTestUnitReady Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="Buffer"></param>
        /// <param name="Size"></param>
        /// <returns></returns>
        public bool SCSICmdInquiry(ref byte[] Buffer, byte Size)
        {
            bool Success = false;

            try
            {
                // command
                SxSHandle.SCSICmd = ScsiCmd.InquiryCommand;
                // Byte 4 of an INQUIRY block is the allocation length. Because Size is a byte, at
                // most 255 bytes can be requested. The same value is also the data length for
                // IoctlScsiIn, so Buffer must hold at least Size bytes. Callers in this class ask
                // for 36.
                SxSHandle.SCSICmd[4] = Size;

                // Issue command
                Success = SxSHandle.IoctlScsiIn(SxSHandle.SCSICmd, (uint)SxSHandle.SCSICmd.Length, Buffer, Size);
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdInquiry Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="Page"></param>
        /// <param name="Buffer"></param>
        /// <param name="Size"></param>
        /// <returns></returns>
        public bool SCSICmdModeSense10(byte Page, ref byte[] Buffer, byte Size)
        {
            bool Success = false;

            try
            {
                // command
                SxSHandle.SCSICmd = ScsiCmd.ModeSense10Command;
                // Byte 2 carries the page code. Callers here pass 0x20, and the value is sent
                // unchanged.
                SxSHandle.SCSICmd[2] = Page;
                // Only byte 8, the low byte of the 16-bit allocation length, is set. Byte 7 keeps
                // the template's value, so with a byte-sized Size the request stays at or below
                // 255 bytes.
                SxSHandle.SCSICmd[8] = Size;

                // Get strage information
                Success = SxSHandle.IoctlScsiIn(SxSHandle.SCSICmd, (uint)SxSHandle.SCSICmd.Length, Buffer, Size);
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdModeSense10 Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="Address"></param>
        /// <param name="Length"></param>
        /// <param name="Buffer"></param>
        /// <param name="Size"></param>
        /// <returns></returns>
        public bool SCSICmdRead10(UInt32 Address, UInt16 Length, ref byte[] Buffer, uint Size)
        {
            bool Success = false;

            try
            {
                // command
                SxSHandle.SCSICmd = ScsiCmd.Read10Command;
                // Address is split big-endian into bytes 2 to 5 and Length into bytes 7 and 8, as
                // in a standard READ(10) block. For example, Address 0x00012345 with Length 0x0010
                // gives bytes 2 to 5 = 00 01 23 45 and bytes 7 and 8 = 00 10. Size is the byte
                // count of the data phase, given separately from the block count in Length.
                SxSHandle.SCSICmd[2] = (byte)((Address & 0xFF000000) >> 24);
                SxSHandle.SCSICmd[3] = (byte)((Address & 0x00FF0000) >> 16);
                SxSHandle.SCSICmd[4] = (byte)((Address & 0x0000FF00) >> 8);
                SxSHandle.SCSICmd[5] = (byte)(Address & 0x000000FF);
                SxSHandle.SCSICmd[7] = (byte)((Length & 0xFF00) >> 8);
                SxSHandle.SCSICmd[8] = (byte)(Length & 0x00FF);
                //Issue command
                Success = SxSHandle.IoctlScsiIn(SxSHandle.SCSICmd, (uint)SxSHandle.SCSICmd.Length, Buffer, Size);
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdRead10 Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="Address"></param>
        /// <param name="Length"></param>
        /// <param name="Buffer"></param>
        /// <param name="Size"></param>
        /// <returns></returns>
        public bool SCSICmdWrite10(UInt32 Address, UInt16 Length, byte[] Buffer, uint Size)
        {
            bool Success = false;

            try
            {
                // command
                SxSHandle.SCSICmd = ScsiCmd.Write10Command;
                // Uses the same big-endian LBA and length layout as SCSICmdRead10, but sends
                // Buffer to the device with IoctlScsiOut. Size is the number of bytes taken from
                // Buffer for the data phase.
                SxSHandle.SCSICmd[2] = (byte)((Address & 0xFF000000) >> 24);
                SxSHandle.SCSICmd[3] = (byte)((Address & 0x00FF0000) >> 16);
                SxSHandle.SCSICmd[4] = (byte)((Address & 0x0000FF00) >> 8);
                SxSHandle.SCSICmd[5] = (byte)(Address & 0x000000FF);
                SxSHandle.SCSICmd[7] = (byte)((Length & 0xFF00) >> 8);
                SxSHandle.SCSICmd[8] = (byte)(Length & 0x00FF);
                //Issue command
                Success = SxSHandle.IoctlScsiOut(SxSHandle.SCSICmd, (uint)SxSHandle.SCSICmd.Length, Buffer, Size);
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdWrite10 Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="Address"></param>
        /// <param name="Length"></param>
        /// <param name="Buffer"></param>
        /// <param name="Size"></param>
        /// <returns></returns>
        public bool SCSICmdWrite10(UInt32 Address, UInt16 Length, byte[] Buffer, uint Size, uint Alignment)
        {
            bool Success = false;

            try
            {
                // command
                SxSHandle.SCSICmd = ScsiCmd.Write10Command;
                // Identical command block to the four-argument overload. The only difference is
                // that Alignment goes on to IoctlScsiOut, which decides how it is used.
                SxSHandle.SCSICmd[2] = (byte)((Address & 0xFF000000) >> 24);
                SxSHandle.SCSICmd[3] = (byte)((Address & 0x00FF0000) >> 16);
                SxSHandle.SCSICmd[4] = (byte)((Address & 0x0000FF00) >> 8);
                SxSHandle.SCSICmd[5] = (byte)(Address & 0x000000FF);
                SxSHandle.SCSICmd[7] = (byte)((Length & 0xFF00) >> 8);
                SxSHandle.SCSICmd[8] = (byte)(Length & 0x00FF);
                //Issue command
                Success = SxSHandle.IoctlScsiOut(SxSHandle.SCSICmd, (uint)SxSHandle.SCSICmd.Length, Buffer, Size, Alignment);
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdWrite10 Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool SCSICmdExBlank()
        {
            // Sends the blank command with no data phase, so the return value only reports whether
            // the ioctl succeeded. IsBlankEnd polls TEST UNIT READY to find out when the device
            // stops reporting its in-progress sense code.
            bool Success = false;

            try
            {
                // command
                SxSHandle.SCSICmd = ScsiCmd.BlankCommand;

                // Issue command
                Success = SxSHandle.IoctlScsi(SxSHandle.SCSICmd, (uint)SxSHandle.SCSICmd.Length);
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdExBlank Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool SCSICmdExSuperBlank()
        {
            // Same shape as SCSICmdExBlank but with the super-blank template. No data phase, and
            // no parameters are patched into the block.
            bool Success = false;

            try
            {
                // command
                SxSHandle.SCSICmd = ScsiCmd.SuperBlankCommand;

                // Issue command
                Success = SxSHandle.IoctlScsi(SxSHandle.SCSICmd, (uint)SxSHandle.SCSICmd.Length);
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdExSuperBlank Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="Buffer"></param>
        /// <param name="Size"></param>
        /// <returns></returns>
        public bool SCSICmdExReadResponseRegister(ref byte[] Buffer, uint Size)
        {
            // Reads the response register through a data-in transfer of Size bytes into Buffer.
            // The template is sent unpatched.
            bool Success = false;

            try
            {
                // command
                SxSHandle.SCSICmd = ScsiCmd.ReadResponseRegisterCommand;
                //	Get response register //
                Success = SxSHandle.IoctlScsiIn(SxSHandle.SCSICmd, (uint)SxSHandle.SCSICmd.Length, Buffer, Size);
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdExReadResponseRegister Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool SCSICmdExGetProgress()
        {
            // Sends the progress command with no data buffer. Only success or failure of the ioctl
            // comes back here, and no sense code is copied out by this method.
            bool Success = false;

            try
            {
                // command
                SxSHandle.SCSICmd = ScsiCmd.GetProgressCommand;

                // Issue command
                Success = SxSHandle.IoctlScsi(SxSHandle.SCSICmd, (uint)SxSHandle.SCSICmd.Length);
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdExGetProgress Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="PageAddress"></param>
        /// <param name="NumPage"></param>
        /// <returns></returns>
        public bool SCSICmdExErase(UInt32 PageAddress, Int16 NumPage)
        {
            bool Success = false;

            try
            {
                // command
                SxSHandle.SCSICmd = ScsiCmd.EraseCommand;
                // The 32-bit page address goes big-endian into bytes 5 to 8, and the 16-bit page
                // count into bytes 9 and 10. For example, PageAddress 0x00000400 with NumPage 8
                // gives bytes 5 to 8 = 00 00 04 00 and bytes 9 and 10 = 00 08. The command has no
                // data phase.
                SxSHandle.SCSICmd[5] = (byte)((PageAddress & 0xFF000000) >> 24);
                SxSHandle.SCSICmd[6] = (byte)((PageAddress & 0x00FF0000) >> 16);
                SxSHandle.SCSICmd[7] = (byte)((PageAddress & 0x0000FF00) >> 8);
                SxSHandle.SCSICmd[8] = (byte)(PageAddress & 0x000000FF);

                SxSHandle.SCSICmd[9] = (byte)((NumPage & 0xFF00) >> 8);
                SxSHandle.SCSICmd[10] = (byte)(NumPage & 0x00FF);
                // Issue command
                Success = SxSHandle.IoctlScsi(SxSHandle.SCSICmd, (uint)SxSHandle.SCSICmd.Length);
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdExErase Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="CmdCode"></param>
        /// <param name="Parameter1"></param>
        /// <param name="Parameter2"></param>
        /// <param name="Parameter3"></param>
        /// <param name="Buffer"></param>
        /// <param name="Size"></param>
        /// <returns></returns>
        public bool SCSICmdExSxSPassThroughOut(UInt16 CmdCode, UInt32 Parameter1, UInt16 Parameter2, byte Parameter3, byte[] Buffer, uint Size)
        {
            bool Success = false;

            try
            {
                // command
                SxSHandle.SCSICmd = ScsiCmd.SxSPassThroughOut;
                // All pass-through variants share one layout: CmdCode big-endian in bytes 3 and 4,
                // Parameter1 big-endian in bytes 5 to 8, Parameter2 big-endian in bytes 9 and 10,
                // and Parameter3 in byte 11. This variant then writes Size bytes of Buffer to the
                // device.
                SxSHandle.SCSICmd[3] = (byte)((CmdCode & 0xFF00) >> 8);
                SxSHandle.SCSICmd[4] = (byte)(CmdCode & 0x00FF);

                SxSHandle.SCSICmd[5] = (byte)((Parameter1 & 0xFF000000) >> 24);
                SxSHandle.SCSICmd[6] = (byte)((Parameter1 & 0x00FF0000) >> 16);
                SxSHandle.SCSICmd[7] = (byte)((Parameter1 & 0x0000FF00) >> 8);
                SxSHandle.SCSICmd[8] = (byte)(Parameter1 & 0x000000FF);

                SxSHandle.SCSICmd[9] = (byte)((Parameter2 & 0xFF00) >> 8);
                SxSHandle.SCSICmd[10] = (byte)(Parameter2 & 0x00FF);

                SxSHandle.SCSICmd[11] = (byte)Parameter3;
                // Issue command
                Success = SxSHandle.IoctlScsiOut(SxSHandle.SCSICmd, (uint)SxSHandle.SCSICmd.Length, Buffer, Size);
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdExSxSPassThroughOut Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="CmdCode"></param>
        /// <param name="Parameter1"></param>
        /// <param name="Parameter2"></param>
        /// <param name="Parameter3"></param>
        /// <param name="Buffer"></param>
        /// <param name="Size"></param>
        /// <returns></returns>
        public bool SCSICmdExSxSPassThroughIn(UInt16 CmdCode, UInt32 Parameter1, UInt16 Parameter2, byte Parameter3, ref byte[] Buffer, uint Size)
        {
            bool Success = false;

            try
            {
                // command
                SxSHandle.SCSICmd = ScsiCmd.SxSPassThroughIn;
                // Same field layout as the Out variant but with the data-in template, so the
                // device fills Buffer with up to Size bytes.
                SxSHandle.SCSICmd[3] = (byte)((CmdCode & 0xFF00) >> 8);
                SxSHandle.SCSICmd[4] = (byte)(CmdCode & 0x00FF);

                SxSHandle.SCSICmd[5] = (byte)((Parameter1 & 0xFF000000) >> 24);
                SxSHandle.SCSICmd[6] = (byte)((Parameter1 & 0x00FF0000) >> 16);
                SxSHandle.SCSICmd[7] = (byte)((Parameter1 & 0x0000FF00) >> 8);
                SxSHandle.SCSICmd[8] = (byte)(Parameter1 & 0x000000FF);

                SxSHandle.SCSICmd[9] = (byte)((Parameter2 & 0xFF00) >> 8);
                SxSHandle.SCSICmd[10] = (byte)(Parameter2 & 0x00FF);

                SxSHandle.SCSICmd[11] = (byte)Parameter3;
                // Issue command
                Success = SxSHandle.IoctlScsiIn(SxSHandle.SCSICmd, (uint)SxSHandle.SCSICmd.Length, Buffer, Size);
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdExSxSPassThroughIn Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="CmdCode"></param>
        /// <param name="Parameter1"></param>
        /// <param name="Parameter2"></param>
        /// <param name="Parameter3"></param>
        /// <param name="Buffer"></param>
        /// <param name="Size"></param>
        /// <returns></returns>
        public bool SCSICmdExSxSPassThroughF7Out(UInt16 CmdCode, UInt32 Parameter1, UInt16 Parameter2, byte Parameter3, byte[] Buffer, uint Size)
        {
            bool Success = false;

            try
            {
                // command
                SxSHandle.SCSICmd = ScsiCmd.SxSPassThroughF7Out;
                // Same field layout as the other pass-throughs but uses the F7 template.
                // SCSICmdExSxSPassThroughInReadMediaInfo chooses the F7 templates for the SBAC
                // device types. Its log text reuses the non-F7 method name.
                SxSHandle.SCSICmd[3] = (byte)((CmdCode & 0xFF00) >> 8);
                SxSHandle.SCSICmd[4] = (byte)(CmdCode & 0x00FF);

                SxSHandle.SCSICmd[5] = (byte)((Parameter1 & 0xFF000000) >> 24);
                SxSHandle.SCSICmd[6] = (byte)((Parameter1 & 0x00FF0000) >> 16);
                SxSHandle.SCSICmd[7] = (byte)((Parameter1 & 0x0000FF00) >> 8);
                SxSHandle.SCSICmd[8] = (byte)(Parameter1 & 0x000000FF);

                SxSHandle.SCSICmd[9] = (byte)((Parameter2 & 0xFF00) >> 8);
                SxSHandle.SCSICmd[10] = (byte)(Parameter2 & 0x00FF);

                SxSHandle.SCSICmd[11] = (byte)Parameter3;
                // Issue command
                Success = SxSHandle.IoctlScsiOut(SxSHandle.SCSICmd, (uint)SxSHandle.SCSICmd.Length, Buffer, Size);
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdExSxSPassThroughOut Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="CmdCode"></param>
        /// <param name="Parameter1"></param>
        /// <param name="Parameter2"></param>
        /// <param name="Parameter3"></param>
        /// <param name="Buffer"></param>
        /// <param name="Size"></param>
        /// <returns></returns>
        public bool SCSICmdExSxSPassThroughF7In(UInt16 CmdCode, UInt32 Parameter1, UInt16 Parameter2, byte Parameter3, ref byte[] Buffer, uint Size)
        {
            bool Success = false;

            try
            {
                // command
                SxSHandle.SCSICmd = ScsiCmd.SxSPassThroughF7In;
                // Data-in form of the F7 pass-through. It is the path
                // SCSICmdExSxSPassThroughInReadMediaInfo takes for SBAC_US20, SBAC_US30 and
                // SBAC_UT100 devices.
                SxSHandle.SCSICmd[3] = (byte)((CmdCode & 0xFF00) >> 8);
                SxSHandle.SCSICmd[4] = (byte)(CmdCode & 0x00FF);

                SxSHandle.SCSICmd[5] = (byte)((Parameter1 & 0xFF000000) >> 24);
                SxSHandle.SCSICmd[6] = (byte)((Parameter1 & 0x00FF0000) >> 16);
                SxSHandle.SCSICmd[7] = (byte)((Parameter1 & 0x0000FF00) >> 8);
                SxSHandle.SCSICmd[8] = (byte)(Parameter1 & 0x000000FF);

                SxSHandle.SCSICmd[9] = (byte)((Parameter2 & 0xFF00) >> 8);
                SxSHandle.SCSICmd[10] = (byte)(Parameter2 & 0x00FF);

                SxSHandle.SCSICmd[11] = (byte)Parameter3;
                // Issue command
                Success = SxSHandle.IoctlScsiIn(SxSHandle.SCSICmd, (uint)SxSHandle.SCSICmd.Length, Buffer, Size);
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdExSxSPassThroughIn Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="CmdCode"></param>
        /// <param name="Parameter1"></param>
        /// <param name="Parameter2"></param>
        /// <param name="Parameter3"></param>
        /// <returns></returns>
        public bool SCSICmdExSxSPassThroughNone(UInt16 CmdCode, UInt32 Parameter1, UInt16 Parameter2, byte Parameter3)
        {
            bool Success = false;

            try
            {
                // command
                SxSHandle.SCSICmd = ScsiCmd.SxSPassThroughNone;
                // Pass-through with no data phase. The fields are laid out as in the other
                // variants, and the block is sent through IoctlScsi, so only the ioctl's success
                // comes back.
                SxSHandle.SCSICmd[3] = (byte)((CmdCode & 0xFF00) >> 8);
                SxSHandle.SCSICmd[4] = (byte)(CmdCode & 0x00FF);

                SxSHandle.SCSICmd[5] = (byte)((Parameter1 & 0xFF000000) >> 24);
                SxSHandle.SCSICmd[6] = (byte)((Parameter1 & 0x00FF0000) >> 16);
                SxSHandle.SCSICmd[7] = (byte)((Parameter1 & 0x0000FF00) >> 8);
                SxSHandle.SCSICmd[8] = (byte)(Parameter1 & 0x000000FF);

                SxSHandle.SCSICmd[9] = (byte)((Parameter2 & 0xFF00) >> 8);
                SxSHandle.SCSICmd[10] = (byte)(Parameter2 & 0x00FF);

                SxSHandle.SCSICmd[11] = (byte)Parameter3;
                // Issue command
                Success = SxSHandle.IoctlScsi(SxSHandle.SCSICmd, (uint)SxSHandle.SCSICmd.Length);
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdExSxSPassThroughNone Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="Address"></param>
        /// <param name="Buffer"></param>
        /// <param name="Size"></param>
        /// <param name="Type"></param>
        /// <returns></returns>
        public bool SCSICmdExSxSPassThroughInReadMediaInfo(UInt32 Address, ref byte[] Buffer, uint Size, DeviceType Type)
        {
            bool Success = false;

            try
            {
                // Fixed pass-through arguments used for every media-information read. Only Address
                // varies between callers: GetSystemInformaion passes 0 and GetVenderSpec passes
                // 0xFFFFF800. Parameter2 and Parameter3 are both 1.
                UInt16 CmdCode = 0x0008;
                UInt32 Parameter1 = Address;
                UInt16 Parameter2 = 0x0001;
                byte Parameter3 = 0x01;


                // The three SBAC types need the F7 templates. PC driver, Hanuman, Jigu and Unknown
                // all use the plain pass-through, so adding a device type means deciding which
                // branch it belongs to.
                if (Type == DeviceType.DeviceTypeSBAC_US20 ||
                    Type == DeviceType.DeviceTypeSBAC_US30 ||
                    Type == DeviceType.DeviceTypeSBAC_UT100)
                {
                    Success = SCSICmdExSxSPassThroughF7In(CmdCode, Parameter1, Parameter2, Parameter3, ref Buffer, Size);
                }
                else
                {
                    Success = SCSICmdExSxSPassThroughIn(CmdCode, Parameter1, Parameter2, Parameter3, ref Buffer, Size);
                }
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdExSxSPassThroughInReadMediaInfo Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="Version"></param>
        /// <returns></returns>
        public bool SCSICmdExGetFWVersion(ref string Version)
        {
            bool Success = false;

            try
            {
                // The reply is read into one full page buffer of SxSPageSize bytes, and Version is
                // changed only when the ioctl succeeds.
                byte[] Buffer = new byte[SxSPageSize];

                SxSHandle.SCSICmd = ScsiCmd.GetFWVersionCommand;

                // Issue command
                Success = SxSHandle.IoctlScsiIn(SxSHandle.SCSICmd, (uint)SxSHandle.SCSICmd.Length, Buffer, SxSPageSize);
                if (Success == true)
                {
                    Encoding Asc = System.Text.Encoding.GetEncoding("ASCII");

                    Version = Asc.GetString(Buffer);
                    // The whole page is decoded as ASCII and cut at the first NUL. If the reply
                    // has no NUL, IndexOf returns -1, Remove throws, and the catch below reports
                    // false with Version unchanged.
                    Version = Version.Remove(Version.IndexOf("\0"));  // delete \0
                }
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdExGetFWVersion Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="Version"></param>
        /// <returns></returns>
        public bool SCSICmdGetSbacUS20FWVersion(ref string Version)
        {
            bool Success = false;

            try
            {
                byte[] Buffer = new byte[SxSPageSize];

                // The firmware revision comes from the standard INQUIRY reply rather than a vendor
                // command, so only 36 bytes are requested even though the buffer is a full page.
                Success = SCSICmdInquiry(ref Buffer, 36);

                if (Success == false)
                {
                    // This exception is caught by the first handler below, which returns false
                    // without logging. Other exceptions are logged.
                    throw new SxSAccessLibException("SCSICmdInquiry");
                }

                Encoding Asc = System.Text.Encoding.GetEncoding("ASCII");

                // In standard INQUIRY data, bytes 32 to 35 are the product revision level. Exactly
                // those four bytes become Version, with no trimming, and IsOldDevice uses this
                // reader for all three SBAC types.
                Version = Asc.GetString(Buffer, 32, 4);
            }
            catch (SxSAccessLibException)
            {
                Success = false;
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdExGetFWVersion Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool SCSICmdExStartUpdate(byte flag, byte[] Buffer, uint Size)
        {
            bool Success = false;

            try
            {
                // command
                SxSHandle.SCSICmd = ScsiCmd.StartUpdateCommand;
                // The flag goes in byte 3. The command is sent as a data-in transfer, so the
                // device can write up to Size bytes into Buffer.
                SxSHandle.SCSICmd[3] = flag;

                // Issue command
                Success = SxSHandle.IoctlScsiIn(SxSHandle.SCSICmd, (uint)SxSHandle.SCSICmd.Length, Buffer, Size);
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdExStartUpdate Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="number"></param>
        /// <param name="Length"></param>
        /// <param name="Buffer"></param>
        /// <param name="Size"></param>
        /// <returns></returns>
        public bool SCSICmdExFlashWrite(byte number, uint Length, byte[] Buffer, uint Size)
        {
            bool Success = false;

            try
            {
                // command
                SxSHandle.SCSICmd = ScsiCmd.FlashWriteCommand;
                // The number goes in byte 3 and Length big-endian in bytes 4 to 7. For example,
                // Length 0x00012000 gives 00 01 20 00. Size, the byte count sent from Buffer, is
                // passed separately and is not derived from Length.
                SxSHandle.SCSICmd[3] = number;
                SxSHandle.SCSICmd[4] = (byte)((Length & 0xFF000000) >> 24);
                SxSHandle.SCSICmd[5] = (byte)((Length & 0x00FF0000) >> 16);
                SxSHandle.SCSICmd[6] = (byte)((Length & 0x0000FF00) >> 8);
                SxSHandle.SCSICmd[7] = (byte)(Length & 0x000000FF);
                // Issue command
                Success = SxSHandle.IoctlScsiOut(SxSHandle.SCSICmd, (uint)SxSHandle.SCSICmd.Length, Buffer, Size);
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdExFlashWrite Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool SCSICmdExEndUpdate()
        {
            // Closes the update sequence with a no-data command. Only the ioctl's success is
            // returned.
            bool Success = false;

            try
            {
                // command
                SxSHandle.SCSICmd = ScsiCmd.EndUpdateCommand;

                // Issue command
                Success = SxSHandle.IoctlScsi(SxSHandle.SCSICmd, (uint)SxSHandle.SCSICmd.Length);
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdExEndUpdate Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="Version"></param>
        /// <returns></returns>
        public bool SCSICmdExGetDrvVersion(ref string Version)
        {
            bool Success = false;

            try
            {
                // Reads and trims the driver version the same way SCSICmdExGetFWVersion trims
                // firmware versions. IsOldDevice treats a failure here on a PC-driver device as a
                // sign of an older driver and falls back to GetOldDeviceDriverVersion.
                byte[] Buffer = new byte[SxSPageSize];

                SxSHandle.SCSICmd = ScsiCmd.GetDrvVersionCommand;

                // Issue command
                Success = SxSHandle.IoctlScsiIn(SxSHandle.SCSICmd, (uint)SxSHandle.SCSICmd.Length, Buffer, SxSPageSize);
                if (Success == true)
                {
                    Encoding Asc = System.Text.Encoding.GetEncoding("ASCII");

                    Version = Asc.GetString(Buffer);
                    Version = Version.Remove(Version.IndexOf("\0"));  // delete \0
                }
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdExGetDrvVersion Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="Enable"></param>
        /// <returns></returns>
        public bool SCSICmdExSbacUs20EnableVendor(bool Enable = true)
        {
            bool Success = false;

            try
            {
                // command
                SxSHandle.SCSICmd = ScsiCmd.SBAC_US20_ENABLE_VENDOR;

                // Byte 8 carries the switch: 1 when Enable is true and 0 otherwise. The default
                // argument enables.
                if (Enable)
                {
                    SxSHandle.SCSICmd[8] = 1;
                }
                else
                {
                    SxSHandle.SCSICmd[8] = 0;
                }

                // Issue command
                Success = SxSHandle.IoctlScsi(SxSHandle.SCSICmd, (uint)SxSHandle.SCSICmd.Length);
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdExSbacUs20EnableVendor Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="Address"></param>
        /// <param name="Length"></param>
        /// <param name="Buffer"></param>
        /// <param name="Size"></param>
        /// <returns></returns>
        bool SCSICmdExSbacUs20SromWrite(UInt16 Address, UInt16 Length, byte[] Buffer, uint Size)
        {
            bool Success = false;

            try
            {
                // Address and Length are widened to int before adding, so the sum cannot wrap. The
                // limit is 0xE000 - 0x6000 = 0x8000. For example, Address 0x7F00 with Length
                // 0x0200 gives 0x8100, which exceeds it. The throw goes to the general catch
                // below, which logs and returns false without touching the device.
                if ((Address + Length) > (0xE000 - 0x6000))
                {
                    SxSDebugLog.WriteLine("[SxSAccessLib] 0x8000 over write error." + Address.ToString());
                    throw new SxSAccessLibException("Srom Write address over.");
                }

                // command
                SxSHandle.SCSICmd = ScsiCmd.SBAC_US20_SROM_WRITE;
                // The 16-bit ROM address goes big-endian into bytes 4 and 5, and the byte length
                // into bytes 7 and 8.
                SxSHandle.SCSICmd[4] = (byte)((Address & 0xFF00) >> 8);
                SxSHandle.SCSICmd[5] = (byte)(Address & 0x00FF);
                SxSHandle.SCSICmd[7] = (byte)((Length & 0xFF00) >> 8);
                SxSHandle.SCSICmd[8] = (byte)(Length & 0x00FF);
                //Issue command
                //	Write access information //
                Success = SxSHandle.IoctlScsiOut(SxSHandle.SCSICmd, (uint)SxSHandle.SCSICmd.Length, Buffer, Size);
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdExSbacUs20SromWrite Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="Address"></param>
        /// <param name="Length"></param>
        /// <param name="Buffer"></param>
        /// <param name="Size"></param>
        /// <returns></returns>
        bool SCSICmdExSbacUs30SromWrite(UInt16 Address, UInt16 Length, byte[] Buffer, uint Size)
        {
            bool Success = false;

            try
            {
                // Same as the US20 writer except for the limit, 0xE000 - 0x2000 = 0xC000. It sends
                // the same SBAC_US20_SROM_WRITE template, and its exception log reuses the US20
                // method name.
                if ((Address + Length) > (0xE000 - 0x2000))
                {
                    SxSDebugLog.WriteLine("[SxSAccessLib] 0xC000 over write error." + Address.ToString());
                    throw new SxSAccessLibException("Srom Write address over.");
                }

                // command
                SxSHandle.SCSICmd = ScsiCmd.SBAC_US20_SROM_WRITE;
                SxSHandle.SCSICmd[4] = (byte)((Address & 0xFF00) >> 8);
                SxSHandle.SCSICmd[5] = (byte)(Address & 0x00FF);
                SxSHandle.SCSICmd[7] = (byte)((Length & 0xFF00) >> 8);
                SxSHandle.SCSICmd[8] = (byte)(Length & 0x00FF);
                //Issue command
                //	Write access information //
                Success = SxSHandle.IoctlScsiOut(SxSHandle.SCSICmd, (uint)SxSHandle.SCSICmd.Length, Buffer, Size);
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdExSbacUs20SromWrite Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="Address"></param>
        /// <param name="Length"></param>
        /// <param name="Buffer"></param>
        /// <param name="Size"></param>
        /// <returns></returns>
        public bool SCSICmdExSbacUs20SromWriteEx(UInt16 Address, UInt16 Length, byte[] Buffer, uint Size)
        {
            bool Success = false;

            try
            {
                // Splits Size bytes of Buffer into chunks of at most 2048 bytes and writes them at
                // consecutive ROM addresses. The Length argument is not used for chunking. If Size
                // is 0 the loop never runs and the method returns false.
                UInt16 SrcIndex = 0;
                UInt16 CurrentAddress = Address;
                byte[] SrcBuffer = new byte[SbacUs20MaxTransferSize];

                while (SrcIndex < Size)
                {
                    // The remaining count is narrowed to UInt16 before sizing the chunk. Item1 is
                    // the padded length to send and Item2 the number of real bytes.
                    Tuple<UInt16, UInt16> TransferSize = GetSromTransferSize((UInt16)(Size - SrcIndex));

                    // Only the real bytes are copied into the scratch buffer. When Item1 is
                    // larger, the pad bytes are whatever the buffer already held: zeros on the
                    // first pass, otherwise the tail of the previous chunk.
                    Array.Copy(Buffer, SrcIndex, SrcBuffer, 0, TransferSize.Item2);

                    // Each chunk is checked against the ROM limit by SCSICmdExSbacUs20SromWrite,
                    // so a transfer that would cross it stops at that chunk. Chunks already
                    // written stay written.
                    Success = SCSICmdExSbacUs20SromWrite(CurrentAddress, TransferSize.Item1, SrcBuffer, TransferSize.Item1);
                    if (Success == false)
                    {
                        break;
                    }

                    // The cursor and address advance by the padded length. On the last chunk this
                    // moves SrcIndex to or past Size, which ends the loop. For Size 4099 the
                    // chunks are 2048, 2048 and a padded 4 carrying 3 real bytes.
                    SrcIndex += TransferSize.Item1;
                    CurrentAddress += TransferSize.Item1;
                }
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdExSbacUs20SromWriteEx Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="Address"></param>
        /// <param name="Length"></param>
        /// <param name="Buffer"></param>
        /// <param name="Size"></param>
        /// <returns></returns>
        public bool SCSICmdExSbacUs30SromWriteEx(UInt16 Address, UInt16 Length, byte[] Buffer, uint Size)
        {
            bool Success = false;

            try
            {
                UInt16 SrcIndex = 0;
                UInt16 CurrentAddress = Address;
                // Chunking, padding and advancing are the same as in SCSICmdExSbacUs20SromWriteEx.
                // Only the per-chunk writer differs, and with it the 0xC000 address limit.
                byte[] SrcBuffer = new byte[SbacUs20MaxTransferSize];

                while (SrcIndex < Size)
                {
                    Tuple<UInt16, UInt16> TransferSize = GetSromTransferSize((UInt16)(Size - SrcIndex));

                    Array.Copy(Buffer, SrcIndex, SrcBuffer, 0, TransferSize.Item2);

                    Success = SCSICmdExSbacUs30SromWrite(CurrentAddress, TransferSize.Item1, SrcBuffer, TransferSize.Item1);
                    if (Success == false)
                    {
                        break;
                    }

                    SrcIndex += TransferSize.Item1;
                    CurrentAddress += TransferSize.Item1;
                }
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdExSbacUs30SromWriteEx Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// Returns the number of bytes to transfer and valid bytes from SromWrite
        /// </summary>
        /// <param name="Size"></param>
        /// <returns>Item1 : host to device size / Item2 : valid size</returns>
        Tuple<UInt16, UInt16> GetSromTransferSize(UInt16 Size)
        {
            // Chunks of 2048 bytes or more are capped at 2048, and nothing is padded. Smaller
            // remainders are rounded up to a multiple of 4. For example, Size 5 gives 5 % 4 = 1,
            // so the transfer is (5 / 4 + 1) * 4 = 8 with 5 valid bytes, while Size 904 gives 904
            // with 904 valid bytes. Size 0 gives (0, 0).
            UInt16 TransferSize = 0;
            UInt16 ValidSize = 0;

            if (Size >= SbacUs20MaxTransferSize)
            {
                TransferSize = SbacUs20MaxTransferSize;
                ValidSize = SbacUs20MaxTransferSize;
            }
            else
            {
                TransferSize = (UInt16)((Size % SbacUs20MinTransferSize == 0) ? Size : (((Size / SbacUs20MinTransferSize) + 1) * SbacUs20MinTransferSize));
                ValidSize = Size;
            }

            return new Tuple<UInt16, UInt16>(TransferSize, ValidSize);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="Address"></param>
        /// <param name="Length"></param>
        /// <param name="Buffer"></param>
        /// <param name="Size"></param>
        /// <returns></returns>
        public bool SCSICmdExSbacUs20SromRead(UInt16 Address, UInt16 Length, ref byte[] Buffer, uint Size)
        {
            bool Success = false;

            try
            {
                // command
                SxSHandle.SCSICmd = ScsiCmd.SBAC_US20_SROM_READ;
                // Same address and length layout as the SROM write, but as a data-in transfer into
                // Buffer. There is no address-limit check on reads.
                SxSHandle.SCSICmd[4] = (byte)((Address & 0xFF00) >> 8);
                SxSHandle.SCSICmd[5] = (byte)(Address & 0x00FF);
                SxSHandle.SCSICmd[7] = (byte)((Length & 0xFF00) >> 8);
                SxSHandle.SCSICmd[8] = (byte)(Length & 0x00FF);
                //Issue command
                //	Get access information //
                Success = SxSHandle.IoctlScsiIn(SxSHandle.SCSICmd, (uint)SxSHandle.SCSICmd.Length, Buffer, Size);
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdExSbacUs20SromRead Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="Address"></param>
        /// <param name="Length"></param>
        /// <param name="Buffer"></param>
        /// <param name="Size"></param>
        /// <returns></returns>
        public bool SCSICmdExSbacUs20SromReadEx(UInt16 Address, UInt16 Length, ref byte[] Buffer, uint Size)
        {
            bool Success = false;

            try
            {
                // Reads Size bytes in chunks sized by GetSromTransferSize. Each chunk reads the
                // padded length into the scratch buffer and copies only the real bytes into Buffer
                // at SrcIndex. Buffer must hold at least Size bytes. With Size 0 the result is
                // false, and on the first failed chunk the loop stops with the earlier chunks
                // already copied.
                UInt16 SrcIndex = 0;
                UInt16 CurrentAddress = Address;
                byte[] SrcBuffer = new byte[SbacUs20MaxTransferSize];

                while (SrcIndex < Size)
                {
                    Tuple<UInt16, UInt16> TransferSize = GetSromTransferSize((UInt16)(Size - SrcIndex));

                    Success = SCSICmdExSbacUs20SromRead(CurrentAddress, TransferSize.Item1, ref SrcBuffer, TransferSize.Item1);
                    if (Success == false)
                    {
                        break;
                    }

                    // The pad bytes read from the device past Item2 stay in the scratch buffer and
                    // never reach the caller's Buffer.
                    Array.Copy(SrcBuffer, 0, Buffer, SrcIndex, TransferSize.Item2);

                    SrcIndex += TransferSize.Item1;
                    CurrentAddress += TransferSize.Item1;
                }
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdExSbacUs20SromReadEx Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool FSCTLCmdLock()
        {
            // The initial true is always replaced, either by the handle's result or by false after
            // an exception. Lock, UnLock and Dismount are thin wrappers with the same shape.
            bool Success = true;

            // Ioctl_Lock
            try
            {
                // Issue command
                Success = SxSHandle.IoctlLock();
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] FSCTLCmdLock Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool FSCTLCmdUnLock()
        {
            bool Success = true;

            // Ioctl_Unlock
            try
            {
                // Issue command
                Success = SxSHandle.IoctlUnlock();
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] FSCTLCmdUnLock Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool FSCTLCmdDismount()
        {
            bool Success = true;

            try
            {
                // Issue command
                Success = SxSHandle.IoctlDismount();
            }
            catch (Exception ex)
            {
                // Unlike the other wrappers, this one logs only the exception text with no method
                // prefix.
                SxSDebugLog.WriteLine(ex.ToString(), ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="partitionType"></param>
        /// <returns></returns>
        public bool IOCTLCmdSetPartitionInfo(PartitionType partitionType)
        {
            bool success = false;

            try
            {
                // The enum is passed as its raw byte, so an undefined PartitionType value cast
                // from a number goes through unchecked.
                success = SxSHandle.IoctlSetPartitionInfo((byte)partitionType);
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine(ex.ToString(), ex.GetType().ToString());
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Get SxS device type.
        /// </summary>
        /// <param name="Type">Device type</param>
        /// <returns>true = success, false = error</returns>
        public bool GetDeviceType(ref DeviceType Type)
        {
            bool Success = true;

            try
            {
                byte[] Buffer = new byte[SxSPageSize];

                // Every call sends a fresh 36-byte INQUIRY. GetSystemInformaion, GetVenderSpec,
                // GetSxSRegister and IsOldDevice each call this method, so IsSxS ends up querying
                // the device several times.
                Success = SCSICmdInquiry(ref Buffer, 36);
                if (Success == false)
                {
                    SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdInquiry Error");
                    throw new SxSAccessLibException("SCSICmdInquiry");
                }

                // The checks run in this order and the first match wins. A model added to this
                // chain must not have a 16-byte prefix that an earlier entry already matches.
                if (ByteCmp(ModelNameUS10, 0, Buffer, 8, 16))
                {
                    SxSDebugLog.WriteLine("[SxSAccessLib] DeviceTypeHanuman1");

                    // ACB-UB1
                    Type = DeviceType.DeviceTypeHanuman;

                    // Jigu units answer with the same model name as Hanuman, so the firmware
                    // version is read to tell them apart.
                    string Version = "";
                    Success = SCSICmdExGetFWVersion(ref Version);
                    if (Success == false)
                    {
                        SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdExGetFWVersion Error");
                        throw new SxSAccessLibException("SCSICmdInquiry");
                    }

                    // A version string starting with 'J' marks the Jigu variant. An empty version
                    // makes this index throw, and the catch reports false.
                    if (Version[0] == 'J')
                    {
                        Type = DeviceType.DeviceTypeHanumanJigu;
                        SxSDebugLog.WriteLine("[SxSAccessLib] DeviceTypeHanumanJigu");
                    }
                }
                else if (ByteCmp(ModelNameUS20, 0, Buffer, 8, 16))
                {
                    SxSDebugLog.WriteLine("[SxSAccessLib] DeviceTypeSBAC_US20");

                    Type = DeviceType.DeviceTypeSBAC_US20;
                }
                else if (ByteCmp(ModelNameUS30, 0, Buffer, 8, 16))
                {
                    SxSDebugLog.WriteLine("[SxSAccessLib] DeviceTypeSBAC_US30");

                    Type = DeviceType.DeviceTypeSBAC_US30;
                }
                else if (ByteCmp(ModelNameUT100, 0, Buffer, 8, 16))
                {
                    SxSDebugLog.WriteLine("[SxSAccessLib] DeviceTypeSBAC_UT100");

                    Type = DeviceType.DeviceTypeSBAC_UT100;
                }
                else if (ByteCmp(ModelNameSxS, 0, Buffer, 8, 16))
                {
                    // Device model ID
                    SxSDebugLog.WriteLine("[SxSAccessLib] DeviceTypePCDriver");

                    Type = DeviceType.DeviceTypePCDriver;
                }
                else
                {
                    SxSDebugLog.WriteLine("[SxSAccessLib] DeviceTypeUnknown");

                    // An unrecognized model still sets Type, so callers see DeviceTypeUnknown
                    // together with a false result.
                    Type = DeviceType.DeviceTypeUnknown;

                    Success = false;

                }
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] GetDeviceType Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool IsSxSDrive()
        {
            bool Success = true;

            try
            {
                DeviceType Type = DeviceType.DeviceTypeUnknown;

                // The type itself is discarded. The drive counts as SxS exactly when GetDeviceType
                // recognizes one of the model names.
                Success = GetDeviceType(ref Type);

            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] IsSxSDrive Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="Info"></param>
        /// <param name="Vender"></param>
        /// <param name="Reg"></param>
        /// <returns></returns>
        public bool IsSxS(SxSSystemInformaion Info, SxSVenderSpecInformation Vender, SxSRegisterInformation Reg)
        {
            bool Success = true;

            try
            {
                uint SenseCode = 0;

                // Each step runs only if the previous one succeeded, and the first failure ends
                // the chain: ready check, system information, name check, vendor data, then
                // registers. The info objects passed in are filled as a side effect of the steps
                // that succeed.
                Success = SCSICmdTestUnitReady(ref SenseCode);
                if (Success == true)
                {
                    Success = GetSystemInformaion(Info);
                    if (Success == true)
                    {
                        Success = CheckSystemInformation(Info);
                        if (Success == true)
                        {
                            // Mode true makes a failed vendor-data read count as success, so
                            // devices without that data still pass. Vender is then left as it was.
                            Success = GetVenderSpec(Vender, true);
                            if (Success == true)
                            {
                                Success = GetSxSRegister(Reg);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] IsSxS Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

        private bool CheckSystemInformation(SxSSystemInformaion Info)
        {
            bool Success = false;

            // Both names are decoded in full as ASCII, so trailing padding or NULs stay in the
            // strings. That does not matter, because the test below looks for substrings.
            string VenderName = System.Text.Encoding.ASCII.GetString((byte[])Info.VenderName);
            string DeviceName = System.Text.Encoding.ASCII.GetString((byte[])Info.DeviceName);

            if (VenderName.Contains(TargetVenderName) && DeviceName.Contains(TargetDeviceName))
            {
                Success = true;
            }
            else
            {
                Success = false;
                SxSDebugLog.WriteLine("[SxSAccessLib] System information check NG:" + VenderName + "/" + DeviceName);
            }

            return Success;
        }

		/// <summary>
        /// 
		/// </summary>
		/// <param name="Info"></param>
		/// <returns></returns>
        public bool GetSystemInformaion(SxSSystemInformaion Info)
        {
            bool Success = true;

            try
            {
                byte[] Buffer = new byte[SxSPageSize];

                DeviceType Type = DeviceType.DeviceTypeUnknown;

                // The type decides both the read path and how a fallback reply is parsed, so a
                // detection failure ends the method before any information read.
                Success = GetDeviceType(ref Type);
                if (Success == false)
                {
                    SxSDebugLog.WriteLine("[SxSAccessLib] GetDeviceType Error");
                    throw new SxSAccessLibException("GetDeviceType");
                }

                // The primary source is the media-information page at address 0. On success the
                // whole page is handed to Info from offset 0.
                Success = SCSICmdExSxSPassThroughInReadMediaInfo(0x00, ref Buffer, SxSPageSize, Type);

                if (Success == true)
                {
                    Info.SetData(Buffer, SxSPageSize, 0x00);
                }
                else
                {
                    // SBAC_US20 has no fallback and fails here. The other types retry with MODE
                    // SENSE(10) page 0x20, asking for 255 bytes.
                    if (Type != DeviceType.DeviceTypeSBAC_US20)
                    {
                        Success = SCSICmdModeSense10(0x20, ref Buffer, 0xFF);

                        if (Success == false)
                        {
                            SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdModeSense10 Error");
                            throw new SxSAccessLibException("GetDeviceType");
                        }

                        // The fallback reply is parsed at offset 0x0C for PC-driver devices and
                        // 0x0A for both Hanuman models, which go through their own wrapper type.
                        // SBAC_US30 and SBAC_UT100 reach the default case and return false after
                        // the MODE SENSE succeeds.
                        switch (Type)
                        {
                            case DeviceType.DeviceTypePCDriver:
                                Info.SetData(Buffer, 0xFF, 0x0C);
                                break;
                            case DeviceType.DeviceTypeHanuman:
                                Info.SetData(new SxSSystemInformaionForHanuman(Buffer, 0xFF, 0x0A));
                                break;
                            case DeviceType.DeviceTypeHanumanJigu:
                                Info.SetData(new SxSSystemInformaionForHanuman(Buffer, 0xFF, 0x0A));
                                break;
                            case DeviceType.DeviceTypeUnknown:
                                Success = false;
                                break;
                            default:
                                Success = false;
                                break;
                        }
                    }
                    else
                    {
                        Success = false;
                    }

                }
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] GetSystemInformaion Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

		/// <summary>
        /// 
		/// </summary>
		/// <param name="Vender"></param>
		/// <param name="Mode"></param>
		/// <returns></returns>
        public bool GetVenderSpec(SxSVenderSpecInformation Vender, bool Mode = false)
        {
            bool Success = true;

            try
            {
                byte[] Buffer = new byte[SxSPageSize];

                DeviceType Type = SxSAccessLib.DeviceType.DeviceTypeUnknown;

                Success = GetDeviceType(ref Type);
                if (Success == false)
                {
                    SxSDebugLog.WriteLine("[SxSAccessLib] GetDeviceType Error");
                    throw new SxSAccessLibException("GetDeviceType");
                }

                // Vendor data comes from the media-information read at address 0xFFFFF800, using
                // the same F7 or plain pass-through choice as the system information.
                Success = SCSICmdExSxSPassThroughInReadMediaInfo(0xFFFFF800, ref Buffer, SxSPageSize, Type);

                if (Success == true)
                {
                    Vender.SetData(Buffer, SxSPageSize, 0x00);
                }
                else
                {
                    // With Mode true a failed read is reported as success and Vender is left
                    // untouched. A device-type failure still returns false whatever Mode is.
                    if (Mode == true )
                    {
                        Success = true;
                    }
                }
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] GetVenderSpec Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

		/// <summary>
        /// 
		/// </summary>
		/// <param name="Version"></param>
		/// <returns></returns>
        bool GetOldDeviceDriverVersion(ref string Version)
        {
            bool Success = true;

            try
            {
                // Version starts empty so every failure path leaves it empty rather than holding
                // the caller's old value.
                Version = string.Empty;

                byte[] Buffer = new byte[SxSPageSize];

                // Whether MODE SENSE page 0x20 works is what identifies the older driver levels.
                // Success maps to the recommended threshold string, a specific SCSI sense code
                // maps to the necessary one, and anything else fails.
                Success = SCSICmdModeSense10(0x20, ref Buffer, 0xFF);
                if (Success == false)
                {
                    // A nonzero Win32 error means the request itself failed at the OS level, so
                    // the sense code is not looked at. Only when the error is zero is the sense
                    // code compared with the one value that is accepted.
                    if (SxSHandle.win32LastError != 0)
                    {
                        SxSDebugLog.WriteLine("[SxSAccessLib] Device dirver version check(Mode Sense) failed. Error code:" + SxSHandle.win32LastError.ToString("X8"));
                        Success = false;
                    }
                    else if (SxSHandle.SCSISenseCode == 0x70052400)
                    {
                        SxSDebugLog.WriteLine("[SxSAccessLib] The versions of the device driver are less than 1.1.0.0");
                        Version = PCDriverVersionNecessary;
                        Success = true;
                    }
                    else
                    {
                        SxSDebugLog.WriteLine("[SxSAccessLib] Device dirver version check(Mode Sense) failed. Sense code:" + SxSHandle.SCSISenseCode.ToString("X8"));
                        Success = false;
                    }
                }
                else
                {
                    Version = PCDriverVersionRecommended;
                    SxSDebugLog.WriteLine("[SxSAccessLib] The versions of the device driver are more than 1.1.0.0");
                }
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] GetOldDeviceDriverVersion Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

		/// <summary>
        /// 
		/// </summary>
		/// <param name="Update"></param>
		/// <param name="Type"></param>
		/// <param name="NowVersion"></param>
		/// <param name="NecessaryVersion"></param>
		/// <returns></returns>
        public bool IsOldDevice(ref UpdateStatus Update, ref DeviceType Type, ref string NowVersion, ref string NecessaryVersion)
        {
            bool Success = true;
            bool IsVersionCheckPassed = true;

            // Update starts as Necessary, so any failure before a comparison runs leaves it there.
            // Type is also reset to Unknown before detection.
            Update = UpdateStatus.UpdateStatusNecessary;

            try
            {
                Type = DeviceType.DeviceTypeUnknown;

                string Version = "";

                Success = GetDeviceType(ref Type);
                if (Success == false)
                {
                    throw new SxSAccessLibException("GetDeviceType");
                }

                switch (Type)
                {
                    // For PC-driver devices NecessaryVersion reports the highest threshold.
                    // Versions come from the driver-version command first and from the MODE SENSE
                    // probe if that fails. CmpPCDriverVersion then chooses among all three
                    // UpdateStatus values.
                    case DeviceType.DeviceTypePCDriver:
                        NecessaryVersion = PCDriverVersionUnnecessary;

                        Success = SCSICmdExGetDrvVersion(ref Version);
                        if (Success == false)
                        {
                            // check old driver before 1.1.0.0.
                            Success = GetOldDeviceDriverVersion(ref Version);
                        }
                        if (Success == true)
                        {
                            Success = CmpPCDriverVersion(Version, ref Update);
                        }
                        break;
                    case DeviceType.DeviceTypeHanuman:
                        NecessaryVersion = HanumanFWVersion;

                        Success = SCSICmdExGetFWVersion(ref Version);
                        if (Success == true)
                        {
                            // The Hanuman and SBAC branches have only two outcomes: at or above
                            // the minimum is Unnecessary, below it is Necessary. A version string
                            // that does not parse as a decimal throws, and the catch returns
                            // false.
                            IsVersionCheckPassed = CmpHanumanFWVersion(Version, NecessaryVersion) ;                           
                            Update = IsVersionCheckPassed ? SxSAccessLib.UpdateStatus.UpdateStatusUnnecessary : SxSAccessLib.UpdateStatus.UpdateStatusNecessary;
                        }
                        break;
                    case DeviceType.DeviceTypeSBAC_US20:
                        NecessaryVersion = SBAC_US20_FWVersion;

                        Success = SCSICmdGetSbacUS20FWVersion(ref Version);
                        if (Success == true)
                        {
                            IsVersionCheckPassed = CmpHanumanFWVersion(Version, NecessaryVersion);
                            Update = IsVersionCheckPassed ? SxSAccessLib.UpdateStatus.UpdateStatusUnnecessary : SxSAccessLib.UpdateStatus.UpdateStatusNecessary;
                        }
                        break;
                    case DeviceType.DeviceTypeSBAC_US30:
                        NecessaryVersion = SBAC_US30_FWVersion;

                        // SBAC_US30 and SBAC_UT100 read their version with the same INQUIRY-based
                        // reader as SBAC_US20. Only the minimum differs.
                        Success = SCSICmdGetSbacUS20FWVersion(ref Version);
                        if (Success == true)
                        {
                            IsVersionCheckPassed = CmpHanumanFWVersion(Version, NecessaryVersion);
                            Update = IsVersionCheckPassed ? SxSAccessLib.UpdateStatus.UpdateStatusUnnecessary : SxSAccessLib.UpdateStatus.UpdateStatusNecessary;
                        }
                        break;
                    case DeviceType.DeviceTypeSBAC_UT100:
                        NecessaryVersion = SBAC_UT100_FWVersion;

                        Success = SCSICmdGetSbacUS20FWVersion(ref Version);
                        if (Success == true)
                        {
                            IsVersionCheckPassed = CmpHanumanFWVersion(Version, NecessaryVersion);
                            Update = IsVersionCheckPassed ? SxSAccessLib.UpdateStatus.UpdateStatusUnnecessary : SxSAccessLib.UpdateStatus.UpdateStatusNecessary;
                        }
                        break;
                    case DeviceType.DeviceTypeHanumanJigu:
                        NecessaryVersion = HanumanJiguFWVersion;

                        Success = SCSICmdExGetFWVersion(ref Version);
                        if (Success == true)
                        {
                            // A Jigu device below its minimum only gets Recommend, never
                            // Necessary.
                            IsVersionCheckPassed = CmpHanumanJiguFWVersion(Version, NecessaryVersion);
                            Update = (IsVersionCheckPassed) ? SxSAccessLib.UpdateStatus.UpdateStatusUnnecessary : SxSAccessLib.UpdateStatus.UpdateStatusRecommend;
                        }
                        break;
                    case DeviceType.DeviceTypeUnknown:
                        Success = false;
                        Version = "";
                        break;
                    default:
                        Success = false;
                        Version = "";
                        break;
                }

                // NowVersion is assigned only if no exception occurred. On the exception path both
                // NowVersion and NecessaryVersion may keep the caller's earlier values.
                NowVersion = Version;
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] IsOldDevice Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
        public bool IsBlankEnd()
        {
            bool Success = false;

            UInt32 SenseCode = 0;

            uint Timeout = 0;

            try
            {
                // Polls TEST UNIT READY every 100 ms for up to 100 tries, about 10 seconds in all.
                // The loop keeps going only while the ioctl succeeds and the sense code equals one
                // specific value.
                for (Timeout = 0; Timeout < 10000; Timeout += 100)
                {
                    // Inquire blank process situation.
                    Success = SCSICmdTestUnitReady(ref SenseCode);

                    // Leaving the loop on a different sense code keeps Success true, which is the
                    // completed case. Leaving because the ioctl failed returns false.
                    if (Success == false || SenseCode != 0x70062800)
                    {
                        break;
                    }

                    System.Threading.Thread.Sleep(100);
                }

                // Did TestUnitReady time out?
                if (Timeout >= 10000)
                {
                    // Timeout reaches 10000 only when all 100 polls saw the in-progress sense
                    // code, so running out of time is reported as false.
                    Success = false;
                }
            }
            catch (Exception)
            {
                Success = false;
            }

            return Success;
        }

		/// <summary>
        /// 
		/// </summary>
		/// <param name="Dest"></param>
		/// <param name="DestStart"></param>
		/// <param name="Src"></param>
		/// <param name="SrcStart"></param>
		/// <param name="CmpSize"></param>
		/// <returns></returns>
        bool ByteCmp(byte[] Dest, uint DestStart, byte[] Src, uint SrcStart, uint CmpSize)
        {
            bool Success = true;

            // Compare the byte string.
            uint i = 0;
            // Compares CmpSize bytes from each array starting at the given offsets and stops at
            // the first difference. The method returns true only when the loop ran to the end. An
            // offset range past either array's end throws IndexOutOfRangeException to the caller.
            for (i = 0; i < CmpSize; i++)
            {
                if (Dest[DestStart + i] != Src[SrcStart + i])
                {
                    break;
                }
            }

            if (i != CmpSize)
            {
                Success = false;
            }

            return Success;
        }

		/// <summary>
        /// 
		/// </summary>
		/// <param name="NowVersion"></param>
		/// <param name="Update"></param>
		/// <returns></returns>
        bool CmpPCDriverVersion(string NowVersion, ref UpdateStatus Update)
        {
            bool Success = true;

            // Versions must have exactly four dot-separated numeric parts, as the version constants
            // do ("1.04.00.00000"); any other count sets Success false and leaves Update Unnecessary.
            string[] SplitNowVersion = NowVersion.Split('.');
            string[] SplitUnnecessaryVersion= PCDriverVersionUnnecessary.Split('.');
            string[] SplitRecommendedVersion = PCDriverVersionRecommended.Split('.');

            // Update starts at Unnecessary and is only lowered by the two loops below, so a
            // version at or above both thresholds keeps it.
            Update = UpdateStatus.UpdateStatusUnnecessary;

            if (SplitNowVersion.Length != 4 || SplitUnnecessaryVersion.Length != 4 || SplitRecommendedVersion.Length  != 4)
            {
                Success = false;
                SxSDebugLog.WriteLine("[SxSAccessLib] PCDriverVersion Length Error");
            }
            else
            {
                // Fields are compared in order and the first differing field decides. For
                // example, 2.00 against 1.01 counts as higher because the first field 2 is
                // greater than 1.
                for (int i = 0; i < 4; i++)
                {
                    // First pass, against the recommended threshold "1.01.00.00000". For example,
                    // "1.00.01.00000" has field 0 equal and field 1 0 < 1, so the result is
                    // Necessary. uint.Parse throws on a non-numeric field, and IsOldDevice's catch
                    // turns that into false.
                    if (uint.Parse(SplitNowVersion[i]) > uint.Parse(SplitRecommendedVersion[i]))
                    {
                        break;
                    }
                    if(uint.Parse(SplitNowVersion[i]) < uint.Parse(SplitRecommendedVersion[i]))
                    {
                        Update = UpdateStatus.UpdateStatusNecessary;
                        break;
                    }
                }

                // Second pass, against "1.04.00.00000", only when the first pass passed. For
                // example, "1.02.00.00000" passes the first pass at field 1 (2 > 1) and then fails
                // here at field 1 (2 < 4), giving Recommend. A version exactly equal to the
                // recommended threshold also ends up as Recommend.
                if (Update == UpdateStatus.UpdateStatusUnnecessary)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (uint.Parse(SplitNowVersion[i]) > uint.Parse(SplitUnnecessaryVersion[i]))
                        {
                            break;
                        }
                        if (uint.Parse(SplitNowVersion[i]) < uint.Parse(SplitUnnecessaryVersion[i]))
                        {
                            Update = UpdateStatus.UpdateStatusRecommend;
                            break;
                        }
                    }
                }
            }

            return Success;
        }

		/// <summary>
        /// 
		/// </summary>
		/// <param name="NowVersion"></param>
		/// <param name="NecessaryVersion"></param>
		/// <returns></returns>
        bool CmpHanumanFWVersion(string NowVersion, string NecessaryVersion)
        {
            bool Success = true;
            System.Globalization.CultureInfo Ci = System.Globalization.CultureInfo.InvariantCulture;

            // The versions are compared as decimal numbers, not field by field, with invariant
            // culture so that '.' is the decimal point whatever the locale. For example, "1.05"
            // against "1.06" fails, while "1.10" passes because 1.1 > 1.06.
            if (double.Parse(NowVersion, Ci)  < double.Parse(NecessaryVersion, Ci))
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] HanumanFWVersion Error");
                Success = false;
            }

            return Success;
        }

		/// <summary>
        /// 
		/// </summary>
		/// <param name="NowVersion"></param>
		/// <param name="NecessaryVersion"></param>
		/// <returns></returns>
        bool CmpHanumanJiguFWVersion(string NowVersion, string NecessaryVersion)
        {
            bool Success = true;

            // Every 'J' becomes '0' and the rest is read as an unsigned integer. For example,
            // "J006" becomes 6 and "J010" becomes 10, so "J010" passes. Any other non-digit makes
            // uint.Parse throw, and IsOldDevice's catch turns that into false.
            NowVersion = NowVersion.Replace('J', '0');
            NecessaryVersion = NecessaryVersion.Replace('J', '0');

            if (uint.Parse(NowVersion) < uint.Parse(NecessaryVersion))
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] HanumanJiguFWVersion Error");
                Success = false;
            }

            return Success;
        }

		/// <summary>
        /// 
		/// </summary>
		/// <param name="Register"></param>
		/// <returns></returns>
        public bool GetSxSRegister(SxSRegisterInformation Register)
        {
            bool Success = false;

            try
            {
                byte[] Buffer = new byte[SxSPageSize];

                DeviceType Type = DeviceType.DeviceTypeUnknown;

                // device type
                Success = GetDeviceType(ref Type);
                if (Success == false)
                {
                    SxSDebugLog.WriteLine("[SxSAccessLib] GetDeviceType Error");
                    throw new SxSAccessLibException("GetDeviceType");
                }

                // Register data is read for any recognized type. The read command is the same for
                // every recognized type, with no per-type variant.
                if (Type != DeviceType.DeviceTypeUnknown)
                {
                    // Read Register
                    Success = SCSICmdExReadRegister(ref Buffer, SxSPageSize);

                    // A successful read hands the full page to Register. On failure, the only case
                    // accepted is a specific status value found in the buffer's last four bytes.
                    if (Success == true)
                    {
                        Register.SetData(Buffer, SxSPageSize);
                    }
                    else
                    {
                        // Offset 0x7FC is 2044, the last four bytes of the 2048-byte page, read as
                        // a UInt32 in the machine's byte order. If they hold that value, the
                        // device is treated as having no register support, marked unsupported, and
                        // the call succeeds.
                        if (BitConverter.ToUInt32(Buffer, 0x7FC) == 0x70052000)
                        {
                            Register.SetSupported(false);
                            Success = true;
                        }
                    }
                }
                else
                {
                    Register.SetSupported(false);
                    Success = true;
                }
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] GetExpireBit Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }

		/// <summary>
		/// 
		/// </summary>
		/// <param name="Buffer"></param>
		/// <param name="Size"></param>
		/// <returns></returns>
        public bool SCSICmdExReadRegister(ref byte[] Buffer, uint Size)
        {
            // Reads registers through a data-in transfer of Size bytes into Buffer. The template
            // is sent unpatched, and GetSxSRegister inspects Buffer even when this returns false.
            bool Success = false;

            try
            {
                // command
                SxSHandle.SCSICmd = ScsiCmd.ReadRegister;
                //	Get register //
                Success = SxSHandle.IoctlScsiIn(SxSHandle.SCSICmd, (uint)SxSHandle.SCSICmd.Length, Buffer, Size);
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine("[SxSAccessLib] SCSICmdExReadRegister Exception catch" + ex, ex.GetType().ToString());
                Success = false;
            }

            return Success;
        }
    }
}
