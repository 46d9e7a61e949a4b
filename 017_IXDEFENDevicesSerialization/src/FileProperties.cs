/*
 * Serves a "Properties" XML element as a read-only property set, with each "Property" child
 * holding one value. Nothing is cached: every lookup scans the children again and parses the text
 * according to the element's Type attribute. Keys are matched by their "{category:B},{id}" text,
 * so the format must stay in step with FileDeviceWriter and FileDeviceProvider. SetValue throws
 * NotSupportedException.
 */
using IXDEFEN.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace IXDEFEN.Devices.Serialization
{
    class FileProperties : IProperties
    {
        private readonly XElement _element;

        public FileProperties(XElement element)
        {
            _element = element;
        }

        /// <summary>
        /// A missing key makes GetValue throw KeyNotFoundException instead of returning null.
        /// </summary>
        public object this[PropertyKey key] => GetValue(key);
        
        // converts the value of a property node to a .NET value
        private object PropertyValue(XElement propertyElement)
        {
            // Lowercasing lets .NET type names written by FileDeviceWriter, such as "UInt32",
            // "Boolean" or "Byte[]", match these cases.
            string type = propertyElement.Attribute("Type").Value.ToLower();

            switch (type)
            {
                case "string": return propertyElement.Value;
                case "guid": return Guid.Parse(propertyElement.Value);

                // Invariant culture matches the writer, so "1.5" is parsed the same on every
                // machine locale.
                case "double": return double.Parse(propertyElement.Value, CultureInfo.InvariantCulture);

                case "sbyte": return sbyte.Parse(propertyElement.Value, CultureInfo.InvariantCulture);
                case "byte": return byte.Parse(propertyElement.Value, CultureInfo.InvariantCulture);

                case "uint16": return ushort.Parse(propertyElement.Value, CultureInfo.InvariantCulture);
                case "int16": return short.Parse(propertyElement.Value, CultureInfo.InvariantCulture);

                case "uint32": return uint.Parse(propertyElement.Value, CultureInfo.InvariantCulture);
                case "int32": return int.Parse(propertyElement.Value, CultureInfo.InvariantCulture);

                case "uint64": return ulong.Parse(propertyElement.Value, CultureInfo.InvariantCulture);
                case "int64": return long.Parse(propertyElement.Value, CultureInfo.InvariantCulture);

                // bool.Parse accepts the "True" and "False" text that the writer produces with
                // bool.ToString().
                case "boolean": return bool.Parse(propertyElement.Value);
                // RoundtripKind keeps the Kind written by the "o" format, e.g. a trailing "Z" is
                // read back as a UTC DateTime.
                case "datetime": return DateTime.Parse(propertyElement.Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);

                case "byte[]": return ParseByteArray(propertyElement.Value);

                case "string[]":
                    {
                        // The Value children are looked up in the Properties element's default
                        // namespace, which is the same namespace for files written by
                        // FileDeviceWriter.
                        var childElements = propertyElement.Elements(_element.GetDefaultNamespace() + "Value");
                        return childElements.Select(valueElement => valueElement.Value).ToArray();
                    }

                default:
                    // This exception passes out through TryGetValue, the indexer, Values and
                    // enumeration, so one unrecognised Type stops any full read of the set.
                    throw new NotImplementedException();
            }
        }

        private byte[] ParseByteArray(string stringValue)
        {
            // Two hex characters make one byte, e.g. "0aff" has length 4 and gives [0x0A, 0xFF].
            // An empty string gives an empty array, and with an odd length the last Substring
            // throws.
            byte[] arrayValue = new byte[stringValue.Length / 2];
            for (int n = 0; n < stringValue.Length; n += 2)
                arrayValue[n / 2] = byte.Parse(stringValue.Substring(n, 2), System.Globalization.NumberStyles.HexNumber);
            return arrayValue;
        }

        private object GetValue(PropertyKey key)
        {
            if (!TryGetValue(key, out object result))
                throw new KeyNotFoundException();

            return result;
        }

        /// <summary>
        /// The list is built again on each access, so Count and ContainsKey each re-scan the
        /// element.
        /// </summary>
        public IEnumerable<PropertyKey> Keys =>
            _element.Elements(_element.GetDefaultNamespace() + "Property")
                    .Select(propertyElement => PropertyKey.Parse(propertyElement.Attribute("Key").Value))
                    .ToList();

        /// <summary>
        /// Values and GetEnumerator are lazy. Each key then triggers another scan in TryGetValue,
        /// so reading everything costs about n² element checks for n properties.
        /// </summary>
        public IEnumerable<object> Values => Keys.Select(key => GetValue(key));

        public int Count => Keys.Count();

        public bool ContainsKey(PropertyKey key)
        {
            return Keys.Contains(key);
        }

        public IEnumerator<KeyValuePair<PropertyKey, object>> GetEnumerator()
        {
            return Keys.Select(key => new KeyValuePair<PropertyKey, object>(key, GetValue(key))).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void SetValue(PropertyKey key, object value)
        {
            throw new NotSupportedException();
        }

        public bool TryGetValue(PropertyKey key, out object value)
        {
            // A key matches only when its text is identical to this braced, lowercase GUID form
            // followed by the ID.
            var attributeKey = $"{key.Category:B},{key.ID}";
            XElement propertyElement = _element.Elements(_element.GetDefaultNamespace() + "Property")
                                               .FirstOrDefault(el => el.Attribute("Key").Value == attributeKey);
            if (propertyElement == null)
            {
                value = null;
                return false;
            }

            value = PropertyValue(propertyElement);
            return true;
        }
    }
}
