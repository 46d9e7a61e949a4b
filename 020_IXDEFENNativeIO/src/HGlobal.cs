using System;
using System.Runtime.InteropServices;

namespace IXDEFEN.NativeIO
{
    /// <summary>
    /// A block from the process heap (AllocHGlobal), freed on Dispose.
    /// </summary>
    public class HGlobal : NativeMemory
    {
        /// <summary>
        /// AllocHGlobal does not zero the block.
        /// </summary>
        protected HGlobal(int size) : base(Marshal.AllocHGlobal(size), size)
        {
        }

        public static HGlobal Alloc(int size)
        {
            return new HGlobal(size);
        }

        protected override void Free(IntPtr handle)
        {
            Marshal.FreeHGlobal(handle);
        }

        public T PtrToStructure<T>(int offset)
        {
            // Offset counts bytes from the start of the block.
            return Marshal.PtrToStructure<T>(IntPtr.Add(Handle, offset));
        }

        public void StructureToPtr(object structure, int offset)
        {
            // false: old contents are not freed first, since the block may hold no valid structure
            // yet.
            Marshal.StructureToPtr(structure, IntPtr.Add(Handle, offset), false);
        }
    }
}
