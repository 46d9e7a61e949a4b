/*
 * Identifies a device interface class by GUID alone: equality, hashing and text all come from that
 * GUID.
 */
using System;

namespace IXDEFEN.Devices {
  internal class DeviceInterfaceClass : IDeviceInterfaceClass {
    public DeviceInterfaceClass(Guid classGuid) {
      ClassGuid = classGuid;
    }

    public static DeviceInterfaceClass FromClassGuid(Guid classGuid) => new DeviceInterfaceClass(classGuid);


    public Guid ClassGuid { get; }

    public override int GetHashCode() {
      return ClassGuid.GetHashCode();
    }

    public override bool Equals(object obj) {
      // A null or differently typed obj gives a null Guid?, which never equals a Guid.
      return ClassGuid.Equals((obj as DeviceInterfaceClass)?.ClassGuid);
    }

    public override string ToString() {
      return ClassGuid.ToString();
    }
  }
}
