using System;
using System.Collections.Generic;

namespace IXDEFEN.Devices
{
    /// <summary>
    /// A lookup of device interface classes by GUID.
    /// </summary>
    public interface IDeviceInterfaceClassCollection
    {
        /// <summary>
        /// Gets an enumerable collection of all device interfaces.
        /// </summary>
        /// <returns></returns>
        IEnumerable<IDeviceInterfaceClass> GetAll();

        /// <summary>
        /// Gets an instance of the device interface class by its GUID.
        /// </summary>
        /// <param name="deviceInterfaceClassGuid">GUID of the interface class.</param>
        /// <returns>Returns an instance of the device interface class.</returns>
        IDeviceInterfaceClass Get(Guid deviceInterfaceClassGuid);

        /// <summary>
        /// Tries to get an instance of the device interface class by its GUID.
        /// </summary>
        /// <param name="deviceInterfaceClassGuid">GUID of the interface class.</param>
        /// <param name="result">The device interface class instance.</param>
        /// <returns>Returns a value indicating whether an instance of the device interface class is found.</returns>
        bool TryGet(Guid deviceInterfaceClassGuid, out IDeviceInterfaceClass result);

        /// <summary>
        /// Gets the instance of the interface class of disks.
        /// </summary>
        IDeviceInterfaceClass Disk { get; }
    }
}
