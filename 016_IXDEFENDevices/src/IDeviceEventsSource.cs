using System;
using IXDEFEN.Core;

namespace IXDEFEN.Devices
{
    /// <summary>
    /// Represents the events source for device actions.
    /// </summary>
    public interface IDeviceEventsSource : IStartable, IDisposable
    {
        /// <summary>
        /// Occures when a device is started.
        /// </summary>
        event EventHandler<DeviceEventArgs> DeviceStarted;

        /// <summary>
        /// Occurs when a device is removed from the system.
        /// </summary>
        event EventHandler<DeviceEventArgs> DeviceRemoved;

        /// <summary>
        /// Occurs when a device is enumerated.
        /// </summary>
        event EventHandler<DeviceEventArgs> DeviceEnumerated;
    }
}
