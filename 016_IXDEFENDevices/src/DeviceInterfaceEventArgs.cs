/*
 * Event data carrying the single device interface an event concerns.
 */
using System;

namespace IXDEFEN.Devices {
  public class DeviceInterfaceEventArgs : EventArgs {
    public DeviceInterfaceEventArgs(IDeviceInterface deviceInterface) {
      DeviceInterface = deviceInterface;
    }

    public IDeviceInterface DeviceInterface { get; }
  }
}
