using System;
using System.Collections.Generic;

namespace IXDEFEN.Devices
{
    /// <summary>
    /// Represents the enumerable collection of device classes.
    /// </summary>
    public interface IDeviceClassCollection
    {
        /// <summary>
        /// Gets an enumerable collection of all devices, that belong to classes marked as 'installer' or 'interface'.
        /// </summary>
        /// <returns></returns>
        IEnumerable<IDeviceClass> GetAll();

        /// <summary>
        /// Gets an instance of the device class by its GUID.
        /// </summary>
        /// <param name="deviceClassGuid">GUID of the device class.</param>
        /// <returns>Returns an instance of the device class.</returns>
        IDeviceClass Get(Guid deviceClassGuid);

        /// <summary>
        /// Tries to get an instance of the device class by its GUID.
        /// </summary>
        /// <param name="deviceClassGuid">GUID of the device class.</param>
        /// <param name="result">The device class instance.</param>
        /// <returns>Returns a value indicating whether an instance of the device class is found.</returns>
        bool TryGet(Guid deviceClassGuid, out IDeviceClass result);

        /// <summary>
        /// Gets the instance of the class of disk devices.
        /// </summary>
        IDeviceClass Disk { get; }
    }
}
