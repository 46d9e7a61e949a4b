/*
 * Wraps a pointer and byte size for an unmanaged block whose release each subclass supplies
 * through Free. Dispose and the finalizer both route to Dispose(bool), which frees the block at
 * most once and then clears Handle and Size. Static helpers zero, copy or test raw memory at a
 * pointer plus offset, and GetString reads a zero-terminated single-byte string from the block.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace IXDEFEN.NativeIO
{
    public abstract class NativeMemory : INativeMemory, IDisposable
    {
        protected abstract void Free(IntPtr handle);

        protected NativeMemory(IntPtr handle, int size)
        {
            Handle = handle;
            Size = size;
        }

        public IntPtr Handle { get; private set; }

        public int Size { get; private set; }

        ~NativeMemory()
        {
            Dispose(false);
        }

        /// <summary>
        /// The Handle check makes release idempotent: after the first call Handle is zero, so a
        /// later Dispose or the finalizer skips Free.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (Handle != IntPtr.Zero)
            {
                Free(Handle);
                Handle = IntPtr.Zero;
                Size = 0;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public static void Zero(IntPtr ptr, int offset, int length)
        {
            // The offset is added to the pointer first, so length counts bytes from ptr + offset.
            NativeMethods.RtlZeroMemory(IntPtr.Add(ptr, offset), length);
        }

        public static void Copy(IntPtr destination, IntPtr source, int size)
        {
            NativeMethods.CopyMemory(destination, source, size);
        }

        /// <summary>
        /// Offset 0 is treated as "no string" and returns null. Bytes are read from Handle + offset
        /// up to the first zero byte, and each byte is widened straight to a char, so byte 0xE9
        /// becomes U+00E9.
        /// </summary>
        public string GetString(int offset)
        {
            if (offset == 0)
            {
                return null;
            }

            var sb = new StringBuilder();

            byte ch;
            while ((ch = Marshal.ReadByte(Handle, offset++)) != 0)
            {
                sb.Append((char)ch);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Scans size bytes starting at ptr + offset; offset 4 with size 3 tests bytes 4, 5 and 6,
        /// and a size of zero or less returns true.
        /// </summary>
        public static bool IsZero(IntPtr ptr, int offset, int size)
        {
            ptr = IntPtr.Add(ptr, offset);

            while (size > 0)
            {
                if (Marshal.ReadByte(ptr) != 0)
                {
                    return false;
                }

                size--;
                ptr += 1;
            }

            return true;
        }

        private class NativeMethods
        {
            [DllImport("kernel32.dll")]
            public static extern void RtlZeroMemory(IntPtr dst, int length);

            [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
            public static extern void CopyMemory(IntPtr dest, IntPtr src, int count);
        }
    }
}
