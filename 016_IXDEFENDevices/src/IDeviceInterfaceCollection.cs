using System;
using System.Collections.Generic;

namespace IXDEFEN.Devices
{
    /// <summary>
    /// Represents the enumerable collection of device interfaces.
    /// </summary>
    public interface IDeviceInterfaceCollection
    {
        /// <summary>
        /// Gets a collection of device interfaces that belong to the specific class.
        /// </summary>
        /// <param name="interfaceClass">Class of device interfaces.</param>
        /// <returns>Returns an enumerable collection of device interfaces that belong to the specific class.</returns>
        IEnumerable<IDeviceInterface> GetMembersOfClass(Guid interfaceClass);

        /// <summary>
        /// Tries to get an instance of the device interface with the specific instance ID.
        /// </summary>
        /// <param name="instanceID">Device interface instance ID.</param>
        /// <param name="result">The device instance.</param>
        /// <returns>Returns a value indicating whether an instance of the
        /// device interface with the specified instance ID is found.</returns>
        bool TryGet(string instanceID, out IDeviceInterface result);
    }
}
