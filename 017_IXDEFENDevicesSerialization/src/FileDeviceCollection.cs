/*
 * Exposes the provider's top-level "Devices" element as a device collection. The root device is
 * the first "Device" child, fixed at construction. Class queries walk the whole nested device
 * tree, while GetAll and TryGet throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace IXDEFEN.Devices.Serialization
{
    class FileDeviceCollection : IDeviceCollection
    {
        private readonly XElement _devicesElement;

        public FileDeviceCollection(XElement devicesElement)
        {
            _devicesElement = devicesElement;

            RootDevice = new FileDevice(devicesElement.Element(devicesElement.GetDefaultNamespace() + "Device"));
        }

        public IDevice RootDevice { get; }

        public IEnumerable<IDevice> GetAll()
        {
            throw new NotImplementedException();
        }

        public IEnumerable<IDevice> GetMembersOfClass(Guid deviceClass)
        {
            // Self is the "Devices" element, so it never matches the "Device" name. Each match at
            // any depth is wrapped and its class looked up, and devices with no resolvable class
            // drop out because comparing with a null Guid? is false.
            return _devicesElement.DescendantsAndSelf(_devicesElement.GetDefaultNamespace() + "Device")
                             .Select(e => new FileDevice(e))
                             .Where(d => deviceClass.Equals(d.Class?.ClassGuid));
        }

        public bool TryGet(string instanceID, out IDevice result)
        {
            throw new NotImplementedException();
        }
    }
}
