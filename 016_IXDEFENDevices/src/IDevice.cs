using System;
using System.Collections.Generic;

namespace IXDEFEN.Devices
{
    /// <summary>
    /// Represents the device.
    /// </summary>
    public interface IDevice
    {
        /// <summary>
        /// Gets the instance ID of the device.
        /// </summary>
        string InstanceID { get; }

        /// <summary>
        /// Gets the class which the device belongs to.
        /// </summary>
        IDeviceClass Class { get; }

        /// <summary>
        /// Gets the friendly name of the device if available,
        /// otherwise returns the office name of the device.
        /// </summary>
        string FriendlyName { get; }

        /// <summary>
        /// Gets a value indicating whether the device is present in the system.
        /// </summary>
        bool IsPresent { get; }

        /// <summary>
        /// Gets the device parent. Device's parent is the next
        /// node up in the device tree.
        /// </summary>
        IDevice Parent { get; }

        /// <summary>
        /// Gets the enumerable collection of the device's children.
        /// Device's children are the next nodes down in the device tree.
        /// </summary>
        IEnumerable<IDevice> Children { get; }

        /// <summary>
        /// Gets the readonly collection of the device properties.
        /// </summary>
        IProperties Properties { get; }

        /// <summary>
        /// Gets the device's hardware IDs.
        /// </summary>
        string[] HardwareIDs { get; }

        /// <summary>
        /// Gets the device vendor ID
        /// </summary>
        string VendorID { get; }

        /// <summary>
        /// Gets the device product ID
        /// </summary>
        string ProductID { get; }

        /// <summary>
        /// Gets the device subsystem ID
        /// </summary>
        string SubsystemID { get; }

        /// <summary>
        /// Gets the device revision ID
        /// </summary>
        string RevisionID { get; }

        /// <summary>
        /// Tries to get an instance of the device interface with the specific class.
        /// </summary>
        /// <param name="interfaceClass">GUID of the device interface class.</param>
        /// <param name="result">The device interface instance.</param>
        /// <returns>Retruns a value indicating whether an instance of the
        /// device interface with the specified class exists.</returns>
        bool TryGetInterface(Guid interfaceClass, out IDeviceInterface result);

        /// <summary>
        /// Initiates the process of ejecting the device.
        /// </summary>
        /// <exception cref="CustomException{long, string}">
        /// Thrown when the device is not detected, vetoed, the operation failed or is not supported.
        /// </exception>
        void RequestEject();

        /// <summary>
        /// Queries for the permission to remove the device and its children.
        /// If the query is successful, method fully removes the device from the system.
        /// </summary>
        /// <exception cref="CustomException{long, string}">
        /// Thrown when the device is not present, the device or one of its children is already marked to be removed,
        /// the operation is vetoed by at least one of the drivers, or the operation failed.
        /// </exception>
        void QueryAndRemoveSubtree();
    }
}
