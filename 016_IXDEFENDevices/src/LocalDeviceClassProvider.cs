/*
 * Lists and looks up installer device classes, wrapping each class Guid from the native enumerator
 * as a DeviceClass.
 */
using System;
using System.Collections.Generic;
using IXDEFEN.Devices.Native;

namespace IXDEFEN.Devices
{
    public class LocalDeviceClassProvider : IDeviceClassProvider
    {
        public IEnumerable<IDeviceClass> GetAll()
        {
            int index = 0;
            // The sequence is lazy: the post-increment asks for index 0, 1, 2 and so on, and the
            // first non-SUCCESS result ends it. Each new enumeration repeats the native calls.
            while(NativeMethods.CM_Enumerate_Classes(index++, out var deviceClassGuid, CM_ENUMERATE_CLASSES.INSTALLER) == CR.SUCCESS)
            {
                yield return DeviceClass.FromClassGuid(deviceClassGuid);
            }
        }

        public bool TryGet(Guid deviceClassGuid, out IDeviceClass result)
        {
            var deviceClass = DeviceClass.FromClassGuid(deviceClassGuid);
            if(deviceClass != null)
            {
                result = deviceClass;
                return true;
            }

            result = null;
            return false;
        }
    }
}
