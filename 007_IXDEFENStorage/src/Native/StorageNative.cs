using IXDEFEN.NativeIO;
using System;
using System.Runtime.InteropServices;

namespace IXDEFEN.Storage.Native
{
    internal static class IOCTL_STORAGE
    {
        public static readonly int QUERY_PROPERTY = Ioctl.StorageQueryProperty;
        /// <summary>
        /// Built with write access, so the device handle it is sent on must have been opened for
        /// writing.
        /// </summary>
        public static readonly int MANAGE_DATA_SET_ATTRIBUTES = Ioctl.CTL_CODE(FILE_DEVICE.MASS_STORAGE, 0x501, METHOD.BUFFERED, FILE.WRITE_ACCESS);
    }

    internal enum STORAGE_PROPERTY_ID
    {
        StorageDeviceProperty = 0,
        StorageDeviceSeekPenaltyProperty = 7,
        StorageDeviceTrimProperty = 8,
    }

    internal enum STORAGE_QUERY_TYPE
    {
        PropertyStandardQuery = 0,
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct STORAGE_PROPERTY_QUERY
    {
        public STORAGE_PROPERTY_ID PropertyId;
        public STORAGE_QUERY_TYPE QueryType;
        /// <summary>
        /// The native struct ends in a one-byte array. One byte field gives the same marshaled
        /// size, 12 bytes with padding.
        /// </summary>
        public byte AdditionalParameters;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct DEVICE_TRIM_DESCRIPTOR
    {
        public uint Version;
        public uint Size;
        /// <summary>
        /// The native flag is a one-byte BOOLEAN. Without I1 a bool marshals as four bytes and
        /// every later offset shifts.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool TrimEnabled;
    }

    internal enum DeviceDsmAction : uint
    {
        Trim = 1,
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct STORAGE_DEVICE_NUMBER
    {
        public int DeviceType;
        public int DeviceNumber;
        /// <summary>
        /// Three 32-bit fields in native order; reordering them breaks the DeviceIoControl result.
        /// </summary>
        public int PartitionNumber;

        public static STORAGE_DEVICE_NUMBER FromDeviceFile(NativeFile file)
        {
            return file.DeviceIoControl<STORAGE_DEVICE_NUMBER>(Ioctl.StorageGetDeviceNumber);
        }
    }

    /// <summary>
    /// The strings and flag of a device's STORAGE_DEVICE_DESCRIPTOR; null where the device gives
    /// no string.
    /// </summary>
    internal struct STORAGE_DEVICE_DESCRIPTOR
    {
        public bool RemovableMedia;
        public string VendorId;
        public string ProductId;
        public string ProductRevision;
        public string SerialNumber;
    }

    internal static class DeviceDescriptorHelper
    {
        /// <summary>
        /// The descriptor and all four strings must fit in this many bytes.
        /// </summary>
        private const int BufferSize = 1024;

        /// <summary>
        /// Throws when the device can't be opened or queried.
        /// </summary>
        public static STORAGE_DEVICE_DESCRIPTOR FromPath(string path)
        {
            var query = new STORAGE_PROPERTY_QUERY
            {
                PropertyId = STORAGE_PROPERTY_ID.StorageDeviceProperty,
                QueryType = STORAGE_QUERY_TYPE.PropertyStandardQuery
            };

            // All three are released in reverse order at the end of the block, also when the query
            // throws.
            using (var file = NativeFile.OpenDevice(path))
            using (var input = HGlobal.Alloc(Marshal.SizeOf<STORAGE_PROPERTY_QUERY>()))
            using (var output = HGlobal.Alloc(BufferSize))
            {
                input.StructureToPtr(query, 0);
                file.DeviceIoControl(IOCTL_STORAGE.QUERY_PROPERTY, input, output);

                // Native layout: Version, Size, DeviceType, DeviceTypeModifier, RemovableMedia,
                // CommandQueueing, then the offsets of the four strings from the buffer start.
                return new STORAGE_DEVICE_DESCRIPTOR
                {
                    RemovableMedia = Marshal.ReadByte(output.Handle, 10) != 0,
                    VendorId = ReadString(output, 12),
                    ProductId = ReadString(output, 16),
                    ProductRevision = ReadString(output, 20),
                    SerialNumber = ReadString(output, 24)
                };
            }
        }

        private static string ReadString(HGlobal buffer, int offsetField)
        {
            // Each offset counts from the buffer start, so an offset of 40 reads ANSI text at
            // Handle + 40. Zero marks a string the device doesn't report.
            int offset = Marshal.ReadInt32(buffer.Handle, offsetField);
            return offset == 0 ? null : Marshal.PtrToStringAnsi(buffer.Handle + offset);
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct DISK_EXTENT
    {
        /// <summary>
        /// Sequential layout pads 4 bytes after DiskNumber, so StartingOffset sits at 8 and each
        /// entry takes 24 bytes.
        /// </summary>
        public int DiskNumber;
        public long StartingOffset;
        public long ExtentLength;
    }

    /// <summary>
    /// The header before the DISK_EXTENT array; the array starts at the 8-byte alignment of its
    /// entries.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct VOLUME_DISK_EXTENTS
    {
        /// <summary>
        /// Size = 8 adds the padding after the count, so extent i starts at 8 + 24 * i; the third
        /// extent is at 56.
        /// </summary>
        public int NumberOfDiskExtents;
    }

    internal static class NativeMethods
    {
        /// <summary>
        /// Bit 0 is A and bit 25 is Z, so 0b1100 means C and D. Zero means the call failed.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern uint GetLogicalDrives();
    }
}
