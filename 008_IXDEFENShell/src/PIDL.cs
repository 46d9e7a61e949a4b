/*
 * Owns one shell item id list allocated by the COM task allocator, and frees it with FreeCoTaskMem
 * on Dispose or finalization.
 */
using System;
using System.Runtime.InteropServices;

namespace IXDEFEN.Shell
{
    internal class PIDL : IDisposable
    {
        private IntPtr _ptr;

        private PIDL(IntPtr ptr)
        {
            _ptr = ptr;
        }

        public static PIDL Wrap(IntPtr ptr)
        {
            return new PIDL(ptr);
        }

        /// <summary>
        /// Becomes zero once disposed; callers must not keep the value past Dispose.
        /// </summary>
        public IntPtr Handle => _ptr;

        ~PIDL()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Zeroing the pointer after freeing it makes a second Dispose do nothing.
            if (_ptr != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(_ptr);
                _ptr = IntPtr.Zero;
            }
        }
    }
}
