/*
 * Wraps the shell's change-notification API so subclasses can react to drive events. Start opens a
 * hidden message window, takes the pidl of the drives folder and registers the window for drive,
 * media and rename events on that folder. The shell then posts the registered message to the
 * window. MessageWindow locks each notification and passes its event id and item pointer to
 * OnShellNotification, which reads one or two pidls from the item array and calls the matching
 * virtual On… hook. All hooks are empty here, so subclasses override only what they need.
 */
using System;
using System.Runtime.InteropServices;
using IXDEFEN.Shell.Native;

namespace IXDEFEN.Shell
{
    public abstract class ChangeNotifications : IDisposable
    {
        /// <summary>
        /// RegisterWindowMessage returns the same id for the same string on every call and in every
        /// process, so all instances share one message number; the shell posts it and the window
        /// matches on it.
        /// </summary>
        private static readonly int _shellMessage = NativeMethods.RegisterWindowMessage("ixdefen.shellnotifications");
        private MessageWindow _messageWindow;
        /// <summary>
        /// Zero means not registered; Dispose(bool) tests this before it deregisters.
        /// </summary>
        private int _notificationHandle;
        /// <summary>
        /// Kept until Dispose so that its native memory is freed together with the rest of the
        /// instance's state.
        /// </summary>
        private PIDL _pidlDrives;

        public void Start()
        {
            // If anything fails part-way, such as the window failing to open or the folder lookup
            // throwing, this disposes whatever was already built and rethrows, so a failed Start
            // leaves nothing registered.
            try
            {
                // The window is created on the calling thread, so notifications arrive only while
                // that thread pumps messages, and the On… hooks run on that thread.
                _messageWindow = new MessageWindow(_shellMessage, OnShellNotification);
                _messageWindow.Open();

                _pidlDrives = SpecialFolder.GetLocation(CSIDL.DRIVES);

                // fRecursive false watches only the drives folder itself, not the items below it.
                var entry = new SHChangeNotifyEntry { pidl = _pidlDrives.Handle, fRecursive = false };
                // NewDelivery makes the shell pass a shared-memory handle and a process id in
                // wParam and lParam, which MessageWindow unpacks with SHChangeNotification_Lock.
                // The 1 is the number of entries in the array that follows.
                _notificationHandle = NativeMethods.SHChangeNotifyRegister(
                    _messageWindow.Handle,
                    SHCNRF.ShellLevel | SHCNRF.NewDelivery,
                    SHCNE.DRIVEADD | SHCNE.DRIVEREMOVED | SHCNE.MEDIAINSERTED | SHCNE.MEDIAREMOVED |
                    SHCNE.RENAMEFOLDER | SHCNE.RENAMEITEM,
                    _shellMessage,
                    1,
                    new[] { entry }
                );
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// items points at an array of two pidls. Both stay valid only until MessageWindow unlocks
        /// the notification after this returns, so handlers must copy anything they keep. Event ids
        /// with no case here are ignored.
        /// </summary>
        private void OnShellNotification(SHCNE eventID, IntPtr items)
        {
            switch (eventID)
            {
                case SHCNE.ATTRIBUTES:
                    OnATTRIBUTES(Marshal.ReadIntPtr(items));
                    break;
                case SHCNE.CREATE:
                    OnCREATE(Marshal.ReadIntPtr(items));
                    break;
                case SHCNE.DELETE:
                    OnDELETE(Marshal.ReadIntPtr(items));
                    break;
                case SHCNE.DRIVEADD:
                    OnDRIVEADD(Marshal.ReadIntPtr(items));
                    break;
                case SHCNE.DRIVEADDGUI:
                    OnDRIVEADDGUI(Marshal.ReadIntPtr(items));
                    break;
                case SHCNE.DRIVEREMOVED:
                    OnDRIVEREMOVED(Marshal.ReadIntPtr(items));
                    break;
                case SHCNE.MEDIAINSERTED:
                    OnMEDIAINSERTED(Marshal.ReadIntPtr(items));
                    break;
                case SHCNE.MEDIAREMOVED:
                    OnMEDIAREMOVED(Marshal.ReadIntPtr(items));
                    break;
                case SHCNE.MKDIR:
                    OnMKDIR(Marshal.ReadIntPtr(items));
                    break;
                case SHCNE.NETSHARE:
                    OnNETSHARE(Marshal.ReadIntPtr(items));
                    break;
                case SHCNE.NETUNSHARE:
                    OnNETUNSHARE(Marshal.ReadIntPtr(items));
                    break;
                case SHCNE.RENAMEITEM:
                    // Rename events carry the old pidl in the first slot and the new one in the
                    // second, which starts IntPtr.Size bytes further on.
                    OnRENAMEITEM(Marshal.ReadIntPtr(items), Marshal.ReadIntPtr(items, IntPtr.Size));
                    break;
                case SHCNE.RMDIR:
                    OnRMDIR(Marshal.ReadIntPtr(items));
                    break;
                case SHCNE.SERVERDISCONNECT:
                    OnSERVERDISCONNECT(Marshal.ReadIntPtr(items));
                    break;
                case SHCNE.UPDATEDIR:
                    OnUPDATEDIR(Marshal.ReadIntPtr(items));
                    break;
                case SHCNE.UPDATEIMAGE:
                    // Only the second slot is read here, and it is passed on as an int index.
                    OnUPDATEIMAGE(Marshal.ReadIntPtr(items, IntPtr.Size).ToInt32());
                    break;
                case SHCNE.FREESPACE:
                    OnFREESPACE(Marshal.ReadIntPtr(items));
                    break;
                case SHCNE.RENAMEFOLDER:
                    OnRENAMEFOLDER(Marshal.ReadIntPtr(items), Marshal.ReadIntPtr(items, IntPtr.Size));
                    break;
                case SHCNE.ASSOCCHANGED:
                    OnASSOCCHANGED(Marshal.ReadIntPtr(items));
                    break;
            }
        }

        /// <summary>
        /// These hooks do nothing by default. Their pointer arguments are borrowed from the locked
        /// notification and must not be freed by an override.
        /// </summary>
        protected virtual void OnASSOCCHANGED(IntPtr intPtr)
        {
        }

        protected virtual void OnATTRIBUTES(IntPtr intPtr)
        {
        }

        protected virtual void OnCREATE(IntPtr intPtr)
        {
        }

        protected virtual void OnDELETE(IntPtr intPtr)
        {
        }

        protected virtual void OnDRIVEADD(IntPtr intPtr)
        {
        }

        protected virtual void OnDRIVEADDGUI(IntPtr intPtr)
        {
        }

        protected virtual void OnDRIVEREMOVED(IntPtr intPtr)
        {
        }

        protected virtual void OnFREESPACE(IntPtr intPtr)
        {
        }

        protected virtual void OnMEDIAINSERTED(IntPtr intPtr)
        {
        }

        protected virtual void OnMEDIAREMOVED(IntPtr intPtr)
        {
        }

        protected virtual void OnMKDIR(IntPtr pidl)
        {
        }

        protected virtual void OnNETSHARE(IntPtr pidl)
        {
        }

        protected virtual void OnNETUNSHARE(IntPtr pidl)
        {
        }

        protected virtual void OnRENAMEFOLDER(IntPtr oldPidl, IntPtr newPidl)
        {
        }

        protected virtual void OnRENAMEITEM(IntPtr oldPidl, IntPtr newPidl)
        {
        }

        protected virtual void OnRMDIR(IntPtr pidl)
        {
        }

        protected virtual void OnSERVERDISCONNECT(IntPtr pidl)
        {
        }

        protected virtual void OnUPDATEDIR(IntPtr pidl)
        {
        }

        protected virtual void OnUPDATEIMAGE(int index)
        {
        }

        /// <summary>
        /// Runs only when Dispose was never called, and then releases only the shell registration.
        /// </summary>
        ~ChangeNotifications()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs from both Dispose and the finalizer. Deregistration comes first so the shell stops
        /// posting before the window goes. Zeroing the handle makes a repeated call skip it. The
        /// pidl and window are released here only on Dispose; otherwise their own finalizers do it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_notificationHandle != 0)
            {
                NativeMethods.SHChangeNotifyDeregister(_notificationHandle);
                _notificationHandle = 0;
            }

            if (disposing)
            {
                _pidlDrives?.Dispose();
                _messageWindow?.Dispose();
            }
        }
    }
}
