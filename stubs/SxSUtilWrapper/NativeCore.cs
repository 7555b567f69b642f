// Stand-in for the native core of the mixed-mode SxS utility wrapper (001): the C++ heap, the
// native UDF formatter object, its last-error record and the C++ string that record holds, and
// the record's destructor. Compiled into the 001 assembly; the formatter itself is UDFFormatter.
using System;
using System.Runtime.InteropServices;
using Sony.MemoryCardManagementUtility.SxS.Format.SxSUtilWrapper;

namespace std
{
    /// <summary>
    /// A native string: a pointer to a NUL-terminated ANSI buffer on the native heap.
    /// </summary>
    public struct basic_string_char
    {
        public IntPtr buffer;
    }
}

/// <summary>
/// Last-error record: the code at offset 0 and the message at offset 4, as 001 reads them.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 16)]
public struct SxSUtilExceptionWrapperImpl
{
    [FieldOffset(0)] public int code;
    [FieldOffset(4)] public std.basic_string_char what;
}

/// <summary>
/// The native formatter object (36 bytes, as 001 allocates it): a handle to the formatter.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 36)]
public struct SxSUDFFormatWrapperImpl
{
    [FieldOffset(0)] public IntPtr formatter;
}

/// <summary>
/// The native functions 001 calls: operator new/delete, the formatter's constructor,
/// destructor and methods, and the string's c_str.
/// </summary>
internal static unsafe class Module1
{
    public static void* @new(int size)
    {
        IntPtr block = Marshal.AllocHGlobal(size);
        for (int i = 0; i < size; i++) Marshal.WriteByte(block, i, 0);
        return (void*)block;
    }

    public static void delete(void* block, uint size)
    {
        Marshal.FreeHGlobal((IntPtr)block);
    }

    public static SxSUDFFormatWrapperImpl* SxSUDFFormatWrapper_make(SxSUDFFormatWrapperImpl* impl)
    {
        impl->formatter = GCHandle.ToIntPtr(GCHandle.Alloc(new UDFFormatter()));
        return impl;
    }

    public static void freeSxSUDFFormatWrapper(SxSUDFFormatWrapperImpl* impl)
    {
        GCHandle.FromIntPtr(impl->formatter).Free();
    }

    private static UDFFormatter Of(SxSUDFFormatWrapperImpl* impl)
    {
        return (UDFFormatter)GCHandle.FromIntPtr(impl->formatter).Target;
    }

    public static bool isFormattable(SxSUDFFormatWrapperImpl* impl, string drive)
    {
        return Of(impl).IsFormattable(drive);
    }

    public static void setCallback(SxSUDFFormatWrapperImpl* impl, ProgressCallbackDelegate callback)
    {
        Of(impl).Callback = callback;
    }

    public static bool doFormat(SxSUDFFormatWrapperImpl* impl, string drive, bool isBlankRequired, string volumeLabel, string filesystem)
    {
        return Of(impl).Format(drive, isBlankRequired, volumeLabel, filesystem);
    }

    public static SxSUtilExceptionWrapper getLastError(SxSUDFFormatWrapperImpl* impl)
    {
        UDFFormatter formatter = Of(impl);
        var error = (SxSUtilExceptionWrapperImpl*)@new(sizeof(SxSUtilExceptionWrapperImpl));
        error->code = formatter.LastCode;
        error->what.buffer = Marshal.StringToHGlobalAnsi(formatter.LastWhat);
        return new SxSUtilExceptionWrapper(error);
    }

    public static sbyte* c_str(std.basic_string_char* text)
    {
        return (sbyte*)text->buffer;
    }

    public static void FreeError(SxSUtilExceptionWrapperImpl* error)
    {
        Marshal.FreeHGlobal(error->what.buffer);
        delete(error, (uint)sizeof(SxSUtilExceptionWrapperImpl));
    }
}

namespace Sony.MemoryCardManagementUtility.SxS.Format.SxSUtilWrapper
{
    public partial class SxSUtilExceptionWrapper
    {
        /// <summary>
        /// The record's destructor: frees the message and the record.
        /// </summary>
        unsafe private void destroyImpl()
        {
            if (impl != null)
            {
                Module1.FreeError(impl);
                impl = null;
            }
        }
    }
}
