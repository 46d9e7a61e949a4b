/*
 * Watches the shell for changes under the drives folder and turns renames and media insertions
 * into DriveLabelChanged messages. Attach ties an instance to a window. Once the window's handle
 * exists, the instance registers for shell change notifications delivered as a window message and
 * hooks the window procedure. On Unloaded it unregisters. The instance is kept alive only by the
 * window's event handlers.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;

using Caliburn.Micro;

using MainApp.Library.Native;
using MainApp.Messages;

namespace MainApp.Library
{
    internal class ShellNotifications
    {
        private const uint WM_USER = 1024;
        /// <summary>
        /// WM_USER starts the range of message numbers reserved for a window's private use.
        /// </summary>
        private const uint _shellMessageNumber = WM_USER;
        private uint _registrationHandle = 0;

        private ShellNotifications(Window window)
        {
            window.Unloaded += Window_Unloaded;
            window.SourceInitialized += Window_SourceInitialized;
        }

        public static void Attach(Window window)
        {
            // No reference is kept, because the window's event subscriptions hold the instance.
            new ShellNotifications(window);
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // A zero handle means registration never succeeded or was already undone, so the
            // unregister call runs at most once per registration.
            if (_registrationHandle != 0)
            {
                NativeMethods.SHChangeNotifyUnregister(_registrationHandle);
                _registrationHandle = 0;
            }
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            var window = (Window)sender;
            var windowInterop = new WindowInteropHelper(window);
            // The call returns an HRESULT, and 0 is S_OK. The returned PIDL is shell-allocated and
            // must be released with CoTaskMemFree, which the finally block does.
            if (NativeMethods.SHGetSpecialFolderLocation(windowInterop.Handle, CSIDL.CSIDL_DRIVES, out var drivesFolderPIDL) == 0)
            {
                try
                {
                    var entries = new SHChangeNotifyEntry[]
                    {
                        new SHChangeNotifyEntry()
                        {
                            pidl = drivesFolderPIDL,
                            fRecursive = false
                        }
                    };

                    // NewDelivery means notifications must be read through
                    // SHChangeNotification_Lock, and 1 is the entry count. The watch is not
                    // recursive, so only direct children of the drives folder are reported.
                    _registrationHandle = NativeMethods.SHChangeNotifyRegister(windowInterop.Handle, SHCNRF.ShellLevel | SHCNRF.NewDelivery, SHCNE.ALLEVENTS, _shellMessageNumber, 1, entries);
                    // The hook is added only after a successful registration, so the handler never
                    // runs without one.
                    if (_registrationHandle != 0)
                        ((HwndSource)PresentationSource.FromVisual(window)).AddHook(HandleMessages);
                }
                finally
                {
                    // The PIDL is freed whether or not registration succeeded.
                    Marshal.FreeCoTaskMem(drivesFolderPIDL);
                    drivesFolderPIDL = IntPtr.Zero;
                }
            }
        }

        private IntPtr HandleMessages(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == _shellMessageNumber)
            {
                // With NewDelivery, wParam and lParam carry a handle and a process id that Lock
                // turns into a PIDL array and an event code. Lock returns zero on failure, and a
                // successful lock is always released in the finally block.
                var shellNotification = NativeMethods.SHChangeNotification_Lock(wParam, lParam.ToInt32(), out var pidlPtr, out var eventType);
                if (shellNotification != IntPtr.Zero)
                {
                    try
                    {
                        // Only the first PIDL in the array is read.
                        var pidlAddress = Marshal.ReadIntPtr(pidlPtr);

                        // 260 is MAX_PATH, the classic limit for a Windows path.
                        var pathBuilder = new StringBuilder(260);
                        if (NativeMethods.SHGetPathFromIDListEx(pidlAddress, pathBuilder, pathBuilder.Capacity, out var success))
                        {
                            // For example, relabelling a drive or inserting media publishes
                            // DriveLabelChanged with that path about two seconds later. Other
                            // events, and PIDLs with no file-system path, are ignored.
                            if (eventType.HasFlag(SHCNE.RENAMEFOLDER) || eventType.HasFlag(SHCNE.MEDIAINSERTED))
                            {
                                // The delay continuation runs on the thread pool and captures the
                                // builder; the message itself is published on the UI thread.
                                Task.Delay(TimeSpan.FromSeconds(2)).ContinueWith(t =>
                                {
                                    var eventAgg = IoC.Get<Caliburn.Micro.IEventAggregator>();
                                    eventAgg.PublishOnUIThreadAsync(new DriveLabelChanged(pathBuilder.ToString()));
                                });
                            }
                        }
                    }
                    finally
                    {
                        NativeMethods.SHChangeNotification_Unlock(shellNotification);
                        shellNotification = IntPtr.Zero;
                    }
                }
            }
            // Returns zero and leaves handled unset, so the window still processes every message
            // normally.
            return IntPtr.Zero;
        }
    }
}
