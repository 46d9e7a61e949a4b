namespace IXDEFEN.Devices
{
    /// <summary>
    /// A device interface that belongs to one device and one interface class.
    /// </summary>
    public interface IDeviceInterface
    {
        /// <summary>
        /// Gets the instance ID of the device interface.
        /// </summary>
        string InstanceID { get; }

        /// <summary>
        /// Gets the friendly name of the device interface if available,
        /// otherwise returns the office name of the device interface.
        /// </summary>
        string FriendlyName { get; }

        /// <summary>
        /// Gets the device which the device interface belongs to.
        /// </summary>
        IDevice Device { get; }

        /// <summary>
        /// Gets the class which the device interface belongs to.
        /// </summary>
        IDeviceInterfaceClass Class { get; }

        /// <summary>
        /// Gets the readonly collection of the device interface properties.
        /// </summary>
        IProperties Properties { get; }

        /// <summary>
        /// Gets a value indicating whether the device interface is enabled.
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        /// Gets a user-mode device interface path e.g. the path to a file object, or the path to a device on a hub e.g. the path to USB port.
        /// </summary>
        string FilePath { get; }
    }
}
