using System;
using System.Runtime.InteropServices;

namespace IXDEFEN.Storage.Vds
{
    /// <summary>
    /// Frees COM task memory the disk service hands out: one block when disposed, or one pointer,
    /// or an array of string pointers with its strings.
    /// </summary>
    internal sealed class VdsPtr : IDisposable
    {
        private IntPtr _pointer;

        public VdsPtr(IntPtr pointer)
        {
            _pointer = pointer;
        }

        public void Dispose()
        {
            Free(ref _pointer);
        }

        /// <summary>
        /// Sets the pointer to zero, so freeing it again does nothing.
        /// </summary>
        public static void Free(ref IntPtr pointer)
        {
            if (pointer != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(pointer);
                pointer = IntPtr.Zero;
            }
        }

        public static void FreePtrArray(IntPtr array, int count)
        {
            if (array == IntPtr.Zero)
            {
                return;
            }

            for (int i = 0; i < count; i++)
            {
                Marshal.FreeCoTaskMem(Marshal.ReadIntPtr(array, i * IntPtr.Size));
            }

            Marshal.FreeCoTaskMem(array);
        }
    }
}
