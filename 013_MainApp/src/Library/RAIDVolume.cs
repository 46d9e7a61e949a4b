/*
 * Detects whether a mounted volume sits on a RAID device of two recognised kinds, and reports its
 * style and level. It opens the volume, gets its disk number from the storage device-number IOCTL,
 * opens the matching physical drive, and runs a standard device-property query into a fixed
 * buffer. The vendor and product ID strings decide the style, and the level is read from the same
 * buffer. Any other device gives null, and device or IOCTL errors propagate to the caller.
 */
using System;
using System.Runtime.InteropServices;

using MainApp.Library.Native;

using IXDEFEN.NativeIO;

namespace MainApp.Library
{
    internal static class RAIDVolume
    {
        /// <summary>
        /// Built from the mass-storage device type, function 0x500, buffered method and any access,
        /// which together form the storage query-property control code.
        /// </summary>
        static readonly int IOCTL_STORAGE_QUERY_PROPERTY = Ioctl.CTL_CODE(FILE_DEVICE.MASS_STORAGE, 0x500, METHOD.BUFFERED, FILE.ANY_ACCESS);

        internal static RAID_VOLUME? TryGetRaidVolume(string mountPoint)
        {
            // Trailing backslashes are trimmed to form the volume device path; for example, "E:\"
            // becomes "\\.\E:".
            using (var file = NativeFile.OpenDevice($@"\\.\{mountPoint.TrimEnd('\\')}"))
            {
                var deviceNumber = STORAGE_DEVICE_NUMBER.FromDeviceFile(file);
                // Only DeviceNumber is used and the partition number is ignored, so the query
                // targets the whole disk.
                using (var physicalDrive = NativeFile.OpenDevice($@"\\.\PhysicalDrive{deviceNumber.DeviceNumber}"))
                {
                    var query = new STORAGE_PROPERTY_QUERY()
                    {
                        PropertyId = STORAGE_PROPERTY_ID.StorageDeviceProperty,
                        QueryType = STORAGE_QUERY_TYPE.PropertyStandardQuery
                    };
                    using (var queryPtr = HGlobal.Alloc(Marshal.SizeOf(typeof(STORAGE_PROPERTY_QUERY))))
                    {
                        Marshal.StructureToPtr(query, queryPtr.Handle, false);

                        // The 1024 bytes must hold the descriptor and its strings, because no size
                        // probe is made here, unlike in StorageDevice.
                        using (var outputPtr = HGlobal.Alloc(1024))
                        {
                            physicalDrive.DeviceIoControl(IOCTL_STORAGE_QUERY_PROPERTY, queryPtr, outputPtr);

                            var desc = Marshal.PtrToStructure<STORAGE_DEVICE_DESCRIPTOR>(outputPtr.Handle);

                            string vendor = null, product = null;
                            // An offset of 0 means the string is absent. Otherwise it is a byte
                            // offset from the start of the buffer to an ANSI string.
                            if (desc.VendorIdOffset != 0)
                            {
                                vendor = Marshal.PtrToStringAnsi(outputPtr.Handle + (int)desc.VendorIdOffset).Trim();
                            }
                            if (desc.ProductIdOffset != 0)
                            {
                                product = Marshal.PtrToStringAnsi(outputPtr.Handle + (int)desc.ProductIdOffset).Trim();
                            }
                            // Both checks need an exact vendor match plus a product prefix, and
                            // the null tests keep StartsWith from running on a missing string.
                            bool isSoftRAID = vendor != null && vendor == "IXDEFEN" && product != null && product.StartsWith("SoftRAID");
                            bool isAppRAID = vendor != null && vendor == "IXDEFEN" && product != null && product.StartsWith("ApplRAID");
                            
                            if (isSoftRAID)
                            {
                                // The RAID level comes from reading the start of the same buffer
                                // as the extended descriptor layout.
                                var props = Marshal.PtrToStructure<SOFTRAID_DEVICE_DESCRIPTOR>(outputPtr.Handle);
                                return new RAID_VOLUME
                                {
                                    Style = RAID_STYLE.SoftRAID,
                                    Level = props.Properties.RaidLevel
                                };
                            }
                            if (isAppRAID)
                            {
                                var props = Marshal.PtrToStructure<SOFTRAID_DEVICE_DESCRIPTOR>(outputPtr.Handle);
                                return new RAID_VOLUME
                                {
                                    Style = RAID_STYLE.AppleRAID,
                                    Level = props.Properties.RaidLevel
                                };
                            }

                            // A null result means a non-RAID device; errors are reported by
                            // exceptions, not by null.
                            return null;
                        }
                    }
                }
            }
        }
    }
}
