using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using IXDEFEN.Core;
using Microsoft.Win32.SafeHandles;
using static IXDEFEN.Devices.Native.NativeMethods;

namespace IXDEFEN.Devices
{
    /// <summary>
    /// The devices of the local machine, read through the Configuration Manager (cfgmgr32). Its
    /// event sources are the cfgmgr32 notification registrations.
    /// </summary>
    public class LocalDeviceProvider : Disposable, IDeviceProvider
    {
        public IDeviceClassCollection DeviceClasses { get; } = new DeviceClassCollection();

        public IDeviceCollection Devices { get; } = new DeviceCollection();

        public IDeviceInterfaceClassCollection DeviceInterfaceClasses { get; } = new DeviceInterfaceClassCollection();

        public IDeviceInterfaceCollection DeviceInterfaces { get; } = new DeviceInterfaceCollection();

        public IDeviceEventsSource CreateDeviceEventsSource()
        {
            return new DeviceNotifications();
        }

        public IDeviceInterfaceEventsSource CreateDeviceInterfaceEventsSource(Guid deviceInterfaceClass)
        {
            return new DeviceInterfaceNotifications(deviceInterfaceClass);
        }

        public IDeviceInterfaceInstanceEventsSource CreateDeviceInterfaceInstanceEventsSource(IDeviceInterface deviceInterface)
        {
            // No access rights are asked for: the handle only carries the notifications.
            var handle = CreateFileW(deviceInterface.FilePath, 0, 3, IntPtr.Zero, 3, 0, IntPtr.Zero);
            if (handle.IsInvalid)
                throw new Win32Exception(Marshal.GetLastWin32Error(), deviceInterface.FilePath);

            return new DeviceInterfaceHandleNotifications(handle);
        }

        /// <summary>
        /// The collections and event sources need no set-up; each source is started by its owner.
        /// </summary>
        public void Start()
        {
        }

        protected override void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Device-handle notifications that own the handle they are registered on and close it
        /// when the device is about to be removed.
        /// </summary>
        private class DeviceInterfaceHandleNotifications : DeviceHandleNotifications
        {
            private readonly SafeFileHandle _handle;

            public DeviceInterfaceHandleNotifications(SafeFileHandle handle) : base(handle)
            {
                _handle = handle;
                // An open handle would refuse the removal the system asks about.
                DeviceQueryRemove += (sender, e) => _handle.Dispose();
            }

            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
                if (disposing)
                    _handle.Dispose();
            }
        }
    }
}
