/*
 * Watches one device interface class for arrivals and removals and raises them as events. Start
 * registers a class filter with a native callback held in a field, and Dispose or the finalizer
 * unregisters it. The native callback only parses the symbolic link and hands the dispatch to the
 * thread pool. Handlers therefore run off the notifying thread and may run concurrently or out of
 * order.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using IXDEFEN.Devices.Native;

namespace IXDEFEN.Devices
{
    public class DeviceInterfaceNotifications : IDeviceInterfaceEventsSource
    {
        readonly Guid _classGuid;
        private IntPtr _notificationHandle;
        /// <summary>
        /// Keeps the delegate given to native code reachable for as long as the registration lasts.
        /// </summary>
        private NativeMethods.CM_NOTIFY_CALLBACK _keepAliveReference;

        public DeviceInterfaceNotifications(Guid classGuid)
        {
            _classGuid = classGuid;
        }

        public void Start()
        {
            using(var filter = NotificationFilter.CreateForDeviceInterfaceClass(_classGuid))
            {
                _keepAliveReference = NotificationCallback;

                try
                {
                    var retVal = NativeMethods.CM_Register_Notification(filter.Handle, IntPtr.Zero, _keepAliveReference, out _notificationHandle);
                    if(retVal != CR.SUCCESS)
                    {
                        Trace.TraceError("CM_Register_Notification() error: {0}.", retVal);
                        throw new DevicesException(retVal);
                    }
                }
                catch
                {
                    _keepAliveReference = null;
                    throw;
                }
            }
        }

        public event EventHandler<DeviceInterfaceEventArgs> DeviceInterfaceArrived;

        public event EventHandler<DeviceInterfaceEventArgs> DeviceInterfaceDeparted;

        ~DeviceInterfaceNotifications()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Zero means there is nothing to unregister, so repeated Dispose calls do nothing.
            if (_notificationHandle != IntPtr.Zero)
            {
                NativeMethods.CM_Unregister_Notification(_notificationHandle);
                _notificationHandle = IntPtr.Zero;
                _keepAliveReference = null;
            }
        }

        ERROR NotificationCallback(IntPtr hNotify,
            IntPtr Context,
            CM_NOTIFY_ACTION Action,
            IntPtr EventData,
            int EventDataSize)
        {
            Guid classGuid;
            string symbolicLink;

            try
            {
                var filterInformation = (CM_NOTIFY_EVENT_DATA)Marshal.PtrToStructure(EventData, typeof(CM_NOTIFY_EVENT_DATA));

                // Only device-interface events are parsed; anything else is acknowledged with
                // SUCCESS.
                if (filterInformation.FilterType == CM_NOTIFY_FILTER_TYPE.DEVICEINTERFACE)
                {
                    // Payload layout after the header: the interface class Guid, then a
                    // NUL-terminated UTF-16 symbolic link that PtrToStringUni reads up to the
                    // terminator.
                    var rawData = EventData + Marshal.SizeOf(typeof(CM_NOTIFY_EVENT_DATA));
                    classGuid = Marshal.PtrToStructure<Guid>(rawData);
                    rawData += Marshal.SizeOf<Guid>();
                    symbolicLink = Marshal.PtrToStringUni(rawData);

                    // The values are copied into the closure before returning, so the task never
                    // reads the native buffer. The try covers only parsing and scheduling, not the
                    // handlers.
                    Task.Run(() => NotificationCallback(Action, classGuid, symbolicLink));
                }
            }
            catch (Exception)
            {
                // Cannot allow exceptions to be propagated back to the CM library.
            }

            return ERROR.SUCCESS;
        }

        void NotificationCallback(CM_NOTIFY_ACTION action, Guid classGuid, string symbolicLink)
        {
            // Both events wrap a new DeviceInterface built from the symbolic link; other actions
            // are ignored.
            switch(action)
            {
                case CM_NOTIFY_ACTION.DEVICEINTERFACEARRIVAL:
                    DeviceInterfaceArrived?.Invoke(this, new DeviceInterfaceEventArgs(new DeviceInterface(symbolicLink)));
                    break;

                case CM_NOTIFY_ACTION.DEVICEINTERFACEREMOVAL:
                    DeviceInterfaceDeparted?.Invoke(this, new DeviceInterfaceEventArgs(new DeviceInterface(symbolicLink)));
                    break;
            }
        }
    }
}
