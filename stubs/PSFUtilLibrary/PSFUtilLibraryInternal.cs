// Stand-in for the native core of the disk utility library that the mixed-mode wrapper (012)
// calls: native heap, format engine, disk information, volume and partition control. It keeps
// the record layouts that 012 reads by offset and works on SimulatedDrive.Current.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Sony.PSFUtilWrapper;

namespace PSFUtilLibrary
{
    /// <summary>
    /// Acts out the native disk utility core against the one drive in SimulatedDrive.Current. The
    /// format and layout calls change that drive's partition style, mount state, file system and
    /// label. getDiskInfoWrapper copies the drive's member disks and SMART tables, at fixed
    /// offsets, into a zeroed 2488-byte block on the native heap. Each format call stores its
    /// result in the engine's lastError, and getLastExceptionWrapper copies that record into a new
    /// heap record. A progress callback set with setProgressCallback is held through a GCHandle and
    /// is called in 10% steps before any change is made. The free functions release the native
    /// strings and the handle that these records own.
    /// </summary>
    public static unsafe class PSFUtilLibraryInternal
    {
        #region Records read by 012

        /// <summary>
        /// Last error of a format wrapper: code at 0, text at 8, action at 32, error number at 36,
        /// error code text at 40.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 64)]
        public struct PSFUtilExceptionWrapperImpl
        {
            [FieldOffset(0)] public long code;
            [FieldOffset(8)] public std.basic_string_char what;
            [FieldOffset(32)] public int actionNo;
            [FieldOffset(36)] public int errorNo;
            [FieldOffset(40)] public std.basic_string_char errorCode;
        }

        /// <summary>
        /// Disk information block (2488 bytes). SMART entries are 12 bytes each, 30 per table.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 2488)]
        public struct PSFUtilInfoWrapperImpl
        {
            [FieldOffset(0)] public int sectorSize;
            [FieldOffset(8)] public long totalSectors;
            [FieldOffset(16)] public std.basic_string_char vendorId;
            [FieldOffset(40)] public std.basic_string_char productId;
            [FieldOffset(88)] public int partitionSystem;
            [FieldOffset(92)] public int lifeRate;
            [FieldOffset(96)] public std.basic_string_char model;
            [FieldOffset(120)] public std.basic_string_char serialNo;
            [FieldOffset(144)] public std.basic_string_char fwVersion;
            [FieldOffset(168)] public fixed byte smarts[SmartCount * 12];
            [FieldOffset(528)] public fixed byte thresholds[SmartCount * 12];
            [FieldOffset(888)] public fixed byte disks[MaxDisks * 796];
            [FieldOffset(2480)] public int raidMode;
            [FieldOffset(2484)] public int numOfDisk;
        }

        /// <summary>
        /// One member disk inside the information block (796 bytes).
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 796)]
        public struct DiskImpl
        {
            [FieldOffset(0)] public std.basic_string_char model;
            [FieldOffset(24)] public std.basic_string_char serialNo;
            [FieldOffset(48)] public std.basic_string_char fwVersion;
            [FieldOffset(72)] public int lifeRate;
            [FieldOffset(76)] public fixed byte smarts[SmartCount * 12];
            [FieldOffset(436)] public fixed byte thresholds[SmartCount * 12];
        }

        /// <summary>
        /// Format engine (72 bytes): progress callback handle and the last error record.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 72)]
        public struct PSFFormatWrapperImpl
        {
            [FieldOffset(0)] public IntPtr callback;
            [FieldOffset(8)] public PSFUtilExceptionWrapperImpl lastError;
        }

        private const int SmartCount = 30;
        private const int MaxDisks = 2;

        // Error numbers as 013's FormatProgressWindow.FormatResult reads them.
        private const int ErrOk = 0;
        private const int ErrCanceled = 9;
        private const int ErrOpenDisk = 10;
        private const int ErrOpenVolume = 50;

        // Partition system values as 004's PSFConst defines them.
        private const int PartitionOther = 0;
        private const int PartitionMbr = 1;
        private const int PartitionGpt = 2;

        private static readonly Guid BasicDataPartition = new Guid("ebd0a0a2-b9e5-4433-87c0-68b9b99b7c8e");

        #endregion

        #region Native heap and strings

        public static void* @new(uint size)
        {
            // The block is filled with zeros here, unlike C++ operator new, which leaves new
            // memory uninitialized. The records built on it, such as the unused SMART slots and
            // member-disk strings, count on starting at zero.
            var memory = (byte*)Marshal.AllocHGlobal((int)size);
            for (uint i = 0; i < size; i++)
            {
                memory[i] = 0;
            }
            return memory;
        }

        public static void delete(void* memory, uint size)
        {
            Marshal.FreeHGlobal((IntPtr)memory);
        }

        public static void deleteArray(void* memory)
        {
            Marshal.FreeHGlobal((IntPtr)memory);
        }

        public static sbyte* apply_basic_string___type_char(std.basic_string_char* value)
        {
            return value->c_str();
        }

        #endregion

        #region Format engine

        public static PSFFormatWrapperImpl* PSFFormatWrapper_make(PSFFormatWrapperImpl* memory)
        {
            memory->callback = IntPtr.Zero;
            SetLastError(memory, ErrOk, "");
            return memory;
        }

        public static void freePSFFormatWrapper(PSFFormatWrapperImpl* impl)
        {
            if (impl->callback != IntPtr.Zero)
            {
                GCHandle.FromIntPtr(impl->callback).Free();
                impl->callback = IntPtr.Zero;
            }
            impl->lastError.what.destroy();
            impl->lastError.errorCode.destroy();
        }

        public static void setProgressCallback(PSFFormatWrapperImpl* impl, ProgressCallbackDelegate callback)
        {
            if (impl->callback != IntPtr.Zero)
            {
                GCHandle.FromIntPtr(impl->callback).Free();
            }
            impl->callback = callback != null ? GCHandle.ToIntPtr(GCHandle.Alloc(callback)) : IntPtr.Zero;
        }

        /// <summary>
        /// Formats the whole disk: one MBR partition holding a new file system.
        /// </summary>
        public static bool formatDiskWrapper(PSFFormatWrapperImpl* impl, string disk, bool isBlankRequired, string volumeLabel, string filesystem)
        {
            var drive = SimulatedDrive.Current;
            if (!drive.IsNamed(disk))
            {
                return SetLastError(impl, ErrOpenDisk, "open disk failed: " + disk);
            }
            if (!Progress(impl))
            {
                return SetLastError(impl, ErrCanceled, "canceled");
            }
            drive.Style = PartitionStyles.MBR;
            drive.GptPartitions.Clear();
            drive.Mounted = true;
            drive.FileSystem = filesystem;
            drive.Label = volumeLabel ?? "";
            return SetLastError(impl, ErrOk, "");
        }

        /// <summary>
        /// Formats the mounted volume ("E:") in place.
        /// </summary>
        public static bool formatVolumeWrapper(PSFFormatWrapperImpl* impl, string drive, bool isBlankRequired, string volumeLabel, string filesystem)
        {
            var current = SimulatedDrive.Current;
            if (!current.IsVolume(drive) || !current.Mounted)
            {
                return SetLastError(impl, ErrOpenVolume, "open volume failed: " + drive);
            }
            if (!Progress(impl))
            {
                return SetLastError(impl, ErrCanceled, "canceled");
            }
            current.FileSystem = filesystem;
            current.Label = volumeLabel ?? "";
            return SetLastError(impl, ErrOk, "");
        }

        public static PSFUtilExceptionWrapper getLastExceptionWrapper(PSFFormatWrapperImpl* impl)
        {
            var copy = (PSFUtilExceptionWrapperImpl*)@new((uint)sizeof(PSFUtilExceptionWrapperImpl));
            copy->code = impl->lastError.code;
            copy->actionNo = impl->lastError.actionNo;
            copy->errorNo = impl->lastError.errorNo;
            copy->what.assign(new string(impl->lastError.what.c_str()));
            copy->errorCode.assign(new string(impl->lastError.errorCode.c_str()));
            return new PSFUtilExceptionWrapper(copy);
        }

        public static void freePSFUtilExceptionWrapper(PSFUtilExceptionWrapperImpl* impl, uint flags)
        {
            impl->what.destroy();
            impl->errorCode.destroy();
            // Bit 0 asks the destructor to free the record itself.
            if ((flags & 1u) != 0)
            {
                delete(impl, (uint)sizeof(PSFUtilExceptionWrapperImpl));
            }
        }

        /// <summary>
        /// The first volume of the disk, such as "E:", or empty when none is mounted.
        /// </summary>
        public static string findFirstDriveWrapper(PSFFormatWrapperImpl* impl, string disk)
        {
            var drive = SimulatedDrive.Current;
            return drive.IsNamed(disk) && drive.Mounted ? drive.VolumeLetter ?? string.Empty : string.Empty;
        }

        /// <summary>
        /// True when the PNP device id ("USBSTOR\DISK&amp;VEN_...") names the drive's vendor.
        /// </summary>
        public static bool checkVIDWrapper(PSFFormatWrapperImpl* impl, string deviceID)
        {
            return deviceID != null
                && deviceID.ToUpperInvariant().Contains("VEN_" + SimulatedDrive.Current.VendorId.ToUpperInvariant());
        }

        private static bool Progress(PSFFormatWrapperImpl* impl)
        {
            if (impl->callback == IntPtr.Zero)
            {
                return true;
            }
            var callback = (ProgressCallbackDelegate)GCHandle.FromIntPtr(impl->callback).Target;
            for (int percent = 0; percent <= 100; percent += 10)
            {
                // The callback returns false to stop the format.
                if (!callback(percent))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Records the result; the error code text ends in the error number so that 013's
        /// PSZFormatErrorCode.ConvertCode turns error 10 into "6010". Returns true for no error.
        /// </summary>
        private static bool SetLastError(PSFFormatWrapperImpl* impl, int errorNo, string what)
        {
            impl->lastError.code = errorNo;
            impl->lastError.errorNo = errorNo;
            impl->lastError.what.assign(what);
            impl->lastError.errorCode.assign(errorNo == ErrOk ? "" : (errorNo * 10).ToString("D8"));
            return errorNo == ErrOk;
        }

        #endregion

        #region Disk information

        /// <summary>
        /// Reads the drive into a new information block; null, with the error recorded, when the
        /// disk cannot be opened.
        /// </summary>
        public static PSFUtilInfoWrapper getDiskInfoWrapper(PSFFormatWrapperImpl* impl, string disk)
        {
            var drive = SimulatedDrive.Current;
            if (!drive.IsNamed(disk))
            {
                SetLastError(impl, ErrOpenDisk, "open disk failed: " + disk);
                return null;
            }
            var info = (PSFUtilInfoWrapperImpl*)@new((uint)sizeof(PSFUtilInfoWrapperImpl));
            info->sectorSize = drive.SectorSize;
            info->totalSectors = drive.TotalSectors;
            info->vendorId.assign(drive.VendorId);
            info->productId.assign(drive.ProductId);
            info->partitionSystem = drive.Style == PartitionStyles.MBR ? PartitionMbr
                : drive.Style == PartitionStyles.GPT ? PartitionGpt : PartitionOther;
            info->raidMode = (int)drive.RaidMode;
            info->numOfDisk = Math.Min(drive.Disks.Count, MaxDisks);
            info->lifeRate = info->numOfDisk > 0 ? 100 : 0;
            for (int i = 0; i < info->numOfDisk; i++)
            {
                var source = drive.Disks[i];
                var target = Disk(info, i);
                target->model.assign(source.Model);
                target->serialNo.assign(source.SerialNo);
                target->fwVersion.assign(source.FirmwareVersion);
                target->lifeRate = source.LifeRate;
                WriteSmarts(target->smarts, source.Smarts);
                WriteThresholds(target->thresholds, source.Thresholds);
                // The drive as a whole reports its weakest disk.
                info->lifeRate = Math.Min(info->lifeRate, source.LifeRate);
            }
            if (info->numOfDisk > 0)
            {
                var first = drive.Disks[0];
                info->model.assign(first.Model);
                info->serialNo.assign(first.SerialNo);
                info->fwVersion.assign(first.FirmwareVersion);
                WriteSmarts(info->smarts, first.Smarts);
                WriteThresholds(info->thresholds, first.Thresholds);
            }
            SetLastError(impl, ErrOk, "");
            return new PSFUtilInfoWrapper(info);
        }

        public static void freePSFUtilInfoWrapper(PSFUtilInfoWrapperImpl* impl)
        {
            impl->vendorId.destroy();
            impl->productId.destroy();
            impl->model.destroy();
            impl->serialNo.destroy();
            impl->fwVersion.destroy();
            for (int i = 0; i < MaxDisks; i++)
            {
                Disk(impl, i)->model.destroy();
                Disk(impl, i)->serialNo.destroy();
                Disk(impl, i)->fwVersion.destroy();
            }
        }

        /// <summary>
        /// The drive's SMART attributes: the used entries of its table.
        /// </summary>
        public static __SmartAttribute[] GetSmartAttributes(PSFUtilInfoWrapperImpl* impl)
        {
            return Array.FindAll(ReadSmarts(impl->smarts), a => a != null);
        }

        public static __SmartThreshold[] GetSmartThresholds(PSFUtilInfoWrapperImpl* impl)
        {
            return Array.FindAll(ReadThresholds(impl->thresholds), t => t != null);
        }

        /// <summary>
        /// One entry per member disk; unused SMART slots stay null.
        /// </summary>
        public static __DiskSpecificInformation[] GetDiskInformation(PSFUtilInfoWrapperImpl* impl)
        {
            var result = new __DiskSpecificInformation[impl->numOfDisk];
            for (int i = 0; i < result.Length; i++)
            {
                var disk = Disk(impl, i);
                result[i] = new __DiskSpecificInformation
                {
                    model = new string(disk->model.c_str()),
                    serial = new string(disk->serialNo.c_str()),
                    fwVersion = new string(disk->fwVersion.c_str()),
                    lifeRate = disk->lifeRate,
                    smarts = ReadSmarts(disk->smarts),
                    thresholds = ReadThresholds(disk->thresholds),
                };
            }
            return result;
        }

        private static DiskImpl* Disk(PSFUtilInfoWrapperImpl* impl, int index)
        {
            return (DiskImpl*)(impl->disks + index * sizeof(DiskImpl));
        }

        private static void WriteSmarts(byte* table, List<__SmartAttribute> smarts)
        {
            for (int i = 0; i < smarts.Count && i < SmartCount; i++)
            {
                byte* entry = table + i * 12;
                entry[0] = smarts[i].Id;
                entry[1] = smarts[i].Flags[0];
                entry[2] = smarts[i].Flags[1];
                entry[3] = smarts[i].Current;
                entry[4] = smarts[i].Worst;
                Marshal.Copy(smarts[i].Raw, 0, (IntPtr)(entry + 5), 6);
                entry[11] = smarts[i].Reserved;
            }
        }

        private static void WriteThresholds(byte* table, List<__SmartThreshold> thresholds)
        {
            for (int i = 0; i < thresholds.Count && i < SmartCount; i++)
            {
                byte* entry = table + i * 12;
                entry[0] = thresholds[i].Id;
                entry[1] = thresholds[i].Threshold;
                Marshal.Copy(thresholds[i].Reserved, 0, (IntPtr)(entry + 2), 10);
            }
        }

        /// <summary>
        /// An entry with id 0 is unused and reads as null.
        /// </summary>
        private static __SmartAttribute[] ReadSmarts(byte* table)
        {
            var result = new __SmartAttribute[SmartCount];
            for (int i = 0; i < SmartCount; i++)
            {
                byte* entry = table + i * 12;
                if (entry[0] == 0)
                {
                    continue;
                }
                var smart = new __SmartAttribute { Id = entry[0], Current = entry[3], Worst = entry[4], Reserved = entry[11] };
                smart.Flags[0] = entry[1];
                smart.Flags[1] = entry[2];
                Marshal.Copy((IntPtr)(entry + 5), smart.Raw, 0, 6);
                result[i] = smart;
            }
            return result;
        }

        private static __SmartThreshold[] ReadThresholds(byte* table)
        {
            var result = new __SmartThreshold[SmartCount];
            for (int i = 0; i < SmartCount; i++)
            {
                byte* entry = table + i * 12;
                if (entry[0] == 0)
                {
                    continue;
                }
                var threshold = new __SmartThreshold { Id = entry[0], Threshold = entry[1] };
                Marshal.Copy((IntPtr)(entry + 2), threshold.Reserved, 0, 10);
                result[i] = threshold;
            }
            return result;
        }

        #endregion

        #region Volume and partition control

        /// <summary>
        /// The layout of "\\.\PHYSICALDRIVEn"; null when there is no such drive.
        /// </summary>
        public static DriveLayoutInfo GetDriveLayoutInfo(string device)
        {
            var drive = SimulatedDrive.Current;
            if (!drive.IsNamed(device))
            {
                return null;
            }
            return new DriveLayoutInfo
            {
                gpt = drive.Style == PartitionStyles.GPT ? new DriveLayoutGpt { gpt = drive.GptPartitions.ToArray() } : null
            };
        }

        /// <summary>
        /// Locks and dismounts each volume ("E:"); false when one is not on the drive.
        /// </summary>
        public static bool DismountVolume(string[] volumes)
        {
            var drive = SimulatedDrive.Current;
            if (volumes == null || !Array.TrueForAll(volumes, drive.IsVolume))
            {
                return false;
            }
            drive.Locked = true;
            drive.Mounted = false;
            return true;
        }

        /// <summary>
        /// Releases the lock that DismountVolume took; the volume mounts again.
        /// </summary>
        public static bool UnLockVolume(string volume)
        {
            var drive = SimulatedDrive.Current;
            if (!drive.IsVolume(volume) || !drive.Locked)
            {
                return false;
            }
            drive.Locked = false;
            drive.Mounted = true;
            return true;
        }

        /// <summary>
        /// Writes a new GPT with one basic data partition from 1 MiB to the backup table (the last
        /// 33 sectors) and returns its size in bytes; 0 when there is no such drive.
        /// </summary>
        public static ulong SetDriveLayoutExForGPT(string device)
        {
            var drive = SimulatedDrive.Current;
            if (!drive.IsNamed(device))
            {
                return 0;
            }
            ulong start = 1024 * 1024;
            ulong end = drive.Capacity - 33UL * (ulong)drive.SectorSize;
            if (end <= start)
            {
                return 0;
            }
            drive.Style = PartitionStyles.GPT;
            drive.GptPartitions = new List<PartitionInfoGpt> { new PartitionInfoGpt { partitionType = BasicDataPartition } };
            drive.FileSystem = "RAW";
            drive.Label = "";
            drive.Mounted = true;
            return end - start;
        }

        #endregion

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterDeviceNotification(void* handle);
    }
}
