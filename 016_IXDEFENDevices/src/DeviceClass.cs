/*
 * Exposes a device setup class, known only by its GUID, as a read-only source of properties.
 * Properties is created on first access with callbacks that read the class's installer properties
 * through the CM_*_Class_Property* calls. Writing is not supported and throws.
 */
using System;
using IXDEFEN.Devices.Native;
using static IXDEFEN.Devices.Native.NativeMethods;

namespace IXDEFEN.Devices {
  /// <summary>
  /// A Windows device class.
  /// </summary>
  /// <remarks><para>
  /// For a list of device classes, see
  /// <a href="https://msdn.microsoft.com/en-us/windows/hardware/ff553426">System-Defined Device Setup Classes Available to Vendors</a>.
  /// </para></remarks>
  internal class DeviceClass : DeviceClassBase {
    private Properties _properties;

    public DeviceClass(Guid classGuid) {
      ClassGuid = classGuid;
    }

    public static DeviceClass FromClassGuid(Guid classGuid) => new DeviceClass(classGuid);


    public override Guid ClassGuid { get; }


    public override IProperties Properties {
      get {
        _properties = _properties
          ?? new Properties(GetPropertyKeys, GetPropertyValue, SetPropertyValue);

        return _properties;
      }
    }

    private CR GetPropertyKeys(PropertyKey[] keys, ref int count) {
      // Copied to a local because the native call takes the GUID by ref, and an auto-property
      // can't be passed by ref.
      var classGuid = ClassGuid;

      return CM_Get_Class_Property_Keys_Ex(ref classGuid,
        keys, ref count, CM_CLASS_PROPERTY.INSTALLER, IntPtr.Zero);
    }

    private CR GetPropertyValue(PropertyKey key, IntPtr value, ref int size, out DEVPROP_TYPE type) {
      var classGuid = ClassGuid;

      return CM_Get_Class_Property_ExW(ref classGuid,
        ref key, out type, value, ref size, CM_CLASS_PROPERTY.INSTALLER, IntPtr.Zero);
    }

    /// <summary>
    /// Any write made through Properties ends here in NotSupportedException.
    /// </summary>
    private CR SetPropertyValue(PropertyKey key, DEVPROP_TYPE type, IntPtr value, int size) {
      throw new NotSupportedException();
    }
  }
}
