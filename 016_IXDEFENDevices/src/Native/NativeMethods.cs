namespace IXDEFEN.Devices.Native;

using IXDEFEN.NativeIO;
using System;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Static holder for the cfgmgr32, kernel32 and HotPlug entry points. Device instance handles
/// travel as IntPtr and most calls return a CR status rather than setting the last Win32 error, so
/// callers must check the returned value instead of Marshal.GetLastWin32Error.
/// </summary>
internal static class NativeMethods
{
    /// <summary>
    /// Locates a device node by its device ID.
    /// </summary>
    /// <param name="pdnDevInst">Receives the device node handle.</param>
    /// <param name="pDeviceID">Specifies the NULL-terminated string that contains the device instance ID of the device node to search for. This can be NULL to indicate the root of the local machine.</param>
    /// <param name="ulFlags">Specifies flags that control the search. This parameter must be one of the CM_LOCATE_DEVNODE constants.</param>
    /// <returns>If the operation succeeds, the return value is CR_SUCCESS.</returns>
    [DllImport("cfgmgr32.dll", SetLastError = false, CharSet = CharSet.Unicode)]
    public static extern CR CM_Locate_DevNode(out IntPtr pdnDevInst, string? pDeviceID, CM_LOCATE_DEVNODE ulFlags);

    /// <summary>
    /// Retrieves the instance ID of the specified device node.
    /// </summary>
    /// <param name="dnDevInst">Specifies a device instance handle that is bound to a local device instance.</param>
    /// <param name="Buffer">Specifies the address of a buffer that receives the NULL-terminated string that contains the device instance ID. The length of the buffer must be at least the size of the BufferLen parameter.</param>
    /// <param name="BufferLen">
    /// Specifies the length, in characters, of the buffer.
    /// <para>This parameter is ignored if the ulFlags parameter is set to <c>CM_GET_DEVICE_ID_CURRENT_CONFIG</c>.</para>
    /// <para>If the device ID is longer than the buffer, CM_Get_Device_ID will return CR_BUFFER_SMALL, but will write the truncated ID to the Buffer.</para>
    /// </param>
    /// <param name="ulFlags">must be set to zero.</param>
    /// <returns>Returns the status.</returns>
    [DllImport("cfgmgr32.dll", EntryPoint = "CM_Get_Device_ID", CharSet = CharSet.Unicode)]
    public static extern CR CM_Get_Device_ID(IntPtr dnDevInst, StringBuilder Buffer, int BufferLen, int ulFlags);

    /// <summary>
    /// The CM_Get_Parent function retrieves a device instance handle for the parent of a specified device node.
    /// </summary>
    /// <param name="pdnDevInst">Receives the device instance handle of the parent.</param>
    /// <param name="dnDevInst">Specifies the device instance handle that is bound to a local device instance.</param>
    /// <param name="ulFlags">Reserved. Must be zero.</param>
    /// <returns>Returns the status.</returns>
    [DllImport("cfgmgr32.dll", CharSet = CharSet.Auto)]
    public static extern CR CM_Get_Parent(out IntPtr pdnDevInst, IntPtr dnDevInst, uint ulFlags);

    /// <summary>
    /// The CM_Get_Child function retrieves a device instance handle to the first child of a specified device node.
    /// </summary>
    /// <param name="pdnDevInst">Receives a device instance handle to the first child of the device instance specified by the dnDevInst parameter. If the device does not have a child, the output value is set to null.</param>
    /// <param name="dnDevInst">Specifies the device instance handle that is bound to a local device instance.</param>
    /// <param name="ulFlags">Reserved. Must be zero.</param>
    /// <returns>Returns the status.</returns>
    [DllImport("cfgmgr32.dll", CharSet = CharSet.Auto)]
    public static extern CR CM_Get_Child(out IntPtr pdnDevInst, IntPtr dnDevInst, uint ulFlags);

    /// <summary>
    /// The CM_Get_Sibling function retrieves a device instance handle to the next device in the device tree.
    /// </summary>
    /// <param name="pdnDevInst">Receives a device instance handle to the next sibling of the device instance specified by the dnDevInst parameter.</param>
    /// <param name="dnDevInst">Specifies the device instance handle that is bound to a local device instance.</param>
    /// <param name="ulFlags">Reserved. Must be zero.</param>
    /// <returns>Returns the status.</returns>
    [DllImport("cfgmgr32.dll", SetLastError = false)]
    public static extern CR CM_Get_Sibling(out IntPtr pdnDevInst, IntPtr dnDevInst, uint ulFlags);

    /// <summary>
    /// The CM_Enumerate_Classes function enumerates registered device setup classes.
    /// </summary>
    /// <param name="ulClassIndex">Specifies the zero-based index of the device setup class to retrieve.</param>
    /// <param name="ClassGuid">Receives the device setup class GUID.</param>
    /// <param name="ulFlags">Must be zero.</param>
    /// <returns>Returns the status.</returns>
    [DllImport("cfgmgr32.dll", SetLastError = false, CharSet = CharSet.Unicode)]
    public static extern CR CM_Enumerate_Classes(int ulClassIndex, out Guid ClassGuid, CM_ENUMERATE_CLASSES ulFlags);

    /// <summary>
    /// Retrieves the size, in characters, of the buffer required to retrieve the <see cref="IDeviceID"/>.
    /// </summary>
    /// <param name="pszFilter">This parameter must be a Null terminated string.</param>
    /// <param name="pulLen">Receives the number of characters in buffer required to return the list of device IDs, including the additional NULL terminator.</param>
    /// <param name="ulFlags">Specifies the list to be examined. This parameter can be one of the CM_GETIDLIST_FILTER constants.</param>
    /// <returns>Returns the status.</returns>
    [DllImport("cfgmgr32.dll", CharSet = CharSet.Unicode)]
    public static extern CR CM_Get_Device_ID_List_Size(out int pulLen, string pszFilter, CM_GETIDLIST_FILTER ulFlags);

    /// <summary>
    /// Retrieves the list of device instance IDs.
    /// </summary>
    /// <param name="pszFilter">Specifies a NULL-terminated string that identifies a subset of devices that match this filter. This parameter is optional and can be NULL.</param>
    /// <param name="Buffer">Receives the list of <see cref="IDeviceID"/>s. This is a pointer to an array of char values. Each <see cref="IDeviceID"/> is represented with a Null at the end of the string. A final Null is added to terminate the list.</param>
    /// <param name="BufferLen">The size, in characters, of the buffer specified by the <paramref name="Buffer"/> parameter.</param>
    /// <param name="ulFlags">Specifies the list to be examined. This parameter can be one or more of the <see cref="CM_GETIDLIST_FILTER"/> constants.</param>
    /// <returns>The <see cref="CR.CR_SUCCESS"/> value is returned if the function is successful. Or returns <see cref="CR.CR_BUFFER_SMALL"/> if a buffer that is too small is specified.</returns>
    [DllImport("cfgmgr32.dll", CharSet = CharSet.Unicode)]
    public static extern CR CM_Get_Device_ID_List(string pszFilter, [Out] IntPtr Buffer, int BufferLen, CM_GETIDLIST_FILTER ulFlags);

    /// <summary>
    /// Same sizing rule as the other key queries: the count is read as the array length and written
    /// back as the required number of keys. ulFlags tells whether ClassGUID is a setup class or an
    /// interface class, and hMachine is IntPtr.Zero for the local machine.
    /// </summary>
    [DllImport("cfgmgr32.dll", CharSet = CharSet.Unicode)]
    public static extern CR CM_Get_Class_Property_Keys_Ex(ref Guid ClassGUID, [Out] PropertyKey[] PropertyKeyArray, ref int PropertyKeyCount, CM_CLASS_PROPERTY ulFlags, IntPtr hMachine);

    /// <summary>
    /// Retrieves the value of an enumerated device setup class property.
    /// </summary>
    /// <param name="ClassGUID">Specifies the setup class GUID of the device class to retrieve property information for.</param>
    /// <param name="PropertyKey">Specifies the property that is to be retrieved.</param>
    /// <param name="PropertyType">Receives the type of property value.</param>
    /// <param name="PropertyBuffer">Receives the requested property value.</param>
    /// <param name="PropertyBufferSize">Specifies the size, in bytes, of the PropertyBuffer buffer. On return, the size of data written to the PropertyBuffer is stored here.</param>
    /// <param name="ulFlags">Specifies which kind of class the GUID refers to.</param>
    /// <param name="hMachine">The handle of a machine, obtained from <c>CM_Connect_Machine</c>, or <see cref="IntPtr.Zero"/> for local machine.</param>
    /// <returns>Returns the status.</returns>
    [DllImport("cfgmgr32.dll", CharSet = CharSet.Unicode)]
    public static extern CR CM_Get_Class_Property_ExW(ref Guid ClassGUID, ref PropertyKey PropertyKey, out DEVPROP_TYPE PropertyType, [Out] IntPtr PropertyBuffer, ref int PropertyBufferSize, CM_CLASS_PROPERTY ulFlags, IntPtr hMachine);

    /// <summary>
    /// Pass null with a count of zero to learn the required count, which comes back with
    /// CR_BUFFER_SMALL. Then allocate an array of that length and call again. The count may change
    /// between the two calls, so a second CR_BUFFER_SMALL means the sizing step has to be repeated.
    /// </summary>
    [DllImport("cfgmgr32.dll", CharSet = CharSet.Auto)]
    public static extern CR CM_Get_DevNode_Property_Keys(IntPtr dnDevInst, [Out] PropertyKey[]? PropertyKeyArray, ref int PropertyKeyCount, int ulFlags);

    /// <summary>
    /// PropertyBufferSize is in bytes, not characters. It is read as the capacity and written back
    /// as the size needed or used, so a call with IntPtr.Zero and a size of zero returns the size
    /// needed for an unmanaged buffer. The native call does not release the buffer, so the caller
    /// who allocates it must free it.
    /// </summary>
    [DllImport("cfgmgr32.dll", CharSet = CharSet.Auto)]
    public static extern CR CM_Get_DevNode_Property(IntPtr dnDevInst, ref PropertyKey PropertyKey, out DEVPROP_TYPE PropertyType, [Out] IntPtr PropertyBuffer, ref int PropertyBufferSize, int ulFlags);

    /// <summary>
    /// PropertyType must match the layout of the bytes at PropertyBuffer, and PropertyBufferSize
    /// gives their length in bytes. For string types that length includes the terminating null
    /// character, for example 2 * (length + 1) for UTF-16.
    /// </summary>
    [DllImport("cfgmgr32.dll", CharSet = CharSet.Auto)]
    public static extern CR CM_Set_DevNode_Property(IntPtr dnDevInst, ref PropertyKey PropertyKey, DEVPROP_TYPE PropertyType, IntPtr PropertyBuffer, int PropertyBufferSize, int ulFlags);

    /// <summary>
    /// Follows the same two-call sizing pattern as CM_Get_DevNode_Property, with the size in bytes.
    /// pszDeviceInterface is a symbolic link of the kind returned by CM_Get_Device_Interface_List.
    /// </summary>
    [DllImport("cfgmgr32.dll", CharSet = CharSet.Unicode)]
    public static extern CR CM_Get_Device_Interface_Property(string pszDeviceInterface, ref PropertyKey PropertyKey, out DEVPROP_TYPE PropertyType, [Out] IntPtr PropertyBuffer, ref int PropertyBufferSize, int ulFlags);

    /// <summary>
    /// Retrieves the list of keys for an instance of a registered device interface.
    /// </summary>
    /// <param name="pszDeviceInterface">
    /// The device interface to query.
    /// <para>NOTE: The count of keys returned is not guaranteed to remain constant between queries, as additional driver packages can be installed at any time. For example, adding a driver to register for additional events would also mean that driver's metadata should become visible.</para>
    /// <para>For better performance, clients should specify a sufficiently large buffer to avoid multiple calls.</para>
    /// </param>
    /// <param name="PropertyKeyArray">The array of keys. This parameter can be null, in which case the function computes the required size of the array, and sets *<paramref name="PropertyKeyCount"/> accordingly.</param>
    /// <param name="PropertyKeyCount">The size, in elements, of the array. If this value is less than required, it is set by the function to the required number of keys, and the error CR_BUFFER_SMALL is returned.</param>
    /// <param name="ulFlags">Must be zero.</param>
    /// <param name="hMachine">The handle of a machine, obtained from <c>CM_Connect_Machine</c>, or <see cref="IntPtr.Zero"/> for local machine.</param>
    /// <returns>Returns the status.</returns>
    [DllImport("cfgmgr32.dll", CharSet = CharSet.Unicode)]
    public static extern CR CM_Get_Device_Interface_Property_Keys_ExW(string pszDeviceInterface, [Out] PropertyKey[] PropertyKeyArray, ref int PropertyKeyCount, int ulFlags, IntPtr hMachine);

    /// <summary>
    /// Retrieves the size, in characters, of the buffer required to retrieve the interface list.
    /// </summary>
    /// <param name="pulLen">Receives the number of characters in the buffer required to return the list of device instance IDs, including the additional NULL terminator.</param>
    /// <param name="InterfaceClassGuid">Specifies the interface class GUID to check.</param>
    /// <param name="pDeviceID">This parameter is optional. It allows the caller to check the interfaces of just a single device, rather than all devices. If this parameter is non-NULL, it should point to a NULL-terminated string specifying the device instance ID to query.</param>
    /// <param name="ulFlags">Specifies flags that control the function. Specify zero to check all registered device interfaces or use CM_GET_DEVICE_INTERFACE_LIST_PRESENT to check all currently present device interfaces.</param>
    /// <returns>Returns the status.</returns>
    [DllImport("cfgmgr32.dll", CharSet = CharSet.Unicode)]
    public static extern CR CM_Get_Device_Interface_List_Size(out int pulLen, ref Guid InterfaceClassGuid, string pDeviceID, CM_GET_DEVICE_INTERFACE_LIST ulFlags);

    /// <summary>
    /// Retrieves the list of interfaces of a specified interface class.
    /// </summary>
    /// <param name="InterfaceClassGuid">Specifies the interface class GUID to check.</param>
    /// <param name="pDeviceID">This parameter is optional. It allows the caller to check the interfaces of just a single device, rather than all devices. If this parameter is non-NULL, it should point to a NULL-terminated string specifying the device instance ID to query.</param>
    /// <param name="Buffer">Caller-allocated buffer that contains, when the function returns, the list of symbolic links. Each symbolic link is represented by a NULL-terminated string. The list is terminated by a second NULL character.</param>
    /// <param name="BufferLen">Specifies the number of characters in the buffer specified by Buffer.</param>
    /// <param name="ulFlags">Specifies flags that control the function. Specify zero to check all registered device interfaces, or use CM_GET_DEVICE_INTERFACE_LIST_PRESENT to check all currently present device interfaces.</param>
    /// <returns>If the operation succeeds, the return value is <see cref="CR.CR_SUCCESS"/>. Otherwise, the following value is returned if a buffer that is too small was specified.</returns>
    [DllImport("cfgmgr32.dll", CharSet = CharSet.Unicode)]
    public static extern CR CM_Get_Device_Interface_List(ref Guid InterfaceClassGuid, string pDeviceID, [Out] IntPtr Buffer, int BufferLen, CM_GET_DEVICE_INTERFACE_LIST ulFlags);

    /// <summary>
    /// Opens a device interface by its symbolic link; the handle is what device-handle
    /// notifications are registered on.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    public static extern Microsoft.Win32.SafeHandles.SafeFileHandle CreateFileW(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

    /// <summary>
    /// Bound by entry-point name to RtlZeroMemory in kernel32. It clears unmanaged memory such as a
    /// notification filter before its fields are filled in, so that unused fields and padding stay
    /// zero. size is in bytes and must not go past the end of the allocation.
    /// </summary>
    [DllImport("Kernel32.dll", EntryPoint = "RtlZeroMemory")]
    public static extern void ZeroMemory(IntPtr dest, int size);

    /// <summary>
    /// Callback function is automatically notified of every device event specified in the <see cref="CM_NOTIFY_FILTER_DEVINTERFACE"/> filter.
    /// </summary>
    /// <param name="hNotify">Use this handle.</param>
    /// <param name="Context">Context pointer to always pass to <see cref="CM_NOTIFY_CALLBACK"/></param>
    /// <param name="Action">Notification action.</param>
    /// <param name="EventData">A pointer to a buffer that contains information about the device event. In Windows, applications typically cast this data pointer to the <see cref="CM_NOTIFY_EVENT_DATA"/> structure.</param>
    /// <param name="EventDataSize">The size, in bytes, of the buffer pointed to by EventData.</param>
    /// <returns>Returns <see cref="ERROR.ERROR_SUCCESS"/> on success, else <see cref="ERROR.ERROR_INVALID_DATA"/>.</returns>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate ERROR CM_NOTIFY_CALLBACK(IntPtr hNotify, IntPtr Context, CM_NOTIFY_ACTION Action, IntPtr EventData, int EventDataSize);

    /// <summary>
    /// The CM_Register_Notification function registers to be notified when there are PnP events of a class described by a specified filter.
    /// </summary>
    /// <param name="pFilter">struct pointer with filters describing the classes of events to be notified about.</param>
    /// <param name="pContext">pointer to a context to be returned in the callback.</param>
    /// <param name="pCallback">A pointer to the routine to be called when an even described by the <paramref name="pFilter"/> structure is received.</param>
    /// <param name="pNotifyContext">receives a handle that must be preserved to unregister from the notification at a later time.</param>
    /// <returns>Returns <see cref="CR.CR_SUCCESS"/> if successful.</returns>
    /// <seealso cref="CM_Unregister_Notification(IntPtr)"/>
    [DllImport("cfgmgr32.dll", SetLastError = false, CharSet = CharSet.Auto)]
    public static extern CR CM_Register_Notification(IntPtr pFilter, IntPtr pContext, CM_NOTIFY_CALLBACK pCallback, out IntPtr pNotifyContext);

    /// <summary>
    /// The CM_Unregister_Notification function unregisters a notification callback.
    /// </summary>
    /// <param name="pNotifyContext">The notification context to unregister.</param>
    /// <returns>Returns <see cref="CR.CR_SUCCESS"/> if successful.</returns>
    /// <seealso cref="CM_Register_Notification(IntPtr, IntPtr, NativeMethods.CM_NOTIFY_CALLBACK, out IntPtr)"/>
    [DllImport("cfgmgr32.dll", SetLastError = false, CharSet = CharSet.Auto)]
    public static extern CR CM_Unregister_Notification(IntPtr pNotifyContext);

    /// <summary>
    /// Overload in which the veto type is always written back. pszVetoName receives the name of the
    /// component that blocked the eject, and ulNameLength gives its capacity in characters, so the
    /// StringBuilder must be created with at least that capacity.
    /// </summary>
    [DllImport("cfgmgr32.dll", CharSet = CharSet.Unicode)]
    public static extern CR CM_Request_Device_Eject(IntPtr dnDevInst, out VetoType pVetoType, StringBuilder pszVetoName, int ulNameLength, int ulFlagsUnused);

    /// <summary>
    /// Overload that takes the veto type as a raw pointer, so IntPtr.Zero can be passed when the
    /// caller does not want the veto type. The out overload above always gives the function a place
    /// to write it. If pszVetoName is null, ulNameLength should be zero, and a non-null builder
    /// needs a capacity of at least ulNameLength characters.
    /// </summary>
    [DllImport("cfgmgr32.dll", CharSet = CharSet.Unicode)]
    public static extern CR CM_Request_Device_Eject(IntPtr dnDevInst, [Out] IntPtr pVetoType, StringBuilder pszVetoName, int ulNameLength, int ulFlagsUnused);

    /// <summary>
    /// Removes dnDevInst together with every child device. ulFlags selects the CM_REMOVE behaviour,
    /// and on a veto the status is not CR_SUCCESS and the veto type and name describe the reason.
    /// </summary>
    [DllImport("cfgmgr32.dll", CharSet = CharSet.Unicode)]
    public static extern CR CM_Query_And_Remove_SubTree(IntPtr dnDevInst, out VetoType pVetoType, StringBuilder pszVetoName, int ulNameLength, CM_REMOVE ulFlags);

    /// <summary>
    /// Pointer form of the veto type, so IntPtr.Zero can be passed when the veto reason is not
    /// needed. The other rules match the out overload above. The whole subtree below dnDevInst is
    /// queried and removed, not just the node itself.
    /// </summary>
    [DllImport("cfgmgr32.dll", CharSet = CharSet.Unicode)]
    public static extern CR CM_Query_And_Remove_SubTree(IntPtr dnDevInst, [Out] IntPtr pVetoType, StringBuilder pszVetoName, int ulNameLength, CM_REMOVE ulFlags);

    /// <summary>
    /// Ejects a device by requesting that the specified device be stopped so that the device is in a state where it can be removed.
    /// </summary>
    /// <param name="hWnd">The handle of the window that will receive messages indicating the status of the hot-plug operation. This parameter may be <see cref="IntPtr.Zero"/>.</param>
    /// <param name="DeviceInstanceId">The device instance ID of the device on which to operate.</param>
    /// <param name="dwFlags">The following flags are defined:
    /// <para>0x00000001</para>
    /// <para>0x00000002</para>
    /// </param>
    /// <returns>Returns <see cref="CR.CR_SUCCESS"/> if the operation is successful.</returns>
    [DllImport("HotPlug.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern CR HotPlugEjectDevice(IntPtr hWnd, string DeviceInstanceId, int dwFlags);
}
