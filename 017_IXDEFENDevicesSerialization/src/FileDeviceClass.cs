/*
 * Presents one "Class" XML element as a device class. The constructor parses the ClassGuid
 * attribute once, so a missing or malformed attribute throws at that point. Equality and hashing
 * depend on ClassGuid alone.
 */
using System;
using System.Xml.Linq;

namespace IXDEFEN.Devices.Serialization
{
    class FileDeviceClass : DeviceClassBase
    {
        private readonly XElement _element;

        public FileDeviceClass(XElement element)
        {
            _element = element;
            ClassGuid = Guid.Parse(_element.Attribute("ClassGuid").Value);
            Properties = new FileProperties(_element.Element(_element.GetDefaultNamespace() + "Properties"));
        }

        public override Guid ClassGuid { get; }

        public override IProperties Properties { get; }

        public override string ToString()
        {
            return base.FriendlyName;
        }

        public override int GetHashCode()
        {
            return ClassGuid.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // A non-FileDeviceClass or null turns the argument into a null Guid?, which never
            // equals a Guid, so the result is false.
            return ClassGuid.Equals((obj as FileDeviceClass)?.ClassGuid);
        }
    }
}
