/*
 * Turns drive-level shell notifications into .NET events that carry the item's file-system path.
 * Static helpers broadcast drive changes or a refresh of the drives folder. Each override calls
 * the base hook, then raises its event on the thread that runs the message window.
 */
using System;
using IXDEFEN.Shell.Native;

namespace IXDEFEN.Shell
{
    public class DriveNotifications : ChangeNotifications
    {
        public event EventHandler<PathEventArgs> LabelChanged;

        public event EventHandler<PathEventArgs> MediaInserted;

        public event EventHandler<PathEventArgs> MediaRemoved;

        public event EventHandler<PathEventArgs> DriveAdded;

        public event EventHandler<PathEventArgs> DriveRemoved;

        public event EventHandler<PathEventArgs> FreeSpaceChanged;

        /// <summary>
        /// A rename on the drives folder is reported as a label change; only the old pidl is
        /// converted into the event's path.
        /// </summary>
        protected override void OnRENAMEFOLDER(IntPtr oldPidl, IntPtr newPidl)
        {
            base.OnRENAMEFOLDER(oldPidl, newPidl);
            LabelChanged?.Invoke(this, new PathEventArgs(oldPidl));
        }

        protected override void OnMEDIAINSERTED(IntPtr pidl)
        {
            base.OnMEDIAINSERTED(pidl);
            MediaInserted?.Invoke(this, new PathEventArgs(pidl));
        }

        protected override void OnMEDIAREMOVED(IntPtr pidl)
        {
            base.OnMEDIAREMOVED(pidl);
            MediaRemoved?.Invoke(this, new PathEventArgs(pidl));
        }

        protected override void OnDRIVEADD(IntPtr pidl)
        {
            base.OnDRIVEADD(pidl);
            DriveAdded?.Invoke(this, new PathEventArgs(pidl));
        }

        protected override void OnDRIVEREMOVED(IntPtr pidl)
        {
            base.OnDRIVEREMOVED(pidl);
            DriveRemoved?.Invoke(this, new PathEventArgs(pidl));
        }

        protected override void OnFREESPACE(IntPtr pidl)
        {
            base.OnFREESPACE(pidl);
            FreeSpaceChanged?.Invoke(this, new PathEventArgs(pidl));
        }

        /// <summary>
        /// PATHW passes path as a wide string. FLUSH makes the call return only after the
        /// notification has been delivered.
        /// </summary>
        public static void SendDriveAdded(string path)
        {
            NativeMethods.SHChangeNotify(
                SHCNE.DRIVEADD,
                SHCNF.PATHW | SHCNF.FLUSH,
                path,
                null);
        }

        public static void SendDriveRemoved(string path)
        {
            NativeMethods.SHChangeNotify(
                SHCNE.DRIVEREMOVED,
                SHCNF.PATHW | SHCNF.FLUSH,
                path,
                null);
        }

        /// <summary>
        /// Asks the shell to re-read the drives folder. The pidl is fetched directly instead of
        /// through SpecialFolder and is freed in finally. A non-zero HRESULT is thrown as an
        /// exception instead.
        /// </summary>
        public static void SendRefresh()
        {
            var hr = NativeMethods.SHGetSpecialFolderLocation(IntPtr.Zero, CSIDL.DRIVES, out var pidl);
            if (hr == 0)
            {
                try
                {
                    NativeMethods.SHChangeNotify(
                        SHCNE.UPDATEDIR,
                        SHCNF.FLUSH,
                        pidl,
                        IntPtr.Zero);
                }
                finally
                {
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pidl);
                    pidl = IntPtr.Zero;
                }
            }
            else
            {
                throw System.Runtime.InteropServices.Marshal.GetExceptionForHR(hr);
            }
        }
    }
}
