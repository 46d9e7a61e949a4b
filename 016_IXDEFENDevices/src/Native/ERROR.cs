namespace IXDEFEN.Devices.Native
{
    /// <summary>
    /// The ERROR enumeration defines constants.
    /// </summary>
    enum ERROR
    {
        /// <summary>
        /// The operation completed successfully.
        /// </summary>
        SUCCESS = 0,

        /// <summary>
        /// The operation that was requested was canceled by the user.
        /// </summary>
        CANCELLED = 1223,
    }
}
