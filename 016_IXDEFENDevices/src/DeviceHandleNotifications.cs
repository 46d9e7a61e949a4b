/*
 * Subscribes to configuration manager notifications for one open device handle and turns them into
 * .NET events. Start builds a device-handle filter, registers a native callback, and keeps the
 * delegate and the registration handle in fields until Dispose or the finalizer unregisters it.
 * The native callback parses the event buffer and calls the typed overload synchronously, so
 * handlers run on the notifying thread. A handler veto on query-remove becomes a CANCELLED reply.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using IXDEFEN.Devices.Native;

namespace IXDEFEN.Devices
{
    public class DeviceHandleNotifications : IDeviceInterfaceInstanceEventsSource
    {
        /// <summary>
        /// Registration handle returned by CM_Register_Notification; IntPtr.Zero means not
        /// registered, and Dispose checks for that.
        /// </summary>
        private IntPtr _notificationHandle;
        /// <summary>
        /// Holds the delegate passed to native code so the garbage collector cannot collect it
        /// while the registration may still call it.
        /// </summary>
        private NativeMethods.CM_NOTIFY_CALLBACK _keepAliveReference;
        readonly SafeHandle _handle;

        public DeviceHandleNotifications(SafeHandle handle)
        {
            _handle = handle;
        }

        public void Start()
        {
            using (var filter = NotificationFilter.CreateForDeviceHandle(_handle))
            {
                // Assigned before registering so the same delegate instance reaches native code
                // and stays referenced by this object.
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
                    // When registration fails or throws, the delegate reference is released before
                    // the exception is rethrown.
                    _keepAliveReference = null;
                    throw;
                }
            }

        }

        ~DeviceHandleNotifications()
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
            // Runs from both Dispose and the finalizer; the zero check and the reset below make a
            // repeated call do nothing.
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
                
                // Events for other filter types are ignored and answered with SUCCESS.
                if (filterInformation.FilterType == CM_NOTIFY_FILTER_TYPE.DEVICEHANDLE)
                {
                    // The handle payload follows the header, and its DataSize bytes of custom data
                    // follow the payload struct.
                    var rawDataPtr = EventData + Marshal.SizeOf(typeof(CM_NOTIFY_EVENT_DATA));
                    var notifyData = Marshal.PtrToStructure<CM_NOTIFY_EVENT_DATA_SOURCE_DEVICE_HANDLE>(rawDataPtr);
                    var extraDataPtr = rawDataPtr + Marshal.SizeOf<CM_NOTIFY_EVENT_DATA_SOURCE_DEVICE_HANDLE>();

                    byte[] rawData = null;
                    // With DataSize zero, rawData stays null, so a custom event carries null data.
                    if (notifyData.DataSize != 0)
                    {
                        rawData = new byte[notifyData.DataSize];
                        Marshal.Copy(extraDataPtr, rawData, 0, rawData.Length);
                    }

                    return NotificationCallback(Action, notifyData, rawData);
                }
            }
            catch (Exception)
            {
                // Cannot allow exceptions to be propagated back to the CM library.
            }

            return ERROR.SUCCESS;
        }

        public event EventHandler<DeviceQueryRemoveEventArgs> DeviceQueryRemove;

        public event EventHandler DeviceQueryRemoveFailed;

        public event EventHandler DeviceRemovePending;

        public event EventHandler DeviceRemoveComplete;

        public event EventHandler<DeviceCustomEventArgs> DeviceCustomEvent;

        ERROR NotificationCallback(CM_NOTIFY_ACTION action,
            CM_NOTIFY_EVENT_DATA_SOURCE_DEVICE_HANDLE notifyData,
            byte[] rawData)
        {
            try
            {
                switch (action)
                {
                    case CM_NOTIFY_ACTION.DEVICEQUERYREMOVE:
                        var evtArgs = new DeviceQueryRemoveEventArgs();
                        DeviceQueryRemove?.Invoke(this, evtArgs);
                        // If Vetoed is set once the handlers have run, the reply is CANCELLED; if
                        // a handler throws, the catch below makes the reply SUCCESS instead.
                        if (evtArgs.Vetoed)
                        {
                            return ERROR.CANCELLED;
                        }
                        break;

                    case CM_NOTIFY_ACTION.DEVICEQUERYREMOVEFAILED:
                        DeviceQueryRemoveFailed?.Invoke(this, EventArgs.Empty);
                        break;

                    case CM_NOTIFY_ACTION.DEVICEREMOVEPENDING:
                        DeviceRemovePending?.Invoke(this, EventArgs.Empty);
                        break;

                    case CM_NOTIFY_ACTION.DEVICEREMOVECOMPLETE:
                        DeviceRemoveComplete?.Invoke(this, EventArgs.Empty);
                        break;

                    case CM_NOTIFY_ACTION.DEVICECUSTOMEVENT:
                        DeviceCustomEvent?.Invoke(this, new DeviceCustomEventArgs(notifyData.EventGuid, rawData));
                        break;
                }
            }
            catch (Exception)
            {
                // Cannot allow exceptions to be propagated back to the CM library.
            }

            return ERROR.SUCCESS;
        }
    }
}
