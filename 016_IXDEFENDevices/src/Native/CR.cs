using System.Runtime.InteropServices;

namespace IXDEFEN.Devices.Native
{
    /// <summary>
    /// CONFIGRET, the status every cfgmgr32 call returns.
    /// </summary>
    internal enum CR
    {
        SUCCESS = 0x00,
        INVALID_POINTER = 0x03,
        INVALID_FLAG = 0x04,
        INVALID_DEVNODE = 0x05,
        NO_SUCH_DEVNODE = 0x0D,
        FAILURE = 0x13,
        REMOVE_VETOED = 0x17,
        BUFFER_SMALL = 0x1A,
        INVALID_DEVICE_ID = 0x1E,
        INVALID_DATA = 0x1F,
        NO_SUCH_VALUE = 0x25,
        NO_SUCH_REGISTRY_KEY = 0x2E,
        ACCESS_DENIED = 0x33,
        NO_SUCH_DEVICE_INTERFACE = 0x37,
    }

    /// <summary>
    /// PNP_VETO_TYPE: who refused an eject or removal.
    /// </summary>
    internal enum VetoType
    {
        Unknown,
        LegacyDevice,
        PendingClose,
        WindowsApp,
        WindowsService,
        OutstandingOpen,
        Device,
        Driver,
        IllegalDeviceRequest,
        InsufficientPower,
        NonDisableable,
        LegacyDriver,
        InsufficientRights,
    }

    /// <summary>
    /// Filter payload naming one device instance (MAX_DEVICE_ID_LEN characters).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct CM_NOTIFY_FILTER_DEVICE_INSTANCE
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 200)]
        public string DeviceInstance;
    }
}
