/*
 * Creates a hidden native window through a newly registered window class, and its window procedure
 * raises .NET events when WM_CLOSE or WM_QUIT arrives. No message is seen until Start runs. Start
 * keeps the managed callback in a field, registers a class named by a fresh GUID, and creates a
 * zero-size window with no parent. Every message, including the two watched ones, is then passed
 * on to the default window procedure. Dispose destroys the window and clears the handle, so later
 * calls do nothing.
 */
using System;
using System.Runtime.InteropServices;

using IXDEFEN.Core;
using IXDEFEN.RocketApp.Native;

namespace IXDEFEN.RocketApp
{
    /// <summary>
    ///     A helper class that enables intercepting Windows messages.<para />
    ///     Since WPF does not provide for a way to deal with messages that are not related
    ///     to a concrete user interface, this class creates a dummy window that isn't visible,
    ///     and receives such messages independently of the application's regular windows,
    ///     so that it can be used even if those windows are currently closing / closed.
    /// </summary>
    public class BackgroundWindow : Disposable, IStartable
    {
        private const int WS_OVERLAPPED = 0;
        private const int WS_VISIBLE = unchecked((int)0x10000000);

        private const uint WM_CLOSE = 0x0010;
        private const int WM_QUIT = 0x0012;

        //-------------------------------------------------------------------

        private static readonly IntPtr HWND_MESSAGE = new IntPtr(-3);

        //-------------------------------------------------------------------

        private nint _hwnd;
        /// <summary>
        /// Keeps the delegate reachable for as long as the window lives; native code holds only a
        /// function pointer, and that pointer does not stop the garbage collector from reclaiming
        /// the delegate.
        /// </summary>
        private WndProcDelegate _wndProcDelegate;

        //-------------------------------------------------------------------

        public BackgroundWindow()
        {
        }

        //-------------------------------------------------------------------

        public event EventHandler OnMessage_WM_CLOSE;

        public event EventHandler OnMessage_WM_QUIT;

        //-------------------------------------------------------------------

        public void Start()
        {
            _wndProcDelegate = WndProc;

            // The class name is a new GUID on each Start, so separate instances never try to
            // register the same class name twice.
            WNDCLASSEX wx = new WNDCLASSEX
            {
                cbSize = (uint)Marshal.SizeOf(typeof(WNDCLASSEX)),
                style = 0,
                lpfnWndProc = Marshal.GetFunctionPointerForDelegate(_wndProcDelegate),
                cbClsExtra = 0,
                cbWndExtra = 0,
                hInstance = IntPtr.Zero,
                hIcon = IntPtr.Zero,
                hCursor = IntPtr.Zero,
                hbrBackground = IntPtr.Zero,
                lpszMenuName = null,
                lpszClassName = Guid.NewGuid().ToString(),
                hIconSm = IntPtr.Zero
            };
            NativeMethods.RegisterClassEx(ref wx);

            // Zero position and size, with no parent, menu or instance handle; the handle goes
            // into _hwnd so Dispose can destroy it.
            _hwnd = NativeMethods.CreateWindowEx(
                WS_OVERLAPPED,
                wx.lpszClassName,
                "",
                WS_OVERLAPPED,
                0, 0, 0, 0,
                IntPtr.Zero,
                IntPtr.Zero,
                IntPtr.Zero,
                IntPtr.Zero);
        }

        //-------------------------------------------------------------------

        private nint WndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            // Handlers run before the message reaches DefWindowProc, whose default handling of
            // WM_CLOSE destroys the window.
            if (msg == WM_CLOSE)
                OnMessage_WM_CLOSE?.Invoke(this, EventArgs.Empty);
            else if (msg == WM_QUIT)
                OnMessage_WM_QUIT?.Invoke(this, EventArgs.Empty);

            return NativeMethods.DefWindowProc(hWnd, msg, wParam, lParam);
        }

        //-------------------------------------------------------------------

        protected override void Dispose(bool disposing)
        {
            // Zeroing the handle after destroying the window makes any further Dispose call skip
            // the native call.
            if (_hwnd != IntPtr.Zero)
            {
                NativeMethods.DestroyWindow(_hwnd);
                _hwnd = IntPtr.Zero;
            }
        }

        //-------------------------------------------------------------------

        private delegate IntPtr WndProcDelegate(IntPtr hWnd, uint msg,
            IntPtr wParam, IntPtr lParam);
    }
}
