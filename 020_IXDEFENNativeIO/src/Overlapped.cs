/*
 * Keeps an unmanaged NativeOverlapped block for asynchronous I/O, allocated at construction and
 * freed on dispose. The 64-bit file offset lives in a managed field and is copied into the block
 * only when Native is read, so Offset must be set before Native is taken for a call. Subclasses
 * attach an event handle with SetNativeWaitHandle, and HasCompleted polls the status word at the
 * start of the block.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace IXDEFEN.NativeIO
{
    public abstract class Overlapped : IDisposable
    {
        private const int STATUS_PENDING = 259;

        private HGlobal _nativeOverlapped;

        private long _offset;

        protected Overlapped()
        {
            // The block is sized from the managed NativeOverlapped layout, so the field offsets
            // used below match it.
            _nativeOverlapped = HGlobal.Alloc(Marshal.SizeOf(typeof(NativeOverlapped)));
        }

        ~Overlapped()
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
            // The null-conditional call plus nulling the field make a second Dispose do nothing.
            _nativeOverlapped?.Dispose();
            _nativeOverlapped = null;
        }

        internal INativeMemory Native
        {
            get
            {
                // Splits the offset into two 32-bit halves: 0x1_0000_0005 gives low 5 and high 1;
                // a low half of 0x8000_0000 or more becomes a negative int with the same bits.
                var offsetLow = (int)(_offset & uint.MaxValue);
                var offsetHigh = (int)(_offset >> 32);

                Marshal.WriteInt32(_nativeOverlapped.Handle,
                    (int)Marshal.OffsetOf(typeof(NativeOverlapped), "OffsetLow"), offsetLow);
                Marshal.WriteInt32(_nativeOverlapped.Handle,
                    (int)Marshal.OffsetOf(typeof(NativeOverlapped), "OffsetHigh"), offsetHigh);

                return _nativeOverlapped;
            }
        }

        protected void SetNativeWaitHandle(IntPtr waitHandle)
        {
            Marshal.WriteIntPtr(_nativeOverlapped.Handle,
                (int)Marshal.OffsetOf(typeof(NativeOverlapped), "EventHandle"),
                waitHandle);
        }

        public long Offset
        {
            get => _offset;
            set => _offset = value;
        }

        public bool HasCompleted
        {
            get
            {
                // Reads the first pointer-sized field of the block, the status slot of
                // NativeOverlapped, and treats any value other than 259 as completed.
                return Marshal.ReadIntPtr(_nativeOverlapped.Handle).ToInt32() != STATUS_PENDING;
            }
        }
    }
}
