using IXDEFEN.Core;
using System;

namespace IXDEFEN.Devices
{
    /// <summary>
    /// Represents the source of device and interface objects and events.
    /// </summary>
    public interface IDeviceProvider: IDisposable, IStartable
    {
        /// <summary>
        /// Provides information about device class GUIDs and provides collections of GUIDs of device classes attached to the local computer.
        /// </summary>
        IDeviceClassCollection DeviceClasses { get; }

        /// <summary>
        /// Provides information about devices attached to the local computer.
        /// </summary>
        IDeviceCollection Devices { get; }

        /// <summary>
        /// Provides information about device interface class GUIDs and provides collections of GUIDs of device interface classes attached to the local computer.
        /// </summary>
        IDeviceInterfaceClassCollection DeviceInterfaceClasses { get; }

        /// <summary>
        /// Provides information about device interfaces attached to the local computer.
        /// </summary>
        IDeviceInterfaceCollection DeviceInterfaces { get; }

        /// <summary>
        /// Creates an instance of the device events source.
        /// </summary>
        /// <returns></returns>
        IDeviceEventsSource CreateDeviceEventsSource();

        /// <summary>
        /// Creates an instance of the device interface events source for a specific device interface class.
        /// </summary>
        /// <param name="deviceInterfaceClass">GUID of the device interface class.</param>
        /// <returns></returns>
        IDeviceInterfaceEventsSource CreateDeviceInterfaceEventsSource(Guid deviceInterfaceClass);

        /// <summary>
        /// Creates an instance of the device interface instance events source for a specific device interface instance.
        /// </summary>
        /// <param name="deviceInterface">Device interface instance.</param>
        /// <returns></returns>
        IDeviceInterfaceInstanceEventsSource CreateDeviceInterfaceInstanceEventsSource(IDeviceInterface deviceInterface);
    }
}
