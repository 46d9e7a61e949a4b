/*
 * Wraps one device interface named by its instance ID string. The owning device is either passed
 * in at construction or found on demand from the interface's DEVPKEY_Device_InstanceId property.
 * The interface class comes from DEVPKEY_DeviceInterface_ClassGuid. Both are cached once found.
 * Properties are read through the CM_*_Device_Interface_Property* calls, and writes throw
 * NotSupportedException.
 */
using System;
using IXDEFEN.Devices.Native;
using static IXDEFEN.Devices.Native.NativeMethods;

namespace IXDEFEN.Devices {
  internal class DeviceInterface : DeviceInterfaceBase {
    private IDevice _device;
    private IDeviceInterfaceClass _class;

    private Properties _properties;


    /// <summary>
    /// Used when only the interface ID is known; the owning device is resolved later by
    /// TryGetDevice.
    /// </summary>
    internal DeviceInterface(string instanceID) {
      InstanceID = instanceID;
    }

    internal DeviceInterface(string instanceID, Device device) {
      InstanceID = instanceID;
      _device = device;
    }


    public override string InstanceID { get; }


    public override IDevice Device {
      get {
        // Throws when TryGetValue reports no instance ID for the owning device.
        if (_device == null && !TryGetDevice(out _device))
          throw new DevicesException(CR.NO_SUCH_DEVICE_INTERFACE);

        return _device;
      }
    }

    public bool TryGetDevice(out IDevice device) {
      if (_device == null) {
        if (!Properties.TryGetValue(
              PropertyKeys.DEVPKEY_Device_InstanceId, out string instanceID)) {
          device = null;
          return false;
        }

        // Built from the ID without checking presence; its devnode is located on first use.
        _device = new Device(instanceID);
      }

      device = _device;
      return true;
    }


    public override IDeviceInterfaceClass Class {
      get {
        // Cached only when the class GUID property has a value; otherwise null is returned and the
        // property is read again next time.
        if (_class == null
          && Properties.TryGetValue<Guid>(PropertyKeys.DEVPKEY_DeviceInterface_ClassGuid, out var classGuid))
          _class = new DeviceInterfaceClass(classGuid);

        return _class;
      }
    }


    public override IProperties Properties {
      get {
        _properties = _properties ?? new Properties(GetPropertyKeys, GetPropertyValue, SetPropertyValue);
        return _properties;
      }
    }

    private CR GetPropertyKeys(PropertyKey[] keys, ref int count) {
      return CM_Get_Device_Interface_Property_Keys_ExW(InstanceID,
        keys, ref count, 0, IntPtr.Zero);
    }

    private CR GetPropertyValue(PropertyKey key, IntPtr value, ref int size, out DEVPROP_TYPE type) {
      return CM_Get_Device_Interface_Property(InstanceID,
        ref key, out type, value, ref size, 0);
    }

    private CR SetPropertyValue(PropertyKey key, DEVPROP_TYPE type, IntPtr value, int size) {
      throw new NotSupportedException();
    }
  }
}
