/*
 * Event data pairing an event GUID with its raw byte payload, stored as given.
 */
using System;

namespace IXDEFEN.Devices {
  public class DeviceCustomEventArgs : EventArgs {
    public DeviceCustomEventArgs(Guid eventGuid, byte[] data) {
      EventGuid = eventGuid;
      Data = data;
    }

    public Guid EventGuid { get; }

    public byte[] Data { get; }
  }
}
