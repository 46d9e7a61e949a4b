/*
 * Exposes the "Classes" XML element as a device class collection. Every GetAll call builds new
 * FileDeviceClass objects by re-enumerating the element's "Class" children. TryGet works on top of
 * GetAll, and the Disk and Get members throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace IXDEFEN.Devices.Serialization
{
    class FileDeviceClassesCollection : IDeviceClassCollection
    {
        private readonly XElement _classesElement;

        public FileDeviceClassesCollection(XElement classesElement)
        {
            _classesElement = classesElement;
        }

        public IDeviceClass Disk => throw new NotImplementedException();

        public IDeviceClass Get(Guid deviceClassGuid)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<IDeviceClass> GetAll()
        {
            return _classesElement.Elements(_classesElement.GetDefaultNamespace() + "Class")
                       .Select(classElement => new FileDeviceClass(classElement));
        }

        public bool TryGet(Guid deviceClassGuid, out IDeviceClass result)
        {
            // This is a linear scan: the first class with that GUID wins, and when none is found
            // the result is null and the method returns false.
            result = GetAll().Where(deviceClass => deviceClass.ClassGuid == deviceClassGuid).FirstOrDefault();
            return result != null;
        }
    }
}
