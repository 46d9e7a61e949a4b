/*
 * Wraps one Plug and Play device node through the configuration manager (CM_*) API. A Device is
 * built either from a devnode handle, whose instance ID is read at once, or from an instance ID,
 * whose devnode is located the first time DevNode is read. Property, parent, child, class and
 * interface lookups go through DevNode, so a device made from an absent instance ID fails only
 * when first used. IsPresent checks without caching. Properties and Class are cached per object,
 * while Parent and Children query the system on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using IXDEFEN.Devices.Native;
using static IXDEFEN.Devices.Native.NativeMethods;

namespace IXDEFEN.Devices {
  /// <summary>
  /// A Windows P&amp;P device.
  /// </summary>
  internal class Device : DeviceBase {
    /// <summary>
    /// Set once by either constructor, and enough to find the devnode again at any time.
    /// </summary>
    private readonly string _instanceID;

    private IntPtr _devNode;

    private IProperties _properties;
    private IDeviceClass _class;

    internal Device(IntPtr devNode) {
      _devNode = devNode;

      _instanceID = GetInstanceID();
    }

    internal Device(string instanceID) {
      _instanceID = instanceID;
    }

    /// <summary>
    /// Reads the ID into a 512-character buffer; any result other than SUCCESS is thrown as a
    /// DevicesException carrying the CR code.
    /// </summary>
    private string GetInstanceID() {
      var buffer = new StringBuilder(512);

      var result = CM_Get_Device_ID(DevNode, buffer, buffer.Capacity, 0);

      if (result != CR.SUCCESS)
        throw new DevicesException(result);

      return buffer.ToString();
    }

    internal IntPtr DevNode {
      get {
        // Located on first use and then cached; if the ID names no device, LocateDevNode throws,
        // nothing is stored, and the next read tries again.
        if (_devNode == IntPtr.Zero)
          _devNode = LocateDevNode(_instanceID);
        return _devNode;
      }
    }

    private static IntPtr LocateDevNode(string instanceID) {
      var result = CM_Locate_DevNode(out var devNode, instanceID,
        CM_LOCATE_DEVNODE.NORMAL);

      if (result != CR.SUCCESS)
        throw new DevicesException(result);

      return devNode;
    }

    public override bool IsPresent {
      get {
        // Calls CM_Locate_DevNode directly and leaves _devNode alone, so each read reports the
        // current state; any failure other than NO_SUCH_DEVNODE throws instead of returning false.
        var result = CM_Locate_DevNode(out var devNode, InstanceID,
          CM_LOCATE_DEVNODE.NORMAL);

        switch (result) {
          case CR.SUCCESS:
            return true;

          case CR.NO_SUCH_DEVNODE:
            return false;

          default:
            throw new DevicesException(result);
        }
      }
    }


    public override string InstanceID { get { return _instanceID; } }


    public override IProperties Properties {
      get {
        // LazyInitializer builds the wrapper once, even under concurrent first access.
        return LazyInitializer.EnsureInitialized(ref _properties, () =>
          new DeviceProperties(DevNode, GetPropertyKeys, GetPropertyValue, SetPropertyValue));
      }
    }

    /// <summary>
    /// These three callbacks forward to the matching CM_*_DevNode_Property calls with flags 0 and
    /// return the CR code unchanged.
    /// </summary>
    private CR GetPropertyKeys(PropertyKey[] keys, ref int count) {
      return CM_Get_DevNode_Property_Keys(DevNode, keys, ref count, 0);
    }

    private CR GetPropertyValue(PropertyKey key, IntPtr value, ref int size, out DEVPROP_TYPE type) {
      return CM_Get_DevNode_Property(DevNode, ref key, out type, value, ref size, 0);
    }

    private CR SetPropertyValue(PropertyKey key, DEVPROP_TYPE type, IntPtr value, int size) {
      return CM_Set_DevNode_Property(DevNode, ref key, type, value, size, 0);
    }


    public override IDevice Parent {
      get {
        var result = CM_Get_Parent(out var parentDevNode, DevNode, 0);
        // NO_SUCH_DEVNODE means there is no parent, so the tree's root yields null instead of an
        // exception.
        if (result == CR.NO_SUCH_DEVNODE)
          return null;
        if (result != CR.SUCCESS)
          throw new DevicesException(result);

        return new Device(parentDevNode);
      }
    }

    public override IEnumerable<IDevice> Children { get { return DeviceEnumerator.GetChildren(this); } }


    public override IDeviceClass Class {
      get {
        // Cached only when the ClassGuid property has a value; otherwise null is returned and the
        // property is read again on the next access.
        if (_class == null
          && Properties.TryGetValue<Guid>(PropertyKeys.DEVPKEY_Device_ClassGuid, out var classGuid))
          _class = new DeviceClass(classGuid);

        return _class;
      }
    }


    public override void QueryAndRemoveSubtree() {
      var result = CM_Query_And_Remove_SubTree(DevNode, IntPtr.Zero, null,
        0, CM_REMOVE.UI_OK);

      if (result == CR.SUCCESS)
        return;

      // A veto becomes the exception for the ERROR_DRIVE_LOCKED HRESULT, so callers can tell a
      // refused removal from other CR failures.
      if (result == CR.REMOVE_VETOED)
        throw Marshal.GetExceptionForHR(NativeIO.HRESULT.FromWin32(
          NativeIO.ERROR.ERROR_DRIVE_LOCKED).Value);

      // else...
      throw new DevicesException(result);
    }

    public override void RequestEject() {
      var result = CM_Request_Device_Eject(DevNode,
        out _, null, 0, 0);

      if (result == CR.SUCCESS)
        return;

      if (result == CR.REMOVE_VETOED)
        throw Marshal.GetExceptionForHR(NativeIO.HRESULT.FromWin32(
          NativeIO.ERROR.ERROR_DRIVE_LOCKED).Value);

      // else...
      throw new DevicesException(result);
    }


    /// <summary>
    /// Lists the present interfaces of the given class on this device only and returns the first
    /// one, already bound to this Device, or false when there are none.
    /// </summary>
    public override bool TryGetInterface(Guid interfaceClass, out IDeviceInterface result) {
      // If we could use device property DEVPKEY_Device_InterfaceClassGuids
      // for this, we wouldn't have to manage the interface lists...

      var cr = CM_Get_Device_Interface_List_Size(out var bufferSize,
        ref interfaceClass, InstanceID, CM_GET_DEVICE_INTERFACE_LIST.PRESENT);
      if (cr != CR.SUCCESS) {
        System.Diagnostics.Trace.TraceError("CM_Get_Device_Interface_List_Size() error: {0}.", cr);
        throw new DevicesException(cr);
      }

      // The list size is counted in characters; doubling gives bytes for two-byte UTF-16
      // characters.
      var buffer = Marshal.AllocHGlobal(bufferSize * 2);
      if (buffer != IntPtr.Zero)
        try {
          cr = CM_Get_Device_Interface_List(ref interfaceClass,
            InstanceID, buffer, bufferSize, CM_GET_DEVICE_INTERFACE_LIST.PRESENT);
          if (cr != CR.SUCCESS) {
            System.Diagnostics.Trace.TraceError("CM_Get_Device_Interface_List() error: {0}.", cr);
            throw new DevicesException(cr);
          }

          var interfaceIDs = StringList.ToArray(buffer);

          if (interfaceIDs.Length == 0) {
            result = null;
            return false;
          }

          result = new DeviceInterface(interfaceIDs.First(), this);
          return true;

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
