using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using IXDEFEN.Devices.Native;

namespace IXDEFEN.Devices
{
    internal delegate CR GetPropertyKeysCallback(PropertyKey[] keys, ref int count);

    internal delegate CR GetPropertyValueCallback(PropertyKey key, IntPtr value, ref int size, out DEVPROP_TYPE type);

    internal delegate CR SetPropertyValueCallback(PropertyKey key, DEVPROP_TYPE type, IntPtr value, int size);

    /// <summary>
    /// The properties of a devnode, class or interface, read through the given cfgmgr32 calls and
    /// converted from their DEVPROP_TYPE to .NET values.
    /// </summary>
    internal class Properties : IProperties
    {
        private readonly GetPropertyKeysCallback _getKeys;
        private readonly GetPropertyValueCallback _getValue;
        private readonly SetPropertyValueCallback _setValue;

        public Properties(GetPropertyKeysCallback getKeys, GetPropertyValueCallback getValue, SetPropertyValueCallback setValue)
        {
            _getKeys = getKeys;
            _getValue = getValue;
            _setValue = setValue;
        }

        public IEnumerable<PropertyKey> Keys
        {
            get
            {
                var count = 0;
                // A null array with a zero count asks only for the count; BUFFER_SMALL comes back
                // with the needed count.
                var result = _getKeys(null, ref count);

                // The count can grow between the sizing call and the read, so size again.
                while (result == CR.BUFFER_SMALL)
                {
                    var keys = new PropertyKey[count];
                    result = _getKeys(keys, ref count);
                    // The filled count may be smaller than the array, so only the filled keys are
                    // kept.
                    if (result == CR.SUCCESS)
                        return keys.Take(count).ToArray();
                }

                // Any other status is an error.
                if (result != CR.SUCCESS)
                    throw new DevicesException(result);

                // Success on the sizing call means the object has no keys.
                return Array.Empty<PropertyKey>();
            }
        }

        /// <summary>
        /// Keys whose value cannot be read are skipped, as in enumeration.
        /// </summary>
        public IEnumerable<object> Values => this.Select(pair => pair.Value);

        /// <summary>
        /// Every read of Count lists the keys from the system again.
        /// </summary>
        public int Count => Keys.Count();

        public object this[PropertyKey key] => TryGetValue(key, out var value) ? value : throw new KeyNotFoundException();

        public bool ContainsKey(PropertyKey key) => TryGetValue(key, out _);

        public bool TryGetValue(PropertyKey key, out object value)
        {
            var size = 0;
            // A zero size with no buffer asks for the size and type only.
            var result = _getValue(key, IntPtr.Zero, ref size, out var type);

            // Retried with the new size while the value keeps growing between calls.
            while (result == CR.BUFFER_SMALL)
            {
                // A new buffer each pass, freed even when conversion throws.
                var buffer = Marshal.AllocHGlobal(size);
                try
                {
                    result = _getValue(key, buffer, ref size, out type);
                    if (result == CR.SUCCESS)
                    {
                        // Converted before the finally frees the buffer, since the result must not
                        // point into it.
                        value = FromNative(type, buffer, size);
                        return true;
                    }
                }
                finally
                {
                    Marshal.FreeHGlobal(buffer);
                }
            }

            if (result == CR.SUCCESS)
            {
                // Types without data (EMPTY, NULL) need no buffer.
                value = null;
                return true;
            }

            // A device or interface that does not exist has no value either.
            if (result == CR.NO_SUCH_VALUE || result == CR.NO_SUCH_DEVNODE || result == CR.NO_SUCH_DEVICE_INTERFACE)
            {
                value = null;
                return false;
            }

            // Other statuses, such as ACCESS_DENIED, throw rather than reading as absent.
            throw new DevicesException(result);
        }

        public void SetValue(PropertyKey key, object value)
        {
            var (type, bytes) = ToNative(value);
            // The native call gets a copy in unmanaged memory, freed whatever the result.
            var buffer = Marshal.AllocHGlobal(bytes.Length);
            try
            {
                Marshal.Copy(bytes, 0, buffer, bytes.Length);
                var result = _setValue(key, type, buffer, bytes.Length);
                if (result != CR.SUCCESS)
                    throw new DevicesException(result);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        public IEnumerator<KeyValuePair<PropertyKey, object>> GetEnumerator()
        {
            // A key that disappears between listing and reading is skipped.
            foreach (var key in Keys)
                if (TryGetValue(key, out var value))
                    yield return new KeyValuePair<PropertyKey, object>(key, value);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private static object FromNative(DEVPROP_TYPE type, IntPtr buffer, int size)
        {
            switch (type)
            {
                // Signed and unsigned types of one width read the same bytes; the cast only
                // reinterprets them.
                case DEVPROP_TYPE.SBYTE: return (sbyte)Marshal.ReadByte(buffer);
                case DEVPROP_TYPE.BYTE: return Marshal.ReadByte(buffer);
                case DEVPROP_TYPE.INT16: return Marshal.ReadInt16(buffer);
                case DEVPROP_TYPE.UINT16: return (ushort)Marshal.ReadInt16(buffer);
                case DEVPROP_TYPE.INT32:
                case DEVPROP_TYPE.ERROR:
                case DEVPROP_TYPE.NTSTATUS: return Marshal.ReadInt32(buffer);
                case DEVPROP_TYPE.UINT32:
                // A DEVPROPTYPE value is itself a 32-bit unsigned number.
                case DEVPROP_TYPE.DEVPROPTYPE: return (uint)Marshal.ReadInt32(buffer);
                case DEVPROP_TYPE.INT64: return Marshal.ReadInt64(buffer);
                case DEVPROP_TYPE.UINT64: return (ulong)Marshal.ReadInt64(buffer);
                case DEVPROP_TYPE.FLOAT: return Marshal.PtrToStructure<float>(buffer);
                case DEVPROP_TYPE.DOUBLE: return Marshal.PtrToStructure<double>(buffer);
                // DATE is an OLE automation date stored as a double.
                case DEVPROP_TYPE.DATE: return DateTime.FromOADate(Marshal.PtrToStructure<double>(buffer));
                // FILETIME values are read as UTC.
                case DEVPROP_TYPE.FILETIME: return DateTime.FromFileTimeUtc(Marshal.ReadInt64(buffer));
                case DEVPROP_TYPE.GUID: return Marshal.PtrToStructure<Guid>(buffer);
                case DEVPROP_TYPE.DEVPROPKEY: return Marshal.PtrToStructure<PropertyKey>(buffer);
                // DEVPROP_TRUE is -1, DEVPROP_FALSE 0.
                case DEVPROP_TYPE.BOOLEAN: return Marshal.ReadByte(buffer) != 0;
                case DEVPROP_TYPE.STRING:
                case DEVPROP_TYPE.STRING_INDIRECT:
                // Reads up to the first NUL; size is not used.
                case DEVPROP_TYPE.SECURITY_DESCRIPTOR_STRING: return Marshal.PtrToStringUni(buffer);
                // Multi-string: NUL-separated strings ending in an extra NUL.
                case DEVPROP_TYPE.STRING_LIST: return StringList.ToArray(buffer);
                default:
                    // BINARY, security descriptors and other arrays are handed over as raw bytes.
                    var bytes = new byte[size];
                    Marshal.Copy(buffer, bytes, 0, size);
                    return bytes;
            }
        }

        private static (DEVPROP_TYPE, byte[]) ToNative(object value)
        {
            switch (value)
            {
                // Written with its terminating NUL, which counts in the size: "ab" becomes 6
                // bytes.
                case string s: return (DEVPROP_TYPE.STRING, System.Text.Encoding.Unicode.GetBytes(s + "\0"));
                // Each string ends in NUL and the list in one more: { "a", "b" } becomes
                // "a\0b\0\0", 10 bytes.
                case string[] list: return (DEVPROP_TYPE.STRING_LIST, System.Text.Encoding.Unicode.GetBytes(string.Concat(list.Select(s => s + "\0")) + "\0"));
                case Guid g: return (DEVPROP_TYPE.GUID, g.ToByteArray());
                // True is written as 0xFF, matching DEVPROP_TRUE.
                case bool b: return (DEVPROP_TYPE.BOOLEAN, new[] { b ? (byte)0xFF : (byte)0 });
                case byte b: return (DEVPROP_TYPE.BYTE, new[] { b });
                case int i: return (DEVPROP_TYPE.INT32, BitConverter.GetBytes(i));
                case uint u: return (DEVPROP_TYPE.UINT32, BitConverter.GetBytes(u));
                case long l: return (DEVPROP_TYPE.INT64, BitConverter.GetBytes(l));
                case ulong u: return (DEVPROP_TYPE.UINT64, BitConverter.GetBytes(u));
                // Stored as a UTC FILETIME, the form FromNative reads back.
                case DateTime d: return (DEVPROP_TYPE.FILETIME, BitConverter.GetBytes(d.ToFileTimeUtc()));
                case byte[] bytes: return (DEVPROP_TYPE.BINARY, bytes);
                // Null and any other type throw NotSupportedException.
                default: throw new NotSupportedException(value?.GetType().Name);
            }
        }
    }

    /// <summary>
    /// The properties of one devnode.
    /// </summary>
    internal class DeviceProperties : Properties
    {
        public DeviceProperties(IntPtr devNode, GetPropertyKeysCallback getKeys, GetPropertyValueCallback getValue, SetPropertyValueCallback setValue)
            : base(getKeys, getValue, setValue)
        {
            DevNode = devNode;
        }

        /// <summary>
        /// The devnode handle these properties belong to.
        /// </summary>
        public IntPtr DevNode { get; }
    }
}
