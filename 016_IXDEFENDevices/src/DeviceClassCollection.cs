/*
 * Lists installer device classes by index and finds one by GUID with a linear scan of that list.
 * Disk caches the disk-drive class after its first successful lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IXDEFEN.Devices.Native;
using static IXDEFEN.Devices.Native.NativeMethods;

namespace IXDEFEN.Devices {
  internal class DeviceClassCollection : IDeviceClassCollection {
    public IEnumerable<IDeviceClass> GetAll() {
      // Counts up from 0; the first result other than SUCCESS ends the sequence, so an error looks
      // the same as the end of the list.
      for (var index = 0;; index++) {
        var result = CM_Enumerate_Classes(index, out var g, CM_ENUMERATE_CLASSES.INSTALLER);

        if (result != CR.SUCCESS)
          yield break;

        yield return new DeviceClass(g);
      }
    }


    public IDeviceClass Get(Guid deviceClassGuid) {
      if (!TryGet(deviceClassGuid, out var result))
        throw new ArgumentException("Device class not found.", nameof(deviceClassGuid));

      return result;
    }

    public bool TryGet(Guid deviceClassGuid, out IDeviceClass result) {
      result = GetAll().Where(c => c.ClassGuid == deviceClassGuid)
        .FirstOrDefault();
      return result != null;
    }


    private IDeviceClass _disk;

    public IDeviceClass Disk {
      get {
        // If Get throws, nothing is stored and the next access retries.
        return LazyInitializer.EnsureInitialized(ref _disk,
          () => Get(DeviceClasses.GUID_DEVCLASS_DISKDRIVE));
      }
    }
  }
}
