/*
 * Presents one "Device" XML element as a device, reading its properties from the element's
 * "Properties" child through FileProperties. Parent and children are found by walking the XML
 * tree, where a device's children sit inside a nested "Devices" wrapper element. The device class
 * is found by matching the ClassGuid property against the "Class" entries under the document
 * root's "Classes" element. Every navigation returns fresh wrapper objects over the same shared
 * in-memory document, and the action methods throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace IXDEFEN.Devices.Serialization
{
    class FileDevice : DeviceBase
    {
        private readonly XElement _element;
        private IDeviceClass _class;

        public FileDevice(XElement element)
        {
            _element = element;
            Properties = new FileProperties(_element.Element(_element.GetDefaultNamespace() + "Properties"));
        }

        public override string FriendlyName
        {
            get
            {
                // Only the root device has no Parent, and FileDeviceProvider adds the
                // file-location property to that root, so a loaded file's top device is named
                // after this machine.
                if (Parent == null && Properties.TryGetValue(PropertyKeys.DEVPKEY_IXDEFEN_SerializedDevicesFileLocation, out string filePath))
                    return Environment.MachineName;

                return base.FriendlyName;
            }
        }

        public override string InstanceID => Properties.GetValue<string>(PropertyKeys.DEVPKEY_Device_InstanceId);

        public override IDeviceClass Class
        {
            get
            {
                // The class is cached only once it has been found, so a class GUID with no
                // matching Class element is searched for again on every call.
                if (_class == null && Properties.TryGetValue(PropertyKeys.DEVPKEY_Device_ClassGuid, out Guid classGuid))
                {
                    // The comparison is an exact string match against the braced GUID form, which
                    // is how FileDeviceWriter writes the ClassGuid attribute, e.g.
                    // "{4d36e967-e325-11ce-bfc1-08002be10318}".
                    XElement classElement = _element.Document.Root
                                            .Element(_element.GetDefaultNamespace() + "Classes")
                                            .Elements(_element.GetDefaultNamespace() + "Class")
                                            .Where(e => e.Attribute("ClassGuid").Value == classGuid.ToString("B"))
                                            .FirstOrDefault();
                    if (classElement != null)
                        _class = new FileDeviceClass(classElement);
                }

                return _class;
            }
        }

        public override IDevice Parent
        {
            get
            {
                XElement parent = _element.Parent;
                // The parent is reached through the "Devices" wrapper, so a device directly under
                // the provider's top "Devices" element finds no "Device" above it and returns
                // null.
                if (parent.Name.LocalName != "Devices")
                    return null;

                parent = parent.Parent;
                if (parent.Name.LocalName != "Device")
                    return null;

                return new FileDevice(parent);
            }
        }

        public override IEnumerable<IDevice> Children
        {
            get
            {
                XElement childrenElement = _element.Element(_element.GetDefaultNamespace() + "Devices");
                if (childrenElement == null)
                    return Enumerable.Empty<IDevice>();

                // The query is lazy, so each enumeration creates new FileDevice wrappers. Equality
                // between two wrappers is never checked by this class.
                return childrenElement.Elements(_element.GetDefaultNamespace() + "Device").Select(e => new FileDevice(e));
            }
        }

        public override IProperties Properties { get; }

        public override void QueryAndRemoveSubtree()
        {
            throw new NotSupportedException();
        }

        public override void RequestEject()
        {
            throw new NotSupportedException();
        }

        public override bool TryGetInterface(Guid interfaceClass, out IDeviceInterface result)
        {
            throw new NotSupportedException();
        }
    }
}
