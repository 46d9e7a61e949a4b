using IXDEFEN.Core;
using System;

namespace IXDEFEN.Devices
{
    /// <summary>
    /// Represents the events source for device interface actions.
    /// </summary>
    public interface IDeviceInterfaceEventsSource : IDisposable, IStartable
    {
        /// <summary>
        /// Occurs when a device interface is started.
        /// </summary>
        event EventHandler<DeviceInterfaceEventArgs> DeviceInterfaceArrived;

        /// <summary>
        /// Occurs when a device interface is removed.
        /// </summary>
        event EventHandler<DeviceInterfaceEventArgs> DeviceInterfaceDeparted;
    }
}
