using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace IXDEFEN.NativeIO
{
    /// <summary>
    /// A kernel32 file or device handle: opened with CreateFileW, driven with DeviceIoControl and
    /// ReadFile, closed on Dispose. Failures throw Win32Exception; the Try forms return null or
    /// false instead.
    /// </summary>
    public class NativeFile : IDisposable
    {
        [Flags]
        public enum DeviceAccessFlags : uint
        {
            None = 0,
            ReadOnlyMode = 0x0001,                 // FILE_READ_DATA
            WriteMode = 0x0002,                    // FILE_WRITE_DATA
            ReadAttributes = 0x0080,               // FILE_READ_ATTRIBUTES
            FlushAllBuffers = 0x0002 | 0x0004 | 0x0100 | 0x0010, // the write rights FlushFileBuffers needs
            AllowMultipleHandles = 0x0001 | 0x0080, // read rights only, which never lock others out
            SynchronizeWithQueryAccess = 0x00100000 | ReadAttributes,
            Write = 0x40000000,                    // GENERIC_WRITE
            Read = 0x80000000,                     // GENERIC_READ
            GenericWrite = Write,
            GenericRead = Read,
            ReadWrite = Read | Write,
        }

        [Flags]
        public enum AccessFlags : uint
        {
            GenericWrite = 0x40000000,
            GenericRead = 0x80000000,
        }

        [Flags]
        public enum ShareFlags : uint
        {
            None = 0,
            Read = 1,
            Write = 2,
            Delete = 4,
        }

        public enum CreationDisposition : uint
        {
            CreateNew = 1,
            CreateAlways = 2,
            OpenExisting = 3,
            OpenAlways = 4,
            TruncateExisting = 5,
        }

        [Flags]
        public enum FileAttributes : uint
        {
            ReadOnly = 0x1,
            Hidden = 0x2,
            Normal = 0x80,
        }

        /// <summary>
        /// INVALID_HANDLE_VALUE, which CreateFileW returns on failure.
        /// </summary>
        private static readonly IntPtr InvalidHandleValue = new IntPtr(-1);

        private IntPtr _handle;

        private NativeFile(IntPtr handle)
        {
            _handle = handle;
        }

        /// <summary>
        /// Closes a handle that was never disposed.
        /// </summary>
        ~NativeFile()
        {
            Close();
        }

        public static NativeFile OpenDevice(string path, DeviceAccessFlags access = DeviceAccessFlags.None)
        {
            // SetLastError keeps the open's error until the exception reads it.
            return TryOpenDevice(path, access) ?? throw new Win32Exception(Marshal.GetLastWin32Error(), path);
        }

        public static NativeFile TryOpenDevice(string path, DeviceAccessFlags access = DeviceAccessFlags.None)
        {
            // Devices are opened as existing only and shared for read and write, so other handles
            // to the drive still open.
            return TryOpen(path, (uint)access, ShareFlags.Read | ShareFlags.Write, CreationDisposition.OpenExisting, 0);
        }

        public static NativeFile TryOpenFile(string path, AccessFlags access, ShareFlags share, CreationDisposition creationDisposition, FileAttributes attributes)
        {
            return TryOpen(path, (uint)access, share, creationDisposition, (uint)attributes);
        }

        private static NativeFile TryOpen(string path, uint access, ShareFlags share, CreationDisposition creationDisposition, uint attributes)
        {
            var handle = NativeMethods.CreateFileW(path, access, (uint)share, IntPtr.Zero, (uint)creationDisposition, attributes, IntPtr.Zero);
            // Both INVALID_HANDLE_VALUE and zero count as failure and give null.
            return handle == InvalidHandleValue || handle == IntPtr.Zero ? null : new NativeFile(handle);
        }

        public bool TryDeviceIoControl(int controlCode, INativeMemory inputBuffer = null, INativeMemory outputBuffer = null)
        {
            // A missing buffer is passed as a null pointer with size zero.
            return NativeMethods.DeviceIoControl(_handle, controlCode,
                inputBuffer?.Handle ?? IntPtr.Zero, inputBuffer?.Size ?? 0,
                outputBuffer?.Handle ?? IntPtr.Zero, outputBuffer?.Size ?? 0,
                out _, IntPtr.Zero);
        }

        public void DeviceIoControl(int controlCode, INativeMemory inputBuffer = null, INativeMemory outputBuffer = null)
        {
            if (!TryDeviceIoControl(controlCode, inputBuffer, outputBuffer))
            {
                // The exception carries the last Win32 error of the failed call.
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        public bool TryDeviceIoControl<TIn>(int controlCode, TIn input) where TIn : struct
        {
            // The struct is marshalled into a temporary block freed after the call.
            using (var inputBuffer = ToBuffer(input))
            {
                return TryDeviceIoControl(controlCode, inputBuffer);
            }
        }

        public void DeviceIoControl<TIn>(int controlCode, TIn input) where TIn : struct
        {
            using (var inputBuffer = ToBuffer(input))
            {
                DeviceIoControl(controlCode, inputBuffer);
            }
        }

        public bool TryDeviceIoControl<TIn, TOut>(int controlCode, TIn input, out TOut output) where TIn : struct where TOut : struct
        {
            using (var inputBuffer = ToBuffer(input))
            using (var outputBuffer = HGlobal.Alloc(Marshal.SizeOf<TOut>()))
            {
                var succeeded = TryDeviceIoControl(controlCode, inputBuffer, outputBuffer);
                // On failure output is default, not whatever the buffer held.
                output = succeeded ? outputBuffer.PtrToStructure<TOut>(0) : default;
                return succeeded;
            }
        }

        public TOut DeviceIoControl<TOut>(int controlCode) where TOut : struct
        {
            using (var outputBuffer = HGlobal.Alloc(Marshal.SizeOf<TOut>()))
            {
                // The output buffer is exactly the marshalled size of TOut.
                DeviceIoControl(controlCode, null, outputBuffer);
                return outputBuffer.PtrToStructure<TOut>(0);
            }
        }

        /// <summary>
        /// Reads the next Marshal.SizeOf&lt;T&gt; bytes of the file as T.
        /// </summary>
        public T ReadStruct<T>() where T : struct
        {
            using (var buffer = HGlobal.Alloc(Marshal.SizeOf<T>()))
            {
                // A read shorter than T, as at end of file, counts as failure too.
                if (!NativeMethods.ReadFile(_handle, buffer.Handle, buffer.Size, out var read, IntPtr.Zero) || read < buffer.Size)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
                return buffer.PtrToStructure<T>(0);
            }
        }

        private static HGlobal ToBuffer<T>(T value) where T : struct
        {
            var buffer = HGlobal.Alloc(Marshal.SizeOf<T>());
            buffer.StructureToPtr(value, 0);
            return buffer;
        }

        private void Close()
        {
            // Zero marks a closed handle, so Dispose and the finalizer close it only once.
            if (_handle != IntPtr.Zero)
            {
                NativeMethods.CloseHandle(_handle);
                _handle = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            Close();
            // The handle is already closed, so the finalizer has nothing left to do.
            GC.SuppressFinalize(this);
        }

        private static class NativeMethods
        {
            /// <summary>
            /// SetLastError = true lets Marshal.GetLastWin32Error report these calls' errors.
            /// </summary>
            [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
            public static extern IntPtr CreateFileW(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes,
                uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

            [DllImport("kernel32.dll", SetLastError = true)]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool DeviceIoControl(IntPtr device, int controlCode, IntPtr inBuffer, int inBufferSize,
                IntPtr outBuffer, int outBufferSize, out int bytesReturned, IntPtr overlapped);

            [DllImport("kernel32.dll", SetLastError = true)]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool ReadFile(IntPtr file, IntPtr buffer, int numberOfBytesToRead, out int numberOfBytesRead, IntPtr overlapped);

            [DllImport("kernel32.dll", SetLastError = true)]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool CloseHandle(IntPtr handle);
        }
    }
}
