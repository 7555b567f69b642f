/*
 * Owns a native sbyte buffer and frees it through deleteArray. Dispose(true) calls deleteArray
 * directly, while Dispose(false) reaches the same call through ReleaseBuffer, and Dispose() then
 * suppresses finalization.
 */
using System;

namespace msclr.interop
{
    internal class NativeBufferHandle : context_node_base, IDisposable
    {
        private unsafe sbyte* _ptr;

        private unsafe void ReleaseBuffer()
        {
            PSFUtilLibrary.PSFUtilLibraryInternal.deleteArray(_ptr);
            GC.KeepAlive(this);
        }

        protected virtual unsafe void Dispose(bool disposing)
        {
            if (disposing)
            {
                PSFUtilLibrary.PSFUtilLibraryInternal.deleteArray(_ptr);
                GC.KeepAlive(this);
            }
            else
            {
                ReleaseBuffer();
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
