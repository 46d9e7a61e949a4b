/*
 * Builds a CM_NOTIFY_FILTER in unmanaged memory for native notification registration: a zeroed
 * buffer holds the header followed by an optional type-specific payload, and Handle exposes its
 * address. Each payload constructor first runs the header constructor, then writes its structure
 * just past the header. Disposing frees the buffer once.
 */
using System;
using System.Runtime.InteropServices;
using IXDEFEN.Core;
using IXDEFEN.Devices.Native;
using static System.Math;
using static IXDEFEN.Devices.Native.NativeMethods;

namespace IXDEFEN.Devices
{
    internal class NotificationFilter : Disposable
    {
        public static NotificationFilter Create(CM_NOTIFY_FILTER_TYPE filterType, CM_NOTIFY_FILTER_FLAG filterFlags)
        {
            return new NotificationFilter(filterType, filterFlags);
        }

        public static NotificationFilter CreateForDeviceInstance(string instanceID)
        {
            CM_NOTIFY_FILTER_DEVICE_INSTANCE filter = new CM_NOTIFY_FILTER_DEVICE_INSTANCE
            {
                DeviceInstance = instanceID
            };

            return new NotificationFilter(CM_NOTIFY_FILTER_TYPE.DEVICEINSTANCE, filter);
        }

        /// <summary>
        /// Only the raw handle value is copied, so this filter does not keep the SafeHandle alive
        /// or add a reference to it.
        /// </summary>
        public static NotificationFilter CreateForDeviceHandle(SafeHandle handle)
        {
            CM_NOTIFY_FILTER_DEVICE_HANDLE filter = new CM_NOTIFY_FILTER_DEVICE_HANDLE
            {
                hTarget = handle.DangerousGetHandle()
            };

            return new NotificationFilter(CM_NOTIFY_FILTER_TYPE.DEVICEHANDLE, filter);
        }

        public static NotificationFilter CreateForDeviceInterfaceClass(Guid classGuid)
        {
            CM_NOTIFY_FILTER_DEVICE_INTERFACE filter = new CM_NOTIFY_FILTER_DEVICE_INTERFACE
            {
                ClassGuid = classGuid
            };

            return new NotificationFilter(CM_NOTIFY_FILTER_TYPE.DEVICEINTERFACE, filter);
        }

        private NotificationFilter(CM_NOTIFY_FILTER_TYPE filterType, CM_NOTIFY_FILTER_FLAG filterFlags)
        {
            // The buffer is sized for the largest payload even when none is written, and zeroing
            // it leaves unused payload bytes and padding at zero; cbSize reports that full size.
            Handle = Marshal.AllocHGlobal(_structSize);

            ZeroMemory(Handle, _structSize);

            var structure = new CM_NOTIFY_FILTER
            {
                cbSize = _structSize,
                Flags = filterFlags,
                FilterType = filterType
            };

            // fDeleteOld is false because the fresh buffer holds no structure to release.
            Marshal.StructureToPtr(structure, Handle, false);
        }

        private NotificationFilter(CM_NOTIFY_FILTER_TYPE filterType, CM_NOTIFY_FILTER_DEVICE_INSTANCE deviceInstanceFilter)
            : this(filterType, 0)
        {
            // Zero flags are passed to the header constructor; the payload starts at the header's
            // marshaled size.
            Marshal.StructureToPtr(deviceInstanceFilter, Handle + Marshal.SizeOf<CM_NOTIFY_FILTER>(), false);
        }

        private NotificationFilter(CM_NOTIFY_FILTER_TYPE filterType, CM_NOTIFY_FILTER_DEVICE_HANDLE deviceHandleFilter)
            : this(filterType, 0)
        {
            Marshal.StructureToPtr(deviceHandleFilter, Handle + Marshal.SizeOf<CM_NOTIFY_FILTER>(), false);
        }

        private NotificationFilter(CM_NOTIFY_FILTER_TYPE filterType, CM_NOTIFY_FILTER_DEVICE_INTERFACE deviceInterfaceFilter)
            : this(filterType, 0)
        {
            Marshal.StructureToPtr(deviceInterfaceFilter, Handle + Marshal.SizeOf<CM_NOTIFY_FILTER>(), false);
        }

        public nint Handle { get; private set; }

        protected override void Dispose(bool disposing)
        {
            // Resetting Handle to default makes repeated calls free the buffer only once; the
            // memory is freed whether or not disposing is true, as it is unmanaged.
            if (Handle != default)
            {
                Marshal.FreeHGlobal(Handle);
                Handle = default;
            }
        }

        /// <summary>
        /// Header size plus the larger of the instance and interface payload sizes.
        /// </summary>
        private static readonly int _structSize =
            Marshal.SizeOf<CM_NOTIFY_FILTER>() +
            Max(Marshal.SizeOf<CM_NOTIFY_FILTER_DEVICE_INSTANCE>(), Marshal.SizeOf<CM_NOTIFY_FILTER_DEVICE_INTERFACE>());
    }
}
