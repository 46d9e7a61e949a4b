/*
 * Enumerates the present interfaces of a class across all devices, and accepts an interface ID
 * when its owning device can be resolved. The list is fetched in two steps, size first and then
 * the fill, into native memory that is freed before returning.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using IXDEFEN.Devices.Native;
using static IXDEFEN.Devices.Native.NativeMethods;

namespace IXDEFEN.Devices {
  internal class DeviceInterfaceCollection : IDeviceInterfaceCollection {
    public IEnumerable<IDeviceInterface> GetMembersOfClass(Guid interfaceClass) {
      // A null device instance ID asks for interfaces of this class on every device.
      var cr = CM_Get_Device_Interface_List_Size(out var bufferSize,
        ref interfaceClass, null, CM_GET_DEVICE_INTERFACE_LIST.PRESENT);
      if (cr != CR.SUCCESS) {
        Trace.TraceError("CM_Get_Device_Interface_List_Size() error: {0}.", cr);
        throw new DevicesException(cr);
      }

      // The size is in characters; doubling gives bytes for two-byte characters.
      var buffer = Marshal.AllocHGlobal(bufferSize * 2);
      if (buffer != IntPtr.Zero)
        try {
          cr = CM_Get_Device_Interface_List(ref interfaceClass,
            null, buffer, bufferSize, CM_GET_DEVICE_INTERFACE_LIST.PRESENT);
          if (cr != CR.SUCCESS) {
            Trace.TraceError("CM_Get_Device_Interface_List() error: {0}.", cr);
            throw new DevicesException(cr);
          }

          // The IDs are already managed strings when finally frees the buffer, so the deferred
          // Select never reads native memory.
          return StringList.ToArray(buffer)
            .Select(instanceID => new DeviceInterface(instanceID));

        }
        finally {
          Marshal.FreeHGlobal(buffer);
          buffer = IntPtr.Zero;
        }
      else
        throw new OutOfMemoryException();
    }

    public bool TryGet(string instanceID, out IDeviceInterface result) {
      var deviceInterface = new DeviceInterface(instanceID);

      // Counts as found when the interface's DEVPKEY_Device_InstanceId can be read; the device
      // itself is not checked for presence.
      if (deviceInterface.TryGetDevice(out _)) {
        result = deviceInterface;
        return true;
      }

      result = null;
      return false;
    }
  }
}
