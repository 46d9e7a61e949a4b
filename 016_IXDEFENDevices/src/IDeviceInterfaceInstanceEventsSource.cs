using IXDEFEN.Core;
using System;

namespace IXDEFEN.Devices
{
    /// <summary>
    /// Represents the events source for a device interface instance actions.
    /// </summary>
    public interface IDeviceInterfaceInstanceEventsSource : IDisposable, IStartable
    {
        /// <summary>
        /// Occurs when a custom event, defined by a driver, occurs in the underlying device.
        /// </summary>
        event EventHandler<DeviceCustomEventArgs> DeviceCustomEvent;

        /// <summary>
        /// Occurs when the user wants to safely remove the device.
        /// </summary>
        event EventHandler<DeviceQueryRemoveEventArgs> DeviceQueryRemove;

        /// <summary>
        /// Occurs when removing the device from the system failed.
        /// </summary>
        event EventHandler DeviceQueryRemoveFailed;

        /// <summary>
        /// Occurs when the device has been removed.
        /// </summary>
        event EventHandler DeviceRemoveComplete;

        /// <summary>
        /// Occurs when the device is about to be removed.
        /// </summary>
        event EventHandler DeviceRemovePending;
    }
}
