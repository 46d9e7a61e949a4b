using System;

namespace IXDEFEN.Devices
{
    /// <summary>
    /// Represents the device capabilities that are retrieved from Windows API.
    /// </summary>
    [Flags]
    public enum DeviceCapabilities
    {
        /// <summary>
        /// Values are single bits and may be combined.
        /// </summary>
        LockSupported = 0x00000001,
        EjectSupported = 0x00000002,
        Removable = 0x00000004,
        DockDevice = 0x00000008,
        UniqueID = 0x00000010,
        SilentInstall = 0x00000020,
        RawDeviceOK = 0x00000040,
        SurpriseRemovalOK = 0x00000080,
        HardwareDisabled = 0x00000100,
        NonDynamic = 0x00000200,
        /// <summary>
        /// New capabilities need the next unused bit so existing combinations keep their meaning.
        /// </summary>
        SecureDevice = 0x00000400
    }
}
