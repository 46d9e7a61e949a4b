using System;

namespace IXDEFEN.Devices
{
    /// <summary>
    /// System-defined device setup class GUIDs.
    /// </summary>
    public static class DeviceClasses
    {
        public static readonly Guid GUID_DEVCLASS_DISKDRIVE = new Guid("4d36e967-e325-11ce-bfc1-08002be10318");
    }

    /// <summary>
    /// System-defined device interface class GUIDs.
    /// </summary>
    public static class DeviceInterfaceClasses
    {
        public static readonly Guid GUID_DEVINTERFACE_DISK = new Guid("53f56307-b6bf-11d0-94f2-00a0c91efb8b");
        public static readonly Guid GUID_DEVINTERFACE_VOLUME = new Guid("53f5630d-b6bf-11d0-94f2-00a0c91efb8b");
    }
}
