/*
 * Writes a device provider's classes and device tree to a gzip-compressed XML file in the layout
 * that FileDeviceProvider reads back. The root "Devices" element holds a "Classes" section and
 * then a "Devices" section containing the nested device tree, starting at the root device. Each
 * property becomes a "Property" element with a "{guid},{id}" Key, a Type taken from the value's
 * .NET type name, and text formatted per type. The reader parses these types back, using invariant
 * culture for the numeric ones. Classes with no member devices are left out.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;

namespace IXDEFEN.Devices.Serialization
{
    public static class FileDeviceWriter
    {
        private const string _namespace = "http://schemas.zenvatra.io/deviceexplorer/2021-04-04";

        public static void Write(IDeviceProvider deviceProvider, string filePath)
        {
            var writeSettings = new XmlWriterSettings
            {
                Indent = true,
                NewLineHandling = NewLineHandling.Entitize
            };

            // The usings dispose in reverse order: the XmlWriter flushes into the gzip stream, the
            // gzip stream finishes compressing, and then the file is closed.
            using (var stream = File.Create(filePath))
            using (var zipStream = new GZipStream(stream, CompressionMode.Compress))
            using (var writer = XmlWriter.Create(zipStream, writeSettings))
            {
                // Only the root names the namespace. Later elements written without one take the
                // in-scope default, which is what the reader's GetDefaultNamespace() lookups
                // expect.
                writer.WriteStartElement("Devices", _namespace);
                {
                    writer.WriteAttributeString("Version", "2021-03-18");

                    writer.WriteStartElement("Classes");
                    WriteClasses(writer, deviceProvider, deviceProvider.DeviceClasses.GetAll());
                    // WriteFullEndElement keeps an empty section as an explicit start and end tag
                    // rather than a self-closing tag.
                    writer.WriteFullEndElement();

                    writer.WriteStartElement("Devices");
                    WriteDevice(writer, deviceProvider.Devices.RootDevice);
                    writer.WriteFullEndElement();
                }
                writer.WriteFullEndElement();

                writer.Flush();
            }
        }

        /// <summary>
        /// These keys are never written. A FileDevice takes its parent and children from XML
        /// nesting instead, which WriteDevice and WriteChildren produce.
        /// </summary>
        private static readonly PropertyKey[] _nonSerializableProperties = new[]
        {
            PropertyKeys.DEVPKEY_Device_Parent,
            PropertyKeys.DEVPKEY_Device_Siblings,
            PropertyKeys.DEVPKEY_Device_Children,
            // add properties here that do not easily serialize
        };

        private static void WriteClasses(XmlWriter writer, IDeviceProvider deviceProvider, IEnumerable<IDeviceClass> deviceClasses)
        {
            foreach (var deviceClass in deviceClasses)
                WriteClass(writer, deviceProvider, deviceClass);
        }

        private static void WriteClass(XmlWriter writer, IDeviceProvider deviceProvider, IDeviceClass deviceClass)
        {
            // Skip the device class if there are no instances of it
            if (!deviceProvider.Devices.GetMembersOfClass(deviceClass.ClassGuid).Any())
                return;
            
            writer.WriteStartElement("Class");
            writer.WriteAttributeString("ClassGuid", deviceClass.ClassGuid.ToString("B"));
            WriteProperties(writer, deviceClass.Properties);
            writer.WriteFullEndElement();
        }

        private static void WriteProperties(XmlWriter writer, IProperties properties)
        {
            writer.WriteStartElement("Properties");
            foreach (var propertyKey in properties.Keys)
            {
                // A key whose value can't be read through TryGetValue is skipped without error.
                if (!_nonSerializableProperties.Contains(propertyKey) && properties.TryGetValue(propertyKey, out object value))
                {
                    WriteProperty(writer, propertyKey, value);
                }
            }
            writer.WriteFullEndElement();
        }

        private static void WriteDevice(XmlWriter writer, IDevice device)
        {
            writer.WriteStartElement("Device");
                WriteProperties(writer, device.Properties);
                WriteChildren(writer, device);
            // A Device element always has a Properties child, so it is never empty.
            writer.WriteEndElement();
        }
        private static void WriteChildren(XmlWriter writer, IDevice device)
        {
            // The ToList call makes the Children sequence run only once, for both the Any check
            // and the loop, and a device with no children gets no "Devices" wrapper.
            IEnumerable<IDevice> children = device.Children.ToList();
            if (children.Any())
            {
                writer.WriteStartElement("Devices");
                foreach (var child in children)
                    WriteDevice(writer, child);
                writer.WriteEndElement();
            }
        }

        private static void WriteValue(object value, XmlWriter writer)
        {
            // Types are matched exactly. The Type attribute holds GetType().Name, e.g. a ushort 5
            // gives Type "UInt16" and text "5", which FileProperties lowercases to "uint16" and
            // parses with ushort.Parse. Any type not listed falls to the final branch.
            if (value.GetType() == typeof(byte))
                writer.WriteString(((byte)value).ToString(CultureInfo.InvariantCulture));
            else if (value.GetType() == typeof(sbyte))
                writer.WriteString(((sbyte)value).ToString(CultureInfo.InvariantCulture));

            else if (value.GetType() == typeof(ushort))
                writer.WriteString(((ushort)value).ToString(CultureInfo.InvariantCulture));
            else if (value.GetType() == typeof(short))
                writer.WriteString(((short)value).ToString(CultureInfo.InvariantCulture));

            else if (value.GetType() == typeof(uint))
                writer.WriteString(((uint)value).ToString(CultureInfo.InvariantCulture));
            else if (value.GetType() == typeof(int))
                writer.WriteString(((int)value).ToString(CultureInfo.InvariantCulture));

            else if (value.GetType() == typeof(ulong))
                writer.WriteString(((ulong)value).ToString(CultureInfo.InvariantCulture));
            else if (value.GetType() == typeof(long))
                writer.WriteString(((long)value).ToString(CultureInfo.InvariantCulture));

            else if (value.GetType() == typeof(double))
                writer.WriteString(((double)value).ToString(CultureInfo.InvariantCulture));

            else if (value.GetType() == typeof(string))
                writer.WriteString((string)value);

            else if (value.GetType() == typeof(Guid))
                writer.WriteValue(((Guid)value).ToString("B"));

            else if (value.GetType() == typeof(bool))
                writer.WriteValue(((bool)value).ToString());

            else if (value.GetType() == typeof(DateTime))
                writer.WriteValue(((DateTime)value).ToString("o"));

            else if (value.GetType() == typeof(byte[]))
            {
                // Each byte becomes two lowercase hex digits with no separator, e.g. {0x0A, 0xFF}
                // gives "0aff", which FileProperties.ParseByteArray reads back in pairs.
                foreach (var byteValue in (byte[])value)
                    writer.WriteString(byteValue.ToString("x2"));
            }
            else if (value.GetType() == typeof(string[]))
            {
                // Each string goes into its own "Value" child, so an empty array writes no
                // children, and FileProperties reads it back as an empty array.
                foreach (var stringValue in (string[])value)
                {
                    writer.WriteStartElement("Value");
                    writer.WriteString(stringValue);
                    writer.WriteEndElement();
                }
            }
            else
            {
                writer.WriteStartElement("Value");
                writer.WriteString("(unknown data type $" + value.GetType().Name + ")");
                writer.WriteEndElement();
            }
        }

        private static void WriteProperty(XmlWriter writer, PropertyKey propertyKey, object propertyValue)
        {
            writer.WriteStartElement("Property");
                // The braced GUID plus the ID matches the key string that
                // FileProperties.TryGetValue searches for.
                writer.WriteAttributeString("Key", $"{propertyKey.Category:B},{propertyKey.ID}");
                writer.WriteAttributeString("Type", propertyValue.GetType().Name);
                WriteValue(propertyValue, writer);
            writer.WriteEndElement();
        }
    }
}
