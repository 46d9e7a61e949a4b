/*
 * Event data carrying the single device an event concerns.
 */
using System;

namespace IXDEFEN.Devices {
  public class DeviceEventArgs : EventArgs {
    public DeviceEventArgs(IDevice device) {
      Device = device;
    }

    public IDevice Device { get; }
  }
}
