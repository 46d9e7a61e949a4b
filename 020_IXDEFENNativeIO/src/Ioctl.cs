namespace IXDEFEN.NativeIO
{
    /// <summary>
    /// Device types of CTL_CODE. SYMLINK is the name the app gives the APFS driver's device type,
    /// which the volume library reaches for the same functions as CD_ROM_FILE_SYSTEM.
    /// </summary>
    public enum FILE_DEVICE
    {
        CD_ROM_FILE_SYSTEM = 0x03,
        SYMLINK = CD_ROM_FILE_SYSTEM,
        UNKNOWN = 0x22,
        MASS_STORAGE = 0x2D,
    }

    public enum METHOD
    {
        BUFFERED = 0,
        IN_DIRECT = 1,
        OUT_DIRECT = 2,
        NEITHER = 3,
    }

    public enum FILE
    {
        ANY_ACCESS = 0,
        READ_ACCESS = 1,
        WRITE_ACCESS = 2,
    }

    public static class Ioctl
    {
        public static readonly int StorageGetDeviceNumber = CTL_CODE(FILE_DEVICE.MASS_STORAGE, 0x420, METHOD.BUFFERED, FILE.ANY_ACCESS);

        public static readonly int StorageQueryProperty = CTL_CODE(FILE_DEVICE.MASS_STORAGE, 0x500, METHOD.BUFFERED, FILE.ANY_ACCESS);

        /// <summary>
        /// The winioctl.h layout: device type in bits 16-31, access in 14-15, function in 2-13,
        /// method in 0-1.
        /// </summary>
        public static int CTL_CODE(FILE_DEVICE deviceType, int function, METHOD method, FILE access)
        {
            return ((int)deviceType << 16) | ((int)access << 14) | (function << 2) | (int)method;
        }
    }
}
