/*
 * Forwards each batch of native notifications to the supplied callback.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace IXDEFEN.Storage.Vds;

/// <summary>
/// Implementation of the VDS async notification callback.
/// </summary>
internal class VdsAdviseSink(Action<VDS_NOTIFICATION[]> callback) : IVdsAdviseSink
{
    private readonly Action<VDS_NOTIFICATION[]> _callback = callback;

    /// <summary>
    /// SizeParamIndex=0 tells the marshaler to size the array from lNumberOfNotifications.
    /// </summary>
    public void OnNotify(
        Int32 lNumberOfNotifications,
        [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)]
        VDS_NOTIFICATION[] pNotificationArray)
    {
        // Exceptions from the callback are traced and swallowed, so none reaches the native
        // caller.
        try 
        { 
            _callback(pNotificationArray);
        }
        catch (Exception e) 
        { 
            Trace.TraceError($"VdsAdviseSink.OnNotify exception: {e.Message}");
        }
    }
}
