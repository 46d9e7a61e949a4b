using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using IXDEFEN.Devices.Native;
using static IXDEFEN.Devices.Native.NativeMethods;

namespace IXDEFEN.Devices {
  /// <summary>
  /// The P&amp;P tree.
  /// </summary>
  internal static class DeviceEnumerator {
    /// <summary>
    /// Enumerate devices.
    /// </summary>
    /// <remarks>
    /// Returns only members of the entire tree, i.e. not devices enumerated by other means.
    /// </remarks>
    public static IEnumerable<IDevice> GetAll() {
      return Get(
        CM_GETIDLIST_FILTER.PRESENT,
          null);
    }

    /// <summary>
    /// Enumerate the members of a given class.
    /// </summary>
    public static IEnumerable<IDevice> GetMembersOfClass(Guid classGuid) {
      // The class filter is the braced, upper-case GUID string, for example "{4D36E967-...}".
      return Get(
          CM_GETIDLIST_FILTER.PRESENT | CM_GETIDLIST_FILTER.CLASS,
          classGuid.ToString("B").ToUpper());
    }

    private static IEnumerable<IDevice> Get(CM_GETIDLIST_FILTER flags, string filter) {
      // The size and list calls repeat until the list fits, since devices can appear between the
      // two calls.
      var result = CR.SUCCESS;

      while (true) {
        result = CM_Get_Device_ID_List_Size(out var bufferSize, filter, flags);
        if (result != CR.SUCCESS) {
          Trace.TraceError("CM_Get_Device_ID_List_Size() error: {0}.", result);
          throw new DevicesException(result);
        }

        // Size is in characters; two bytes each for the UTF-16 multi-string.
        var buffer = Marshal.AllocHGlobal(bufferSize * 2);
        if (buffer != IntPtr.Zero)
          try {
            result = CM_Get_Device_ID_List(filter, buffer, bufferSize, flags);

            // If device tree has been modified after determining buffer size,
            // re-determine buffer size...
            if (result == CR.BUFFER_SMALL)
              continue;

            if (result != CR.SUCCESS) {
              Trace.TraceError("CM_Get_Device_ID_List() error: {0}.", result);
              throw new DevicesException(result);
            }

            // The IDs are copied into managed strings before the buffer is freed in finally, so
            // the lazy Select does not read freed memory.
            return StringList.ToArray(buffer)
              .Select(deviceID => new Device(deviceID));

          }
          finally {
            Marshal.FreeHGlobal(buffer);
            buffer = IntPtr.Zero;
          }
        else
          throw new OutOfMemoryException();
      }
    }


    /// <summary>
    /// Enumerates all child devices.
    /// </summary>
    public static IEnumerable<IDevice> GetChildren(Device parent) {
      // Siblings are walked lazily; the tree can change between steps of the iteration.
      var result = CM_Get_Child(out var childNode, parent.DevNode, 0);
      if (result == CR.NO_SUCH_DEVNODE)
        yield break;
      if (result != CR.SUCCESS)
        throw new DevicesException(result);

      yield return new Device(childNode);

      while (true) {
        // Each call moves childNode on to the next sibling, and NO_SUCH_DEVNODE marks the last
        // one.
        result = CM_Get_Sibling(out childNode, childNode, 0);

        if (result == CR.NO_SUCH_DEVNODE)
          yield break;

        if (result != CR.SUCCESS)
          throw new DevicesException(result);

        yield return new Device(childNode);
      }
    }
  }
}
