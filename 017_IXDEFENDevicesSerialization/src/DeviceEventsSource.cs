/*
 * Provides a device event source whose Start and Dispose do nothing, so this class itself raises
 * none of its three device events.
 */
using System;
using IXDEFEN.Core;

namespace IXDEFEN.Devices.Serialization
{
    class DeviceEventsSource: Disposable, IDeviceEventsSource
    {
        public event EventHandler<DeviceEventArgs> DeviceStarted;
        public event EventHandler<DeviceEventArgs> DeviceRemoved;
        public event EventHandler<DeviceEventArgs> DeviceEnumerated;

        public void Start()
        {
            // nothing for now
        }

        protected override void Dispose(bool disposing)
        {
            // nothing for now
        }
    }
}
