using System;

namespace IXDEFEN.NativeIO
{
    /// <summary>
    /// An unmanaged block handed to native calls: its address and its size in bytes.
    /// </summary>
    public interface INativeMemory : IDisposable
    {
        IntPtr Handle { get; }

        int Size { get; }
    }
}
