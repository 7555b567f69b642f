// Stand-in for the C++ runtime pieces that the mixed-mode wrapper (012) was built with: the
// native std::string that the wrapper's info and exception records hold, and the base class of
// the msclr marshalling helpers. Compiled into the 012 assembly together with the stand-in core.
using System;
using System.Runtime.InteropServices;

namespace std
{
    /// <summary>
    /// A 24-byte native string: a pointer to a NUL-terminated ANSI buffer on the native heap.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 24)]
    public unsafe struct basic_string_char
    {
        [FieldOffset(0)] private IntPtr buffer;

        private static readonly IntPtr Empty = Marshal.AllocHGlobal(1);

        static basic_string_char()
        {
            *(byte*)Empty = 0;
        }

        public void assign(string value)
        {
            destroy();
            buffer = Marshal.StringToHGlobalAnsi(value ?? string.Empty);
        }

        public sbyte* c_str()
        {
            return (sbyte*)(buffer != IntPtr.Zero ? buffer : Empty);
        }

        public void destroy()
        {
            if (buffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(buffer);
                buffer = IntPtr.Zero;
            }
        }
    }
}

namespace msclr.interop
{
    /// <summary>
    /// Base of the marshal_context nodes; it holds nothing itself.
    /// </summary>
    public abstract class context_node_base
    {
    }
}
