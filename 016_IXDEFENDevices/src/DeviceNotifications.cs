/*
 * Raises started, removed and enumerated events for device instances, covering either one instance
 * or all of them. Start picks the filter from the instance ID, registers a native callback, and
 * keeps the delegate and registration handle in fields until Dispose or the finalizer unregisters.
 * The native callback reads the instance ID and queues the typed dispatch on the thread pool.
 * Handlers therefore run asynchronously and in no guaranteed order.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using IXDEFEN.Devices.Native;

namespace IXDEFEN.Devices
{
    public class DeviceNotifications : IDeviceEventsSource
    {
        private IntPtr _notificationHandle;
        private NativeMethods.CM_NOTIFY_CALLBACK _keepAliveReference;
        readonly string _instanceID;

        /// <summary>
        /// Chains with a null instance ID, which Start turns into a filter for every device
        /// instance.
        /// </summary>
        public DeviceNotifications() : this(null)
        {}

        public DeviceNotifications(string instanceID)
        {
            _instanceID = instanceID;
        }

        public void Start()
        {
            // A non-null ID limits the filter to that instance; null uses the ALL_DEVICE_INSTANCES
            // flag instead.
            using (var filter = _instanceID != null ? NotificationFilter.CreateForDeviceInstance(_instanceID) : NotificationFilter.Create(CM_NOTIFY_FILTER_TYPE.DEVICEINSTANCE, CM_NOTIFY_FILTER_FLAG.ALL_DEVICE_INSTANCES))
            {
                // The field keeps the delegate alive while native code holds it; it is cleared
                // again if registration fails.
                _keepAliveReference = NotificationCallback;

                try
                {
                    var retVal = NativeMethods.CM_Register_Notification(filter.Handle, IntPtr.Zero, _keepAliveReference, out _notificationHandle);
                    if (retVal != CR.SUCCESS)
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

        ~DeviceNotifications()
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
            // Dispose suppresses finalization, so unregistering happens once; the zero check also
            // covers an instance that was never started.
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
            try
            {
                var filterInformation = (CM_NOTIFY_EVENT_DATA)Marshal.PtrToStructure(EventData, typeof(CM_NOTIFY_EVENT_DATA));

                if (filterInformation.FilterType == CM_NOTIFY_FILTER_TYPE.DEVICEINSTANCE)
                {
                    // The instance ID string starts right after the header and is read as
                    // NUL-terminated UTF-16.
                    var rawData = EventData + Marshal.SizeOf(typeof(CM_NOTIFY_EVENT_DATA));
                    var instanceID = Marshal.PtrToStringUni(rawData);

                    // The string is captured before the callback returns, so the queued task never
                    // touches EventData.
                    Task.Run(() => NotificationCallback(Action, instanceID));
                }
            }
            catch (Exception)
            {
                // Cannot allow exceptions to be propagated back to the CM library.
            }

            return ERROR.SUCCESS;
        }

        public event EventHandler<DeviceEventArgs> DeviceStarted;

        public event EventHandler<DeviceEventArgs> DeviceRemoved;

        public event EventHandler<DeviceEventArgs> DeviceEnumerated;

        void NotificationCallback(CM_NOTIFY_ACTION action, string instanceID)
        {
            // Each matching action builds a new Device from the ID; any other action falls to
            // default and raises nothing.
            switch (action)
            {
                case CM_NOTIFY_ACTION.DEVICEINSTANCESTARTED:
                    DeviceStarted?.Invoke(this, new DeviceEventArgs(new Device(instanceID)));
                    break;

                case CM_NOTIFY_ACTION.DEVICEINSTANCEREMOVED:
                    DeviceRemoved?.Invoke(this, new DeviceEventArgs(new Device(instanceID)));
                    break;

                case CM_NOTIFY_ACTION.DEVICEINSTANCEENUMERATED:
                    DeviceEnumerated?.Invoke(this, new DeviceEventArgs(new Device(instanceID)));
                    break;

                default:
                    break;
            }
        }
    }
}
