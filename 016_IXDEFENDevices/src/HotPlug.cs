using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using IXDEFEN.NativeIO;
using IXDEFEN.Devices.Native;
using static IXDEFEN.Devices.Native.NativeMethods;

namespace IXDEFEN.Devices {
  /// <summary>
  /// Hot plug functionality.
  /// </summary>
  public static class HotPlug {
    /// <summary>
    /// Removes a device from the system.
    /// </summary>
    /// <param name="device">Device to eject.</param>
    /// <param name="parentWindowHandle">Handle to a window that will serve as
    /// the parent window for any required dialog boxes.
    /// </param>
    public static void EjectDevice(IntPtr parentWindowHandle, IDevice device) {
      // The instance ID goes to the native eject call; the window handle parents any dialogs it
      // shows.
      var cr = HotPlugEjectDevice(parentWindowHandle, device.InstanceID, 0);

      if (cr != CR.SUCCESS) {
        // A veto is turned into a device-in-use Win32 error so callers see it as an exception
        // built from an HRESULT.
        if (cr == CR.REMOVE_VETOED)
          throw Marshal.GetExceptionForHR(
            HRESULT.FromWin32(NativeIO.ERROR.ERROR_DEVICE_IN_USE).Value);

        throw new DevicesException(cr);
      }
    }

    /// <summary>
    /// Runs hotplug.dll as a separate process, which provides an
    /// additional drive safe-to-remove user interface.
    /// </summary>
    /// <param name="parentWindowHandle">Handle to a window that will serve as
    /// the parent window for the dialog box.
    /// </param>
    /// <remarks><para>
    /// You can call ShowUI when your application receives the
    /// WM_DEVICECHANGE message with a device interface GUID of
    /// KSCATEGORY_BUS and event type of DBT_CUSTOMEVENT.
    /// </para></remarks>
    public static void ShowUI(IntPtr parentWindowHandle) {
      // The parent window handle is unused; the control panel applet opens on its own, in a
      // separate process that is not waited for.
      Process.Start("control.exe", "hotplug.dll");
    }
  }
}
