using System;
using System.Collections.Generic;

namespace IXDEFEN.Devices
{
    /// <summary>
    /// Represents the enumerable collection of devices.
    /// </summary>
    public interface IDeviceCollection
    {
        /// <summary>
        /// Gets the root device which sits at top of the device tree.
        /// </summary>
        IDevice RootDevice { get; }

        /// <summary>
        /// Gets a collection of every device in the system.
        /// </summary>
        /// <returns>Returns an enumerable collection of every device in the system (includes devices that are not present in the system).</returns>
        IEnumerable<IDevice> GetAll();

        /// <summary>
        /// Gets a collection of devices that belong to the specific class.
        /// </summary>
        /// <param name="deviceClass">Class of devices.</param>
        /// <returns>Returns an enumerable collection of devices that belong to the specific class.</returns>
        IEnumerable<IDevice> GetMembersOfClass(Guid deviceClass);

        /// <summary>
        /// Tries to get an instance of the device with the specific instance ID.
        /// </summary>
        /// <param name="instanceID">Device instance ID.</param>
        /// <param name="result">The device instance.</param>
        /// <returns>Returns a value indicating whether an instance of the
        /// device with the specified instance ID is found.</returns>
        bool TryGet(string instanceID, out IDevice result);
    }
}
