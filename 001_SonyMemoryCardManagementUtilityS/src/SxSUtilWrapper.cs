/*
 * Wraps native SxS formatting objects behind disposable managed classes. SxSUDFFormatWrapper
 * allocates a 36-byte native block and builds it with SxSUDFFormatWrapper_make. It then forwards
 * drive checks, progress callbacks, formatting and error queries to Module1 with that pointer, and
 * frees the block on Dispose. SxSUtilExceptionWrapper reads an error code and message straight out
 * of the native memory that its pointer refers to. Each call ends with GC.KeepAlive so the wrapper
 * stays reachable until the native call has returned.
 */
namespace Sony.MemoryCardManagementUtility.SxS.Format.SxSUtilWrapper
{
    using System;
    using System.Runtime.InteropServices;
    
    public partial class SxSUtilExceptionWrapper : IDisposable
    {
        unsafe private SxSUtilExceptionWrapperImpl* impl;
        unsafe public SxSUtilExceptionWrapper(SxSUtilExceptionWrapperImpl* impl)
        {
            this.impl = impl;
        }
        unsafe public int getCode()
        {
            // The error code is the first 4 bytes of the native object.
            int __ret = *(int*)impl;
            // Keeps this wrapper reachable until the native read above has finished.
            GC.KeepAlive(this);
            return __ret;
        }
        unsafe public string getWhat()
        {
            // The message is a native char string stored 4 bytes in, right after the code, and it
            // is copied into a managed string here.
            var __ret = new string(Module1.c_str((std.basic_string_char*)((IntPtr)impl + 4)));
            GC.KeepAlive(this);
            return __ret;
        }
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Native memory is released only on explicit disposal; a false flag does nothing.
            if (disposing)
            {
                destroyImpl();
            }
        }

        public void Dispose()
        {

            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
    
    public class SxSUDFFormatWrapper : IDisposable
    {
        unsafe private SxSUDFFormatWrapperImpl* impl;
        unsafe public SxSUDFFormatWrapper()
        {
            // Raw storage only; the native object is built in it below.
            SxSUDFFormatWrapperImpl* __impl = (SxSUDFFormatWrapperImpl*)Module1.@new(36/*0x24*/);
            // The flag is set only after construction returns, so if SxSUDFFormatWrapper_make
            // throws, the finally block deletes the 36-byte block and the exception propagates.
            bool __catchflag = false;
            SxSUDFFormatWrapperImpl* addr;
            try {
                {
                    {
                        if (__impl != null)
                        {
                            addr = Module1.SxSUDFFormatWrapper_make(__impl);
                            __catchflag = true;
                        }
                        else
                        {
                            // A null allocation leaves impl null, and later calls pass that null
                            // to Module1.
                            addr = default(SxSUDFFormatWrapperImpl*);
                            __catchflag = true;
                        }
                    }
                }
            } finally {
                if (!__catchflag)
                {
                    {
                        Module1.delete(__impl, 36u);
                    }
                }
            }
            impl = addr;
            GC.KeepAlive(this);
        }
        unsafe private void destroyImpl()
        {
            // The null check and the reset below make a second Dispose a no-op.
            SxSUDFFormatWrapperImpl* __impl = impl;
            {
                {
                    if (__impl != null)
                    {
                        // The native object is freed before its 36-byte block is deleted.
                        Module1.freeSxSUDFFormatWrapper(__impl);
                        Module1.delete(__impl, 36u);
                        impl = null;
                    }
                }
            }
            GC.KeepAlive(this);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public bool isFormattable(string drive)
        {
            bool __ret = Module1.isFormattable(impl, drive);
            GC.KeepAlive(this);
            return __ret;
        }
        unsafe public void setCallback(ProgressCallbackDelegate inner)
        {
            Module1.setCallback(impl, inner);
            GC.KeepAlive(this);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public bool doFormat(string drive, [MarshalAs(UnmanagedType.U1)] bool isBlankRequired, string volumeLabel)
        {
            // This overload uses "SXSUDF" as the filesystem.
            bool __ret = Module1.doFormat(impl, drive, isBlankRequired, volumeLabel, "SXSUDF");
            GC.KeepAlive(this);
            return __ret;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public bool doFormat(string drive, [MarshalAs(UnmanagedType.U1)] bool isBlankRequired, string volumeLabel, string filesystem)
        {
            bool __ret = Module1.doFormat(impl, drive, isBlankRequired, volumeLabel, filesystem);
            GC.KeepAlive(this);
            return __ret;
        }
        unsafe public SxSUtilExceptionWrapper getLastError()
        {
            SxSUtilExceptionWrapper __ret = Module1.getLastError(impl);
            GC.KeepAlive(this);
            return __ret;
        }
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                destroyImpl();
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
    /// The bool return value crosses to native code as one byte.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public delegate bool ProgressCallbackDelegate(int x);
}
