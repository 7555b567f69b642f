/*
 * Wraps native disk-utility objects behind disposable managed classes. PSFFormatWrapper allocates
 * and owns a native formatter; its methods format disks or volumes, check device IDs and read disk
 * information, handing back PSFUtilInfoWrapper and PSFUtilExceptionWrapper objects that each own a
 * native block. Those wrappers read fields straight from fixed byte offsets in their block, copy
 * native strings into managed ones, and free the block in Dispose. Each native access is followed
 * by GC.KeepAlive(this), so the wrapper stays reachable until the native call returns. The SMART,
 * disk-info and RAID types carry the data these reads return, and SemaphoreCtl provides a static
 * one-slot gate.
 */
using System;
using System.Runtime.InteropServices;
using static PSFUtilLibrary.PSFUtilLibraryInternal;

namespace Sony.PSFUtilWrapper
{
    /// <summary>
    /// U1 makes the bool return travel as a single byte instead of the four-byte Win32 BOOL that
    /// bool marshals to by default.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public delegate bool ProgressCallbackDelegate(int x);


    /// <summary>
    /// The fields add up to 12 bytes: 1 Id, 2 Flags, 1 Current, 1 Worst, 6 Raw and 1 Reserved. That
    /// is the size of one SMART attribute entry.
    /// </summary>
    public class __SmartAttribute
    {
        public byte Id;
        public byte[] Flags = new byte[2];
        public byte Current;
        public byte Worst;
        public byte[] Raw = new byte[6];
        public byte Reserved;

        /// <summary>
        /// The field initializers allocate Flags and Raw before this body runs, so the indexed
        /// writes cannot hit a null array.
        /// </summary>
        public __SmartAttribute()
        {
            Id = 0;
            Flags[0] = 0;
            Flags[1] = 0;
            Current = 0;
            Worst = 0;
            Raw[0] = 0;
            Raw[1] = 0;
            Raw[2] = 0;
            Raw[3] = 0;
            Raw[4] = 0;
            Raw[5] = 0;
            Reserved = 0;
        }
    }

    /// <summary>
    /// This entry is also 12 bytes: 1 Id, 1 Threshold and 10 Reserved.
    /// </summary>
    public class __SmartThreshold
    {
        public byte Id;
        public byte Threshold;
        public byte[] Reserved = new byte[10];

        public __SmartThreshold()
        {
            Id = 0;
            Threshold = 0;
            Reserved[0] = 0;
            Reserved[1] = 0;
            Reserved[2] = 0;
            Reserved[3] = 0;
            Reserved[4] = 0;
            Reserved[5] = 0;
            Reserved[6] = 0;
            Reserved[7] = 0;
            Reserved[8] = 0;
            Reserved[9] = 0;
        }
    }

    public class __DiskSpecificInformation
    {
        public string model;
        public string serial;
        public string fwVersion;
        /// <summary>
        /// lifeRate holds a boxed value. The constructor boxes an int 0, so a reader must unbox it
        /// as int.
        /// </summary>
        public ValueType lifeRate;
        public __SmartAttribute[] smarts;
        public __SmartThreshold[] thresholds;

        public __DiskSpecificInformation()
        {
            model = string.Empty;
            serial = string.Empty;
            fwVersion = string.Empty;
            lifeRate = 0;

            // Each array has 30 slots whose elements stay null until something fills them.
            smarts = new __SmartAttribute[30];
            thresholds = new __SmartThreshold[30];
        }
    }

    /// <summary>
    /// Takes ownership of the native exception block passed in. The getters read it at fixed
    /// offsets: 0 holds the 64-bit code, 8 the what string, 32 the action number, 36 the error
    /// number and 40 the error-code string. The block must still be live when a getter is called,
    /// so getters belong before Dispose.
    /// </summary>
    public class PSFUtilExceptionWrapper : IDisposable
    {
        unsafe PSFUtilExceptionWrapperImpl* impl;

        public unsafe PSFUtilExceptionWrapper(PSFUtilExceptionWrapperImpl* impl)
        {
            this.impl = impl;
        }

        /// <summary>
        /// Frees only when disposing is true, and the class has no finalizer, so the native block
        /// is released only through Dispose(). Nulling impl makes a second Dispose do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                unsafe
                {
                    var localImpl = this.impl;
                    if (localImpl != null)
                    {
                        global::PSFUtilLibrary.PSFUtilLibraryInternal.freePSFUtilExceptionWrapper(localImpl, 1u);
                        this.impl = null;
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        public ulong getCode()
        {
            unsafe
            {
                // The value is read as a signed 64-bit integer and reinterpreted, so a native -1
                // comes back as 18446744073709551615.
                var result = (ulong)(*(long*)this.impl);
                GC.KeepAlive(this);
                return result;
            }
        }

        public string getWhat()
        {
            unsafe
            {
                // The native string at offset 8 is converted by apply_basic_string___type_char and
                // copied into a new managed string, so the result stays usable after Dispose.
                var result = new String(global::PSFUtilLibrary.PSFUtilLibraryInternal.apply_basic_string___type_char((std.basic_string_char*)((nint)this.impl + 8)));
                GC.KeepAlive(this);
                return result;
            }
        }

        public int getPSFActionNo()
        {
            unsafe
            {
                var result = *((int*)((nint)this.impl + 32));
                GC.KeepAlive(this);
                return result;
            }
        }

        public int getPSFErrorNo()
        {
            unsafe
            {
                var result = *((int*)((nint)this.impl + 36));
                GC.KeepAlive(this);
                return result;
            }
        }

        public string getPSFErrorCode()
        {
            unsafe
            {
                var result = new String(global::PSFUtilLibrary.PSFUtilLibraryInternal.apply_basic_string___type_char((std.basic_string_char*)((nint)this.impl + 40)));
                GC.KeepAlive(this);
                return result;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Owns a native disk-information block. Offsets read: 0 sector size, 8 total sectors, 16
    /// vendor, 40 product, 88 partition system, 92 life rate, 96 model, 120 serial, 144 firmware,
    /// 2480 RAID mode and 2484 disk count. The int at 2484 ends at byte 2488, which is the size
    /// Dispose passes to delete.
    /// </summary>
    public class PSFUtilInfoWrapper : IDisposable
    {
        unsafe PSFUtilInfoWrapperImpl* impl;

        public unsafe PSFUtilInfoWrapper(PSFUtilInfoWrapperImpl* impl)
        {
            this.impl = impl;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                unsafe
                {
                    var localImpl = this.impl;
                    if (localImpl != null)
                    {
                        // The contents are freed first, then the 2488-byte block is deleted.
                        // Reversing the order would hand freePSFUtilInfoWrapper a pointer to
                        // memory already released.
                        global::PSFUtilLibrary.PSFUtilLibraryInternal.freePSFUtilInfoWrapper(localImpl);
                        global::PSFUtilLibrary.PSFUtilLibraryInternal.delete(localImpl, 2488u);
                        this.impl = null;
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        public int getSectorSize()
        {
            unsafe
            {
                var result = *(int*)this.impl;
                GC.KeepAlive(this);
                return result;
            }
        }

        public ulong getTotalSectors()
        {
            unsafe
            {
                var result = (ulong)(*(long*)((nint)this.impl + 8));
                GC.KeepAlive(this);
                return result;
            }
        }

        public string getVendorID()
        {
            unsafe
            {
                var result = new String(global::PSFUtilLibrary.PSFUtilLibraryInternal.apply_basic_string___type_char((std.basic_string_char*)((nint)this.impl + 16)));
                GC.KeepAlive(this);
                return result;
            }
        }

        public string getProductID()
        {
            unsafe
            {
                var result = new String(global::PSFUtilLibrary.PSFUtilLibraryInternal.apply_basic_string___type_char((std.basic_string_char*)((nint)this.impl + 40)));
                GC.KeepAlive(this);
                return result;
            }
        }

        public int getPartitionSystem()
        {
            unsafe
            {
                // Returns the raw native int. Nothing here maps it to PartitionStyles.
                var result = *(int*)((nint)this.impl + 88);
                GC.KeepAlive(this);
                return result;
            }
        }

        public int getLifeRate()
        {
            unsafe
            {
                var result = *(int*)((nint)this.impl + 92);
                GC.KeepAlive(this);
                return result;
            }
        }

        public string getModel()
        {
            unsafe
            {
                var result = new String(global::PSFUtilLibrary.PSFUtilLibraryInternal.apply_basic_string___type_char((std.basic_string_char*)((nint)this.impl + 96)));
                GC.KeepAlive(this);
                return result;
            }
        }

        public string getSerialNo()
        {
            unsafe
            {
                var result = new String(global::PSFUtilLibrary.PSFUtilLibraryInternal.apply_basic_string___type_char((std.basic_string_char*)((nint)this.impl + 120)));
                GC.KeepAlive(this);
                return result;
            }
        }

        public string getFWVer()
        {
            unsafe
            {
                var result = new String(global::PSFUtilLibrary.PSFUtilLibraryInternal.apply_basic_string___type_char((std.basic_string_char*)((nint)this.impl + 144)));
                GC.KeepAlive(this);
                return result;
            }
        }

        public __SmartAttribute[] getSmarts()
        {
            unsafe
            {
                // Unlike the offset reads, building the managed SMART array is left to the library
                // helper reached through the using static import.
                var result = GetSmartAttributes(this.impl);
                GC.KeepAlive(this);
                return result;
            }
        }

        public __SmartThreshold[] getThresholds()
        {
           
            unsafe
            {
                var result = GetSmartThresholds(this.impl);
                GC.KeepAlive(this);
                return result;
            }
        }

        public __DiskSpecificInformation[] getDiskInfos()
        {
            unsafe
            {
                var result = GetDiskInformation(this.impl);
                GC.KeepAlive(this);
                return result;
            }
        }

        public int getNumOfDisk()
        {
            unsafe
            {
                var result = *(int*)((nint)this.impl + 2484);
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Maps the raw int at offset 2480 to __RaidMode. Values 0 to 3 map one-to-one, and
        /// anything else, including a raw 4, 7 or -1, becomes RaidUnknown. For example, a raw 2
        /// yields JBOD. The result is a boxed Enum, so callers must cast it to __RaidMode.
        /// </summary>
        public Enum GetRaidMode()
        {
            unsafe
            {
                var rawMode = *(int*)((nint)this.impl + 2480);
                Enum result;
                switch(rawMode)
                {
                case 0:
                    result = __RaidMode.RAID0;
                    break;
                case 1:
                    result = __RaidMode.RAID1;
                    break;
                case 2:
                    result = __RaidMode.JBOD;
                    break;
                case 3:
                    result = __RaidMode.RaidNotSupported;
                    break;
                default:
                    result = __RaidMode.RaidUnknown;
                    break;
                }
                
                GC.KeepAlive(this);
                return result;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// The semaphore starts with one free slot and allows at most one, so only one holder passes
    /// WaitOne at a time.
    /// </summary>
    class SemaphoreCtl
    {
        private static System.Threading.Semaphore AccessSemaphore;

        static SemaphoreCtl(){
            
            AccessSemaphore = new System.Threading.Semaphore(1, 1);
        }

        /// <summary>
        /// Returns false when the timeout expires without getting the slot. Passing -1 waits
        /// indefinitely.
        /// </summary>
        public static bool WaitOne(int millisecondsTimeout)
        {
            return AccessSemaphore.WaitOne(millisecondsTimeout);
        }

        /// <summary>
        /// Returns the count before the release. Calling it while the slot is already free throws
        /// SemaphoreFullException because the maximum is 1, so each successful WaitOne needs
        /// exactly one Release.
        /// </summary>
        public static int Release()
        {
            return AccessSemaphore.Release();
        }
    }

    public enum PartitionStyles
    {
        MBR = 0,
        GPT = 1,
        RAW = 2,
        Unknown = 3
    }

    public enum __RaidMode
    {
        RAID0 = 0,
        RAID1 = 1,
        JBOD = 2,
        RaidNotSupported = 3,
        RaidUnknown = 4
    }

    /// <summary>
    /// Owns a 72-byte native formatter. A typical sequence is: construct, optionally setCallback,
    /// call a format or query method, read getLastError after a false or null result, then Dispose.
    /// </summary>
    public class PSFFormatWrapper : IDisposable
    {
        unsafe PSFFormatWrapperImpl* impl;

        public unsafe PSFFormatWrapper()
        {
            // Raw 72 bytes are allocated first, and PSFFormatWrapper_make then builds the object
            // in them. If make throws, the raw memory is deleted before rethrowing so it does not
            // leak. If allocation returns null, impl stays null.
            PSFFormatWrapperImpl* memory = (PSFFormatWrapperImpl*)global::PSFUtilLibrary.PSFUtilLibraryInternal.@new(72u);
            PSFFormatWrapperImpl* result;
            try
            {
                if (memory != null)
                {
                    result = global::PSFUtilLibrary.PSFUtilLibraryInternal.PSFFormatWrapper_make(memory);
                }
                else
                {
                    result = null;
                }
            }
            catch
            {
                global::PSFUtilLibrary.PSFUtilLibraryInternal.delete(memory, 72u);
                throw;
            }

            this.impl = result;
            GC.KeepAlive(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                unsafe
                {
                    var localImpl = this.impl;
                    if (localImpl != null)
                    {
                        global::PSFUtilLibrary.PSFUtilLibraryInternal.freePSFFormatWrapper(localImpl);
                        // The size 72 matches the allocation made in the constructor.
                        PSFUtilLibrary.PSFUtilLibraryInternal.delete(localImpl, 72u);
                        this.impl = null;
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        public void setCallback(ProgressCallbackDelegate inner)
        {
            unsafe
            {
                global::PSFUtilLibrary.PSFUtilLibraryInternal.setProgressCallback(this.impl, inner);
                GC.KeepAlive(this);
            }
        }

        public bool doFormatDisk(string disk, bool isBlankRequired, string volumeLabel)
        {
            unsafe
            {
                // This overload fixes the filesystem to "FAT32". The four-argument overload lets
                // the caller choose.
                var result = global::PSFUtilLibrary.PSFUtilLibraryInternal.formatDiskWrapper(this.impl, disk,isBlankRequired, volumeLabel, "FAT32");
                GC.KeepAlive(this);
                return result;
            }
        }

        public bool doFormatDisk(string disk, bool isBlankRequired, string volumeLabel, string filesystem)
        {
            unsafe
            {
                var result = global::PSFUtilLibrary.PSFUtilLibraryInternal.formatDiskWrapper(this.impl, disk, isBlankRequired, volumeLabel, filesystem);
                GC.KeepAlive(this);
                return result;
            }
        }

        public bool doFormatVolume(string drive, bool isBlankRequired, string volumeLabel)
        {
            unsafe
            {
                // As with doFormatDisk, the three-argument form formats as "FAT32".
                var result = PSFUtilLibrary.PSFUtilLibraryInternal.formatVolumeWrapper(this.impl, drive, isBlankRequired, volumeLabel, "FAT32");
                GC.KeepAlive(this);
                return result;
            }
        }

        public bool doFormatVolume(string drive, bool isBlankRequired, string volumeLabel, string filesystem)
        {
            unsafe
            {
                var result = PSFUtilLibrary.PSFUtilLibraryInternal.formatVolumeWrapper(this.impl, drive, isBlankRequired, volumeLabel, filesystem);
                GC.KeepAlive(this);
                return result;
            }
        }

        public PSFUtilExceptionWrapper getLastError()
        {
            unsafe
            {
                // The returned wrapper owns its native exception block, so disposing it frees that
                // block.
                var result = global::PSFUtilLibrary.PSFUtilLibraryInternal.getLastExceptionWrapper(this.impl);
                GC.KeepAlive(this);
                return result;
            }
        }

        public string findFirstDrive(string disk)
        {
            unsafe
            {
                var result = global::PSFUtilLibrary.PSFUtilLibraryInternal.findFirstDriveWrapper(this.impl, disk);
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Reads a disk such as "PHYSICALDRIVE1". Returns null when it cannot be read; getLastError
        /// then tells why. Disposing the returned wrapper frees its native block.
        /// </summary>
        public PSFUtilInfoWrapper getDiskInfo(string disk)
        {
            unsafe
            {
                var result = global::PSFUtilLibrary.PSFUtilLibraryInternal.getDiskInfoWrapper(this.impl, disk);
                GC.KeepAlive(this);
                return result;
            }
        }

        public bool checkVID(string deviceID) {
            bool returnvalue;
            unsafe
            {
                returnvalue = PSFUtilLibrary.PSFUtilLibraryInternal.checkVIDWrapper(this.impl, deviceID);
                GC.KeepAlive(this);
                return returnvalue;
            }

        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

    }


}
