/*
 * Asks the MacDrive driver for a mounted APFS volume's file and folder totals. It opens the
 * volume's device path read-only, sends a buffered control request and copies the reply into a
 * two-field struct. Because every exception is caught, a failed open or request gives zero counts.
 */
using IXDEFEN.NativeIO;
using System.Dynamic;
using System.Runtime.InteropServices;

namespace MacDrive
{
    /// <summary>
    /// Marshal.PtrToStructure fills the fields in order: FileCount from the first 8 bytes of the
    /// reply, FolderCount from the next 8.
    /// </summary>
    public struct APFS_FILE_FOLDER_COUNT_RESULT
    {
        public ulong FileCount;
        public ulong FolderCount;
    }

    /// <summary>
    /// Reexported functions used to control the APFS driver/MacDrive.
    /// </summary>
    internal static class ApfsDriver
    {
        /// <summary>
        /// Built once, from the CD-ROM file-system device type, function 0x84D, the buffered method
        /// and any-access rights.
        /// </summary>
        private static readonly int APFS_IOCTL_GET_FILE_FOLDER_COUNT = 
            Ioctl.CTL_CODE(FILE_DEVICE.CD_ROM_FILE_SYSTEM, 0x84D, METHOD.BUFFERED, FILE.ANY_ACCESS);

        internal static APFS_FILE_FOLDER_COUNT_RESULT GetFileFolderCount(string volumePath)
        {
            try
            {
                using (var handle =
                    NativeFile.TryOpenDevice(volumePath, NativeFile.DeviceAccessFlags.ReadOnlyMode))
                {
                    // The same size serves both buffers, and the reply struct only uses the first
                    // 16 bytes of the output buffer.
                    var size = 1024;
                    using (var inputPool = DirectIOBuffer.Alloc(size))
                    using (var outputPool = DirectIOBuffer.Alloc(size))
                    {
                        handle.DeviceIoControl(APFS_IOCTL_GET_FILE_FOLDER_COUNT, inputPool, outputPool);
                        // Reads from the start of the output buffer, so the driver's reply must
                        // begin with the two 64-bit counts.
                        return Marshal.PtrToStructure<APFS_FILE_FOLDER_COUNT_RESULT>(outputPool.Handle);
                    }
                }
            }
            catch
            {
                // Callers cannot tell this result apart from a volume that really has no files or
                // folders.
                return new APFS_FILE_FOLDER_COUNT_RESULT { FileCount = 0, FolderCount = 0 };
            }
        }
    }
}
