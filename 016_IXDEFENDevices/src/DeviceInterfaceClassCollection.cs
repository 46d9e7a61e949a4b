/*
 * Lists device interface classes by index, finds one by GUID with a linear scan of that list, and
 * caches the disk interface class after the first successful lookup. It has the same shape as
 * DeviceClassCollection, but works over the INTERFACE class list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IXDEFEN.Devices.Native;
using static IXDEFEN.Devices.Native.NativeMethods;

namespace IXDEFEN.Devices {
  internal class DeviceInterfaceClassCollection : IDeviceInterfaceClassCollection {
    public IEnumerable<IDeviceInterfaceClass> GetAll() {
      // Counts up from 0; the first non-SUCCESS code ends the sequence, so an error looks the same
      // as the end of the list.
      for (var index = 0;; index++) {
        var result = CM_Enumerate_Classes(index, out var g,
          CM_ENUMERATE_CLASSES.INTERFACE);

        if (result != CR.SUCCESS)
          yield break;

        yield return new DeviceInterfaceClass(g);
      }
    }


    public IDeviceInterfaceClass Get(Guid deviceInterfaceClassGuid) {
      // A missing class becomes an ArgumentException naming the parameter, whereas TryGet returns
      // false.
      if (!TryGet(deviceInterfaceClassGuid, out var result))
        throw new ArgumentException("Device interface class not found.", nameof(deviceInterfaceClassGuid));

      return result;
    }

    public bool TryGet(Guid deviceInterfaceClassGuid, out IDeviceInterfaceClass result) {
      result = GetAll().Where(c => c.ClassGuid == deviceInterfaceClassGuid)
        .FirstOrDefault();
      return result != null;
    }


    private IDeviceInterfaceClass _disk;

    public IDeviceInterfaceClass Disk {
      get {
        return LazyInitializer.EnsureInitialized(ref _disk,
          () => Get(DeviceInterfaceClasses.GUID_DEVINTERFACE_DISK));
      }
    }
  }
}
