using System;
using System.Runtime.InteropServices;
using System.Text;

namespace IXDEFEN.NativeIO
{
    /// <summary>
    /// Reads consecutive values from an unmanaged block, each read moving past what it read.
    /// </summary>
    public class BufferReader
    {
        private IntPtr _position;

        public BufferReader(IntPtr start)
        {
            _position = start;
        }

        public T Read<T>()
        {
            var value = Marshal.PtrToStructure<T>(_position);
            Skip(Marshal.SizeOf<T>());
            return value;
        }

        /// <summary>
        /// Reads byteCount bytes as UTF-8; a terminating zero inside them is dropped.
        /// </summary>
        public string ReadUTF8String(int byteCount)
        {
            var bytes = new byte[byteCount];
            Marshal.Copy(_position, bytes, 0, byteCount);
            Skip(byteCount);
            return Encoding.UTF8.GetString(bytes).TrimEnd('\0');
        }

        /// <summary>
        /// Reads charCount UTF-16 characters.
        /// </summary>
        public string ReadUnicodeString(int charCount)
        {
            var text = Marshal.PtrToStringUni(_position, charCount);
            Skip(charCount * 2);
            return text;
        }

        public void Skip(int byteCount)
        {
            _position = IntPtr.Add(_position, byteCount);
        }
    }
}
