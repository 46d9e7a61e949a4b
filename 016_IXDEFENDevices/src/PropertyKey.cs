using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace IXDEFEN.Devices
{
    /// <summary>
    /// A device property key (DEVPROPKEY): a category GUID and a property ID within it. Laid out
    /// as the native structure, so it is passed to cfgmgr32 as is.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PropertyKey : IEquatable<PropertyKey>
    {
        public Guid Category;
        public uint ID;

        public PropertyKey(Guid category, uint id)
        {
            Category = category;
            ID = id;
        }

        public PropertyKey(uint a, ushort b, ushort c, byte d, byte e, byte f, byte g, byte h, byte i, byte j, byte k, uint id)
            : this(new Guid(a, b, c, d, e, f, g, h, i, j, k), id)
        {
        }

        /// <summary>
        /// Reads the "{category:B},{id}" form the serialized device files use.
        /// </summary>
        public static PropertyKey Parse(string value)
        {
            var separator = value.LastIndexOf(',');
            return new PropertyKey(Guid.Parse(value.Substring(0, separator)),
                uint.Parse(value.Substring(separator + 1), CultureInfo.InvariantCulture));
        }

        public bool Equals(PropertyKey other) => Category == other.Category && ID == other.ID;

        public override bool Equals(object obj) => obj is PropertyKey other && Equals(other);

        public override int GetHashCode() => Category.GetHashCode() ^ (int)ID;

        public static bool operator ==(PropertyKey left, PropertyKey right) => left.Equals(right);

        public static bool operator !=(PropertyKey left, PropertyKey right) => !left.Equals(right);

        public override string ToString() => $"{Category:B},{ID}";
    }
}
