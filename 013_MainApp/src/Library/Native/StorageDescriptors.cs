using System.Runtime.InteropServices;

namespace MainApp.Library.Native
{
    internal enum STORAGE_PROPERTY_ID
    {
        StorageDeviceProperty = 0,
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
        /// The one-element trailing byte array of the native struct. With padding, the struct is 12
        /// bytes: 4 + 4 + 1, rounded up.
        /// </summary>
        public byte AdditionalParameters;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct STORAGE_DESCRIPTOR_HEADER
    {
        public uint Version;
        /// <summary>
        /// Size is the full descriptor length. If the first buffer was smaller, query again with
        /// one that large.
        /// </summary>
        public uint Size;
    }

    /// <summary>
    /// The fixed part; the raw device properties follow at its end.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct STORAGE_DEVICE_DESCRIPTOR
    {
        public uint Version;
        public uint Size;
        public byte DeviceType;
        public byte DeviceTypeModifier;
        public byte RemovableMedia;
        public byte CommandQueueing;
        /// <summary>
        /// Offsets count from the start of the descriptor, and 0 means that string is absent.
        /// </summary>
        public uint VendorIdOffset;
        public uint ProductIdOffset;
        public uint ProductRevisionOffset;
        public uint SerialNumberOffset;
        public int BusType;
        public uint RawPropertiesLength;
    }

    internal enum RAID_STYLE
    {
        SoftRAID,
        AppleRAID,
    }

    internal struct RAID_VOLUME
    {
        public RAID_STYLE Style;
        public int Level;
    }

    /// <summary>
    /// A RAID disk's device descriptor: its raw device properties carry the RAID properties.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SOFTRAID_DEVICE_DESCRIPTOR
    {
        public STORAGE_DEVICE_DESCRIPTOR Descriptor;
        /// <summary>
        /// STORAGE_DEVICE_DESCRIPTOR is 36 bytes here, so these properties begin at offset 36,
        /// where the raw properties start.
        /// </summary>
        public SOFTRAID_PROPERTIES Properties;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct SOFTRAID_PROPERTIES
    {
        public int RaidLevel;
    }
}
