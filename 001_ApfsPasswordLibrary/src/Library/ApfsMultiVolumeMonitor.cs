using System;
using System.Linq;
using System.Management;
using System.Text;


namespace ApfsPasswordLibrary.Library
{
    /// <summary>
    /// Monitors events via WMI for Volume changed events.
    /// </summary>
    public class ApfsMultiVolumeMonitor : IDisposable
    {
        /// <summary>
        /// Use for handling volume mount changes.
        /// </summary>
        /// <param name="path"> Volume path.</param>
        public delegate void VolumeChangedEvent(string path);

        /// <summary>
        /// The event that other applications wire into when a Drive changes.
        /// </summary>
        public event VolumeChangedEvent VolumeChanged;

        /// <summary>
        /// Kept in a field so Dispose can detach the same delegate instance that was attached.
        /// </summary>
        private ManagementEventWatcher _watcher;               // WMI Event watcher object
        private EventArrivedEventHandler _watcherEventHandler; // Event handler for watcher

        /// <summary>
        /// Starts the event monitoring process.
        /// </summary>
        public void Start()
        {
            // Only ManagementException is caught; if it is thrown, no watcher runs and
            // VolumeChanged never fires.
            try
            {
                // The following WQL query monitors modifications of Win32_LogicalDisk instances
                // whose file system is APFS, polling once per second.
                WqlEventQuery eventQuery = new WqlEventQuery();
                // A modification event carries both PreviousInstance and TargetInstance, which
                // OnEventArrived compares.
                eventQuery.EventClassName = "__InstanceModificationEvent";
                // Win32_LogicalDisk has no event provider of its own, so WMI polls it; one second
                // bounds how late a remount is reported.
                eventQuery.WithinInterval = new TimeSpan(0, 0, 1);
                eventQuery.Condition = @"TargetInstance ISA 'Win32_LogicalDisk' and TargetInstance.FileSystem = 'APFS'";


                // Specify the operational context (machine name, namespace, authentication etc) to watch.
                ConnectionOptions options = new ConnectionOptions();
                options.EnablePrivileges = true;
                options.Authority = null;
                options.Authentication = AuthenticationLevel.Default;
                // Setup Management Scope and options
                ManagementScope managementScope = new ManagementScope(@"\root\CIMV2", options);
                // Create our handler.
                _watcherEventHandler = new EventArrivedEventHandler(OnEventArrived);

                // Initialize watcher object.
                _watcher = new ManagementEventWatcher(managementScope, eventQuery);
                // Register the method to be called when the event occurs.
                _watcher.EventArrived += _watcherEventHandler;
                // Start the event monitor in the background
                _watcher.Start();

            }
            catch (ManagementException err)
            {
                System.Console.WriteLine(err.Message);
            }
        }

        /// <summary>
        /// Function used to process remount events.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"> Args sent to us from the OS</param>
        private void OnEventArrived(object sender, EventArrivedEventArgs e)
        {
            // WMI object for contextual info about the disk that the user would like to use
            ManagementBaseObject volumeChangePreviousInstance = (ManagementBaseObject)e.NewEvent["PreviousInstance"];
            ManagementBaseObject volumeChangeTargetInstance = (ManagementBaseObject)e.NewEvent["TargetInstance"];

            // This returns "C:", "D:", "E:", etc
            string volumeDeviceID = (string)volumeChangeTargetInstance["DeviceID"];
            // A null label is treated as empty, so a change between null and "" raises no event.
            string previousVolumeName = string.Empty;
            PropertyData previousVolumeNameProperty = volumeChangePreviousInstance.Properties["VolumeName"];
            // If the volume name is not null, we can cast the value to a string
            if (previousVolumeNameProperty.Value != null)
            {
                previousVolumeName = (string)previousVolumeNameProperty.Value;
            }
            string currentVolumeName = string.Empty;
            PropertyData currentVolumeNameProperty = volumeChangeTargetInstance.Properties["VolumeName"];
            // If the volume name is not null, we can cast the value to a string
            if (currentVolumeNameProperty.Value != null)
            {
                currentVolumeName = (string)currentVolumeNameProperty.Value;
            }
            // If the volume name is not the same, we know that the drive was remounted
            if (!(previousVolumeName == currentVolumeName))
            {
                string volumePath = System.IO.Path.GetFullPath(volumeDeviceID);

                System.Console.WriteLine("Remount detected!");
                // Capacity and cchBufferLength share one constant so the API is never told the
                // buffer is larger than it is.
                StringBuilder sb = new StringBuilder(MaxVolumeNameLength);
                GetVolumeNameForVolumeMountPoint(volumePath, sb, MaxVolumeNameLength);
                // Raised on a WMI callback thread, not the thread that called Start; with no
                // subscribers nothing happens.
                VolumeChanged?.Invoke(sb.ToString());
            }
        }

        #region IDisposable Support
        // Boiler plate code for implementing the IDisposable interface pattern.

        private bool disposedValue = false;
        /// <summary>
        /// Counted in characters, because the import uses CharSet.Unicode.
        /// </summary>
        const int MaxVolumeNameLength = 100;

        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetVolumeNameForVolumeMountPointW", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        static extern bool GetVolumeNameForVolumeMountPoint(
            string lpszVolumeMountPoint,
            [System.Runtime.InteropServices.Out] StringBuilder lpszVolumeName,
            uint cchBufferLength);

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // _watcher is still null if Start was never called or threw before creating it.
                if (disposing && _watcher != null)
                {
                    _watcher.EventArrived -= _watcherEventHandler;
                    // Stop the event monitoring service.
                    _watcher.Stop();
                    // Kill everything
                    _watcher.Dispose();
                }
                // Set even when disposing is false, so any later call does nothing.
                disposedValue = true;
            }
        }

        /// <summary>
        /// Implementing the IDisposable interface
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // This class has no finalizer; the call only matters for a derived class that adds
            // one.
            GC.SuppressFinalize(this);
        }
        #endregion


    }
}
