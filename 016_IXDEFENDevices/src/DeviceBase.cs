using System;
using System.Collections.Generic;
using System.Linq;

namespace IXDEFEN.Devices
{
    /// <summary>
    /// What every device gets from its properties: names, hardware IDs and the vendor, product,
    /// subsystem and revision parts of the first hardware ID. Devices are equal by instance ID.
    /// </summary>
    public abstract class DeviceBase : IDevice
    {
        public abstract string InstanceID { get; }

        public abstract IDeviceClass Class { get; }

        public abstract IDevice Parent { get; }

        public abstract IEnumerable<IDevice> Children { get; }

        public abstract IProperties Properties { get; }

        public virtual bool IsPresent => Properties.GetValue(PropertyKeys.DEVPKEY_Device_IsPresent, true);

        public virtual string FriendlyName =>
            Properties.GetValue<string>(PropertyKeys.DEVPKEY_Device_FriendlyName, null)
            ?? Properties.GetValue<string>(PropertyKeys.DEVPKEY_Device_DeviceDesc, null);

        public string[] HardwareIDs => Properties.GetValue(PropertyKeys.DEVPKEY_Device_HardwareIds, Array.Empty<string>());

        public string VendorID => HardwareIDPart("VEN_", "VID_");

        public string ProductID => HardwareIDPart("DEV_", "PID_");

        public string SubsystemID => HardwareIDPart("SUBSYS_");

        public string RevisionID => HardwareIDPart("REV_");

        /// <summary>
        /// The value after a prefix in the most specific hardware ID, e.g. "8086" for "VEN_" in
        /// "PCI\VEN_8086&amp;DEV_1C02&amp;REV_05"; null when the ID has no such part.
        /// </summary>
        private string HardwareIDPart(params string[] prefixes)
        {
            var hardwareID = HardwareIDs.FirstOrDefault();
            if (hardwareID == null)
                return null;

            var parts = hardwareID.Substring(hardwareID.IndexOf('\\') + 1).Split('&', '\\');
            return parts
                .Where(part => prefixes.Any(prefix => part.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)))
                .Select(part => part.Substring(part.IndexOf('_') + 1))
                .FirstOrDefault();
        }

        public abstract bool TryGetInterface(Guid interfaceClass, out IDeviceInterface result);

        public abstract void RequestEject();

        public abstract void QueryAndRemoveSubtree();

        public override bool Equals(object obj) =>
            obj is IDevice other && string.Equals(InstanceID, other.InstanceID, StringComparison.OrdinalIgnoreCase);

        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(InstanceID ?? string.Empty);

        public override string ToString() => InstanceID;
    }

    /// <summary>
    /// A device setup class; classes are equal by GUID.
    /// </summary>
    public abstract class DeviceClassBase : IDeviceClass
    {
        public abstract Guid ClassGuid { get; }

        public abstract IProperties Properties { get; }

        public virtual string FriendlyName => Properties.GetValue<string>(PropertyKeys.DEVPKEY_NAME, null);

        public override bool Equals(object obj) => obj is IDeviceClass other && ClassGuid == other.ClassGuid;

        public override int GetHashCode() => ClassGuid.GetHashCode();
    }

    /// <summary>
    /// A device interface; its instance ID is the symbolic link that opens it, and interfaces are
    /// equal by that ID.
    /// </summary>
    public abstract class DeviceInterfaceBase : IDeviceInterface
    {
        public abstract string InstanceID { get; }

        public abstract IDevice Device { get; }

        public abstract IDeviceInterfaceClass Class { get; }

        public abstract IProperties Properties { get; }

        public virtual string FriendlyName =>
            Properties.GetValue<string>(PropertyKeys.DEVPKEY_DeviceInterface_FriendlyName, null) ?? Device.FriendlyName;

        public virtual bool IsEnabled => Properties.GetValue(PropertyKeys.DEVPKEY_DeviceInterface_Enabled, false);

        public virtual string FilePath => InstanceID;

        public override bool Equals(object obj) =>
            obj is IDeviceInterface other && string.Equals(InstanceID, other.InstanceID, StringComparison.OrdinalIgnoreCase);

        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(InstanceID);

        public override string ToString() => InstanceID;
    }
}
