using System;
using System.Runtime.InteropServices;

namespace IXDEFEN.NativeIO
{
    /// <summary>
    /// Reads native memory through a pointer and steps the pointer over what was read.
    /// </summary>
    public static class IntPtrExtensions
    {
        public static T ReadStruct<T>(this IntPtr pointer)
        {
            return Marshal.PtrToStructure<T>(pointer);
        }

        public static IntPtr Add<T>(this IntPtr pointer)
        {
            return IntPtr.Add(pointer, Marshal.SizeOf<T>());
        }

        public static IntPtr Add(this IntPtr pointer, Type type)
        {
            return IntPtr.Add(pointer, Marshal.SizeOf(type));
        }

        public static IntPtr ReadIntPtr(this IntPtr pointer)
        {
            return Marshal.ReadIntPtr(pointer);
        }

        /// <summary>
        /// Reads a null-terminated UTF-16 string; null for a null pointer.
        /// </summary>
        public static string ReadString(this IntPtr pointer)
        {
            return Marshal.PtrToStringUni(pointer);
        }
    }
}
