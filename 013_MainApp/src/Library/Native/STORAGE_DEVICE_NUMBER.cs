/*
 * The marshalling layout for the storage device-number IOCTL result, which FromDeviceFile fills
 * from an already open device handle.
 */
using IXDEFEN.NativeIO;

namespace MainApp.Library.Native
{
    struct STORAGE_DEVICE_NUMBER
    {
        /// <summary>
        /// Field order and types must match the native structure, because the IOCTL output is
        /// marshalled straight into it.
        /// </summary>
        internal FILE_DEVICE DeviceType;
        internal int DeviceNumber;
        internal int PartitionNumber;

        internal static STORAGE_DEVICE_NUMBER FromDeviceFile(NativeFile deviceFile)
        {
            return deviceFile.DeviceIoControl<STORAGE_DEVICE_NUMBER>(Ioctl.StorageGetDeviceNumber);
        }
    }
}
