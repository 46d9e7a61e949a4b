/*
 * Wraps the native handle of the monitor nearest a window and reads its geometry from Win32 on
 * every property access, with nothing cached. Bounds and work area come from GetMonitorInfo in
 * physical pixels, and DPI comes from GetDpiForMonitor. Bounds and WorkArea divide the pixel
 * rectangles by DPI/96 to give device-independent units.
 */
using IXDEFEN.RocketUI.Native;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace IXDEFEN.RocketUI
{
  internal class Monitor
  {
    #region Constructor
    private Monitor(IntPtr hmonitor)
    {
      _hmonitor = hmonitor;
    }
    #endregion

    #region Fields
    private readonly IntPtr _hmonitor;
    #endregion

    #region Static Methods
    public static Monitor FromWindow(Window window)
    {
      WindowInteropHelper interop = new WindowInteropHelper(window);
      // NEAREST makes a window that lies off every monitor still map to the closest one rather
      // than to a null handle.
      return new Monitor(NativeMethods.MonitorFromWindow(interop.Handle, MONITOR_DEFAULT.NEAREST));
    }
    #endregion

    #region Properties
    public Int32Rect NativeBounds
    {
      get
      {
        // GetMonitorInfo requires cbSize to hold the struct size before the call. A failed call
        // becomes an exception built from the last Win32 error.
        MONITORINFO info = new MONITORINFO { cbSize = Marshal.SizeOf(typeof(MONITORINFO)) };
        if (!NativeMethods.GetMonitorInfo(_hmonitor, ref info))
        {
          throw Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());
        }

        return new Int32Rect(info.rcMonitor.left, info.rcMonitor.top, info.rcMonitor.width, info.rcMonitor.height);
      }
    }

    public Int32Rect NativeWorkArea
    {
      get
      {
        MONITORINFO info = new MONITORINFO { cbSize = Marshal.SizeOf(typeof(MONITORINFO)) };
        if (!NativeMethods.GetMonitorInfo(_hmonitor, ref info))
        {
          throw Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());
        }

        return new Int32Rect(info.rcWork.left, info.rcWork.top, info.rcWork.width, info.rcWork.height);
      }
    }

    public Int32Size DPI
    {
      get
      {
        // A negative HRESULT signals failure and is thrown. Effective DPI includes the user's
        // display scaling setting.
        int hresult = NativeMethods.GetDpiForMonitor(_hmonitor, MONITOR_DPI_TYPE.EFFECTIVE_DPI, out int horizontal, out int vertical);
        if (hresult < 0)
        {
          throw Marshal.GetExceptionForHR(hresult);
        }

        return new Int32Size { Width = horizontal, Height = vertical };
      }
    }

    public Size PixelSize
    {
      get
      {
        Int32Size dpi = this.DPI;
        // Scale relative to 96 DPI: 144 DPI gives 1.5.
        return new Size(dpi.Width / 96.0d, dpi.Height / 96.0d);
      }
    }

    public Rect Bounds
    {
      get
      {
        Int32Rect bounds = this.NativeBounds;
        Size pixelSize = this.PixelSize;
        // At a scale of 1.5, a monitor that is 2880 pixels wide at X 2880 becomes width 1920 at X
        // 1920.
        return new Rect { X = bounds.X / pixelSize.Width, Y = bounds.Y / pixelSize.Height, Width = bounds.Width / pixelSize.Width, Height = bounds.Height / pixelSize.Height };
      }
    }

    public Rect WorkArea
    {
      get
      {
        Int32Rect bounds = this.NativeWorkArea;
        Size pixelSize = this.PixelSize;
        return new Rect { X = bounds.X / pixelSize.Width, Y = bounds.Y / pixelSize.Height, Width = bounds.Width / pixelSize.Width, Height = bounds.Height / pixelSize.Height };
      }
    }
    #endregion
  }
}
