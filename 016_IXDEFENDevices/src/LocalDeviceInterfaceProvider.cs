/*
 * Finds device interfaces on the local machine, either a single one by ID or all present members
 * of an interface class.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using IXDEFEN.Devices.Native;

namespace IXDEFEN.Devices
{
    public class LocalDeviceInterfaceProvider : IDeviceInterfaceProvider
    {
        /// <summary>
        /// Reports success only when the interface's Device says IsPresent; the object is built
        /// first either way.
        /// </summary>
        public bool TryGet(string instanceID, out IDeviceInterface result)
        {
            var deviceInterface = new DeviceInterface(instanceID);
            if (deviceInterface.Device.IsPresent)
            {
                result = deviceInterface;
                return true;
            }

            result = null;
            return false;
        }

        public IEnumerable<IDeviceInterface> GetMembersOfClass(Guid deviceInterfaceClass)
        {
            int resultSize;

            // The query runs in two steps: first the list size, then the list itself into a buffer
            // of that size. The PRESENT flag applies to both calls.
            var retVal = NativeMethods.CM_Get_Device_Interface_List_Size(out resultSize, ref deviceInterfaceClass, null, CM_GET_DEVICE_INTERFACE_LIST.PRESENT);
            if(retVal != CR.SUCCESS)
            {
                Trace.TraceError("CM_Get_Device_Interface_List_Size() error: {0}.", retVal);
                throw new DevicesException(retVal);
            }

            var buffer = Marshal.AllocHGlobal(resultSize * 2);          // The resultSize is measured in characters, so must be double to get to the number of bytes to be allocated.
            if (buffer == IntPtr.Zero)
            {
                throw new OutOfMemoryException();
            }

            try
            {
                // Any non-SUCCESS result throws, and the finally block still frees the buffer.
                retVal = NativeMethods.CM_Get_Device_Interface_List(ref deviceInterfaceClass, null, buffer, resultSize, CM_GET_DEVICE_INTERFACE_LIST.PRESENT);
                if (retVal != CR.SUCCESS)
                {
                    Trace.TraceError("CM_Get_Device_Interface_List() error: {0}.", retVal);
                    throw new DevicesException(retVal);
                }

                var stringBuffers = StringList.ToArray(buffer);
                // Select is deferred and runs after the finally block has freed buffer. It reads
                // only the elements of stringBuffers, and every enumeration creates new
                // DeviceInterface objects.
                return stringBuffers.Select(instanceID => new DeviceInterface(instanceID));
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
                buffer = IntPtr.Zero;
            }
        }
    }
}
