using System;

namespace IXDEFEN.Devices
{
    /// <summary>
    /// Represents the device class.
    /// </summary>
    public interface IDeviceClass
    {
        /// <summary>
        /// Gets the ID of the class the device belongs to, or the assigned System-Defined device setup class GUID.
        /// </summary>
        Guid ClassGuid { get; }

        /// <summary>
        /// Gets the friendly name of the device class.
        /// </summary>
        string FriendlyName { get; }

        /// <summary>
        /// Gets the readonly collection of the device class properties.
        /// </summary>
        IProperties Properties { get; }
    }
}
