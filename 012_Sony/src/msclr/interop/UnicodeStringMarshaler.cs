/*
 * Copies a managed string into unmanaged UTF-16 memory with Marshal.StringToHGlobalUni and writes
 * that pointer through _to_object for native callers. The memory is freed with FreeHGlobal on
 * Dispose, so the pointer is valid only until then.
 */
using System;
using System.Runtime.InteropServices;

namespace msclr.interop
{
    internal class UnicodeStringMarshaler : context_node_base, IDisposable
    {
        private IntPtr _ip;

        public unsafe UnicodeStringMarshaler(char** _to_object, string _from_object)
        {
            _ip = Marshal.StringToHGlobalUni(_from_object);
            *_to_object = (char*)_ip.ToPointer();
            GC.KeepAlive(this);
        }

        private void FreeMemory()
        {
            // A null source string yields IntPtr.Zero, which this check skips.
            if (_ip != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_ip);
            }
            GC.KeepAlive(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                FreeMemory();
            }
            else
            {
                FreeMemory();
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
