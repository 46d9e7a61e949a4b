namespace IXDEFEN.Devices
{
    /// <summary>
    /// Defines the policymaker's policies regarding device removal.
    /// </summary>
    public enum DeviceRemovalPolicy
    {
        /// <summary>
        /// The policymaker does not expect the device to be removed.
        /// </summary>
        ExpectNoRemoval = 1,

        /// <summary>
        /// This is the default policy. It allows for removal while the device is stopped.
        /// </summary>
        ExpectOrderlyRemoval = 2,

        /// <summary>
        /// The device might be removed because of an unplanned surprise removal.
        /// </summary>
        ExpectSurpriseRemoval = 3,
    }
}
