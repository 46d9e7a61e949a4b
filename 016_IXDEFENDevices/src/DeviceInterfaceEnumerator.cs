/*
 * Lists the present interfaces of one class registered on a single device, named by its instance
 * ID. The size query and the fill call use the same class, device ID and PRESENT flag, so the
 * buffer is sized for what the second call writes. Any CR failure is traced and then thrown as a
 * DevicesException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using IXDEFEN.Devices.Native;
using static IXDEFEN.Devices.Native.NativeMethods;

namespace IXDEFEN.Devices {
  /// <summary>
  /// Device management functions for Windows device interfaces.
  /// </summary>
  internal static class DeviceInterfaceEnumerator {
    /// <summary>
    /// Enumerates the device interfaces registered on a specified device.
    /// </summary>
    /// <param name="interfaceClass">GUID of the device interface class.</param>
    /// <param name="deviceInstanceID">Device instance ID.</param>
    public static IEnumerable<IDeviceInterface> GetInterfaces(Guid interfaceClass, string deviceInstanceID) {
      var cr = CM_Get_Device_Interface_List_Size(out var bufferSize,
        ref interfaceClass, deviceInstanceID, CM_GET_DEVICE_INTERFACE_LIST.PRESENT);
      if (cr != CR.SUCCESS) {
        Trace.TraceError("CM_Get_Device_Interface_List_Size() error: {0}.", cr);
        throw new DevicesException(cr);
      }

      // The size comes back in characters and is doubled to bytes for two-byte characters.
      var buffer = Marshal.AllocHGlobal(bufferSize * 2);
      if (buffer != IntPtr.Zero)
        try {
          cr = CM_Get_Device_Interface_List(ref interfaceClass,
            deviceInstanceID, buffer, bufferSize, CM_GET_DEVICE_INTERFACE_LIST.PRESENT);
          if (cr != CR.SUCCESS) {
            Trace.TraceError("CM_Get_Device_Interface_List() error: {0}.", cr);
            throw new DevicesException(cr);
          }

          // Each interface is created without an owning device, which is resolved from its
          // properties on first use. The strings are managed before the buffer is freed.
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
  }
}
