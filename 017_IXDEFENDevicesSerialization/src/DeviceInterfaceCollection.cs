/*
 * Presents a device interface collection that is always empty: class queries yield no members, and
 * lookups by instance ID fail with a null result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXDEFEN.Devices.Serialization
{
    class DeviceInterfaceCollection : IDeviceInterfaceCollection
    {
        public IEnumerable<IDeviceInterface> GetMembersOfClass(Guid interfaceClass)
        {
            return Enumerable.Empty<IDeviceInterface>();
        }

        public bool TryGet(string instanceID, out IDeviceInterface result)
        {
            result = null;
            return false;
        }
    }
}
