/*
 * Native types used to push license data to drivers. A property key identifies the data, a control
 * code selects the driver call, and a structure whose field order and sizes make up the buffer
 * carries the state and expiry time.
 */
using System;
using IXDEFEN.NativeIO;

namespace MacDriveService.Library.Native
{
    public static class DEVPROPKEYS
    {
        public static DEVPROPKEY MACDRIVE_PROPERTY_LICENSE_INFORMATION = new DEVPROPKEY
        {
            pid = 0u,
            fmtid = Guid.Parse("5CA19593-0EF3-4095-83E1-31CFE937BABB")
        };
    }

    public static class IOCTL
    {
        /// <summary>
        /// Packs the unknown device type, function 2118, buffered transfer and any-access into a
        /// single control code.
        /// </summary>
        public static int MACDRIVE_IOCTL_SET_DRIVER_PROPERTY = Ioctl.CTL_CODE(
            FILE_DEVICE.UNKNOWN, 2118, METHOD.BUFFERED, FILE.ANY_ACCESS);
    }

    public struct DEVPROPKEY
    {
        public Guid fmtid;
        public uint pid;
    }

    /// <summary>
    /// Reserved2 is an inline buffer of 16 uints, which needs an unsafe struct.
    /// </summary>
    public unsafe struct LICENSE_INFORMATION
    {
        public DEVPROPKEY Key;
        public LICENSE_STATE LicenseState;
        public uint Reserved;
        public ulong ExpirationTime;
        public fixed uint Reserved2[16];
    }

    public enum LICENSE_STATE : int
    {
        /// <summary>
        /// Zero is also what default(LICENSE_INFORMATION) holds before a state is set.
        /// </summary>
        UNKNOWN = 0,
        OK = 1,
        EXPIRED = 2,
    }
}
