/*
 * Queries a storage device's standard device-property descriptor with a two-pass IOCTL. The first
 * call uses a header-sized buffer to learn the full descriptor size, and the second call uses a
 * buffer of exactly that size. QueryProperty hands the filled unmanaged buffer to its caller.
 * GetDeviceDescriptor copies the fixed part of the descriptor out of that buffer and frees it.
 */
using System.Runtime.InteropServices;
using MainApp.Library.Native;
using IXDEFEN.NativeIO;

namespace MainApp.Library.Native
{
    internal static class StorageDevice
    {
        public static STORAGE_DEVICE_DESCRIPTOR GetDeviceDescriptor(string FilePath)
        {
            using (var descriptorPtr = QueryProperty(FilePath, STORAGE_PROPERTY_ID.StorageDeviceProperty))
            {
                // Only the fixed-size structure is copied out. Any strings stored at offsets past
                // it are gone once the buffer is disposed.
                return descriptorPtr.PtrToStructure<STORAGE_DEVICE_DESCRIPTOR>(0);
            }
        }

        static HGlobal QueryProperty(string FilePath, STORAGE_PROPERTY_ID storagePropertyID)
        {
            using (var deviceFile = NativeFile.OpenDevice(FilePath))
            using (var queryPtr = HGlobal.Alloc(Marshal.SizeOf(typeof(STORAGE_PROPERTY_QUERY))))
            {
                var query = new STORAGE_PROPERTY_QUERY()
                {
                    PropertyId = storagePropertyID,
                    QueryType = STORAGE_QUERY_TYPE.PropertyStandardQuery
                };
                queryPtr.StructureToPtr(query, 0);

                int outputBufferSize;
                // The first call only needs the header's Size field, which reports how many bytes
                // the whole descriptor, including its variable-length data, occupies.
                using (var outputHeaderPtr = HGlobal.Alloc(Marshal.SizeOf(typeof(STORAGE_DESCRIPTOR_HEADER))))
                {
                    deviceFile.DeviceIoControl(Ioctl.StorageQueryProperty,
                        queryPtr,
                        outputHeaderPtr);

                    var desc = outputHeaderPtr.PtrToStructure<STORAGE_DESCRIPTOR_HEADER>(0);
                    outputBufferSize = (int)desc.Size;
                }

                // This buffer is not in a using block on purpose. On success it is returned and
                // the caller must dispose it; on failure it is freed before the exception is
                // rethrown.
                var outputPtr = HGlobal.Alloc(outputBufferSize);
                try
                {
                    deviceFile.DeviceIoControl(Ioctl.StorageQueryProperty,
                        queryPtr,
                        outputPtr);

                    return outputPtr;
                }
                catch
                {
                    outputPtr.Dispose();
                    throw;
                }
            }
        }
    }
}
