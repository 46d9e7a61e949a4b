/*
 * Provides a device interface event source whose Start and Dispose do nothing, so this class
 * itself raises neither the arrival nor the departure event.
 */
using IXDEFEN.Core;
using System;

namespace IXDEFEN.Devices.Serialization
{
    class DeviceInterfaceEventsSource: Disposable, IDeviceInterfaceEventsSource
    {
        public event EventHandler<DeviceInterfaceEventArgs> DeviceInterfaceArrived;
        public event EventHandler<DeviceInterfaceEventArgs> DeviceInterfaceDeparted;

        public void Start()
        {
            // nothing for now
        }

        protected override void Dispose(bool disposing)
        {
            // nothing
        }
    }
}
