/*
 * Entry point for devices: the root of the tree, enumeration through DeviceEnumerator, and lookup
 * by instance ID.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using IXDEFEN.Devices.Native;
using static IXDEFEN.Devices.Native.NativeMethods;

namespace IXDEFEN.Devices {
  internal class DeviceCollection : IDeviceCollection {
    private IDevice _rootDevice;

    public IDevice RootDevice {
      get {
        return LazyInitializer.EnsureInitialized(ref _rootDevice, () => {
          // A null instance ID makes CM_Locate_DevNode return the root of the device tree; a
          // failure throws and leaves _rootDevice unset.
          var result = CM_Locate_DevNode(out var devNode, null,
            CM_LOCATE_DEVNODE.NORMAL);

          if (result != CR.SUCCESS)
            throw new DevicesException(result);

          return new Device(devNode);
        });
      }
    }


    public IEnumerable<IDevice> GetAll() {
      return DeviceEnumerator.GetAll();
    }


    public IEnumerable<IDevice> GetMembersOfClass(Guid classGuid) {
      return DeviceEnumerator.GetMembersOfClass(classGuid);
    }


    public bool TryGet(string instanceID, out IDevice result) {
      var device = new Device(instanceID);

      // Only SUCCESS or NO_SUCH_DEVNODE give an answer here; any other CR code from IsPresent
      // throws.
      if (device.IsPresent) {
        result = device;
        return true;
      }

      result = null;
      return false;
    }
  }
}
