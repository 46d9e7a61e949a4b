/*
 * Identifies a device interface class by its class GUID alone.
 */
using System;

namespace IXDEFEN.Devices
{
    public interface IDeviceInterfaceClass
    {
        Guid ClassGuid { get; }
    }
}
