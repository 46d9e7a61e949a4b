/*
 * Hidden message-only window that receives the shell's change notifications for
 * ChangeNotifications. For its one registered message it locks the shared notification, passes the
 * event id and pidl array to the callback, then unlocks. Every message, that one included, still
 * goes on to default handling.
 */
using System;
using System.Windows.Forms;
using IXDEFEN.Shell.Native;
using IWin32Window = System.Windows.Forms.IWin32Window;

namespace IXDEFEN.Shell
{
    internal class MessageWindow : NativeWindow, IDisposable
    {
        private readonly int _message;
        private readonly Action<SHCNE, IntPtr> _messageCallback;

        public MessageWindow(int message, Action<SHCNE, IntPtr> messageCallback)
        {
            _message = message;
            _messageCallback = messageCallback;
        }

        ~MessageWindow()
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
            DestroyHandle();
        }

        public void Open()
        {
            // A parent of HWND_MESSAGE makes the window message-only: it is invisible and receives
            // no broadcasts.
            const int HWND_MESSAGE = -3;
            var parent = new IntPtr(HWND_MESSAGE);
            var createParams = new CreateParams { Parent = parent };
            CreateHandle(createParams);
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == _message)
            {
                // wParam is the shared-memory handle and lParam the sending process id, as
                // NewDelivery requires; the lock returns the pidl array and the event id.
                var hLock = NativeMethods.SHChangeNotification_Lock(m.WParam, m.LParam.ToInt32(), out var pidl,
                    out var eventID);
                try
                {
                    _messageCallback(eventID, pidl);
                }
                catch (Exception)
                {
                    // Avoid breaking the interop layer
                }
                finally
                {
                    // Released even when the callback throws, so the shell's shared memory is
                    // always freed.
                    NativeMethods.SHChangeNotification_Unlock(hLock);
                }
            }

            base.WndProc(ref m);
        }
    }
}
