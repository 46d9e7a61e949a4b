/*
 * Lists and looks up device interface classes, wrapping each class Guid as a DeviceInterfaceClass.
 */
using System;
using System.Collections.Generic;
using IXDEFEN.Devices.Native;

namespace IXDEFEN.Devices
{
    public class LocalDeviceInterfaceClassProvider : IDeviceInterfaceClassProvider
    {
        public IEnumerable<IDeviceInterfaceClass> GetAll()
        {
            var interfaceClasses = new List<IDeviceInterfaceClass>();
            int classIndex = 0;

            // Indices start at 0, and the loop ends at the first result other than SUCCESS.
            while(NativeMethods.CM_Enumerate_Classes(classIndex++, out var classGuid, CM_ENUMERATE_CLASSES.INTERFACE) == CR.SUCCESS)
            {
                interfaceClasses.Add(DeviceInterfaceClass.FromClassGuid(classGuid));
            }

            // Returns an eagerly built array, so the native calls happen once per GetAll call and
            // callers get a fixed snapshot.
            return interfaceClasses.ToArray();
        }

        public bool TryGet(Guid deviceInterfaceClassGuid, out IDeviceInterfaceClass result)
        {
            var deviceInterfaceClass = DeviceInterfaceClass.FromClassGuid(deviceInterfaceClassGuid);
            if (deviceInterfaceClass != null)
            {
                result = deviceInterfaceClass;
                return true;
            }

            result = null;
            return false;
        }
    }
}
