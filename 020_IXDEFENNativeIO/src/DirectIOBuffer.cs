using System;
using System.Runtime.InteropServices;

namespace IXDEFEN.NativeIO
{
    /// <summary>
    /// A block aligned to a page, as unbuffered device I/O requires. Extra room is taken from the
    /// heap so that the aligned start still has Size bytes after it.
    /// </summary>
    public class DirectIOBuffer : NativeMemory
    {
        private const int Alignment = 4096;

        private readonly IntPtr _allocation;

        private DirectIOBuffer(IntPtr allocation, int size) : base(Align(allocation), size)
        {
            _allocation = allocation;
        }

        public static DirectIOBuffer Alloc(int size)
        {
            return new DirectIOBuffer(Marshal.AllocHGlobal(size + Alignment), size);
        }

        private static IntPtr Align(IntPtr address)
        {
            var value = address.ToInt64();
            return new IntPtr((value + Alignment - 1) / Alignment * Alignment);
        }

        protected override void Free(IntPtr handle)
        {
            Marshal.FreeHGlobal(_allocation);
        }
    }
}
