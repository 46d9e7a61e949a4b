/*
 * Declares a large set of static, read-only property keys, each made from a category GUID and a
 * property number, so callers can name a device property through one field. Keys are built in two
 * ways. Some use an object initializer that copies a private Guid field into Category and sets ID
 * directly. Others use a private helper that passes eleven literal GUID components and a property
 * number to PropertyKey's twelve-argument constructor. All fields are set once during static
 * initialization in textual order, so an initializer-built key must come after the Guid field it
 * reads, while helper-built keys depend only on literals.
 */
using System;

namespace IXDEFEN.Devices
{
    /// <summary>
    /// The class is static, with field initializers and no static constructor, so the runtime runs
    /// every initializer from top to bottom no later than the first access to one of its fields.
    /// Reading any one key therefore builds all of them, including every private Guid field. A key
    /// is a pair of category and number, so many keys below share a number such as 1 or 2 and stay
    /// distinct because their categories differ.
    /// </summary>
    public static class PropertyKeys
    {
        /// <summary>
        /// Passes its twelve arguments straight through in the same order: a uint, two ushorts and
        /// eight bytes that make up the GUID, then the property number v. All call sites pass
        /// literals and no field of this class, so a key built this way does not depend on where it
        /// is declared. For example, DEVPKEY_Device_BusTypeGuid passes the same eleven components
        /// as fmid2 with v = 21.
        /// </summary>
        private static PropertyKey DEFINE_DEVPROPKEY(uint a, ushort b, ushort c, byte d, byte e, byte f, byte g, byte h, byte i, byte j, byte k, uint v)
        {
            return new PropertyKey(a, b, c, d, e, f, g, h, i, j, k, v);
        }

        /// <summary>
        /// Fixes the eleven GUID components once, so every PCI root bus key below differs only by
        /// the number it passes. DEVPKEY_PciRootBus_MSISupport, for example, calls it with v = 11.
        /// Because the components are literals inside the method rather than a static field,
        /// calling it during static initialization has no ordering constraint.
        /// </summary>
        private static PropertyKey DEFINE_PCI_ROOT_BUS_DEVPKEY(uint v)
        {
            return new PropertyKey(0xd817fc28, 0x793e, 0x4b9e, 0x99, 0x70, 0x46, 0x9d, 0x8b, 0xe6, 0x30, 0x73, v);
        }

        /// <summary>
        /// Works the same way as the root-bus helper but with its own fixed components, so PCI
        /// device keys and PCI root bus keys with the same v, such as 1 for DeviceType and
        /// SecondaryInterface, still form different pairs.
        /// </summary>
        private static PropertyKey DEFINE_PCI_DEVICE_DEVPKEY(uint v)
        {
            return new PropertyKey(0x3ab22e31, 0x8264, 0x4b4e, 0x9a, 0xf5, 0xa8, 0xd2, 0xd8, 0xe3, 0x3e, 0x62, v);
        }

        /// <summary>
        /// Built with System.Guid's (uint, ushort, ushort, eight bytes) constructor while static
        /// initialization runs. It is private and read only by the root-devices key that follows
        /// it.
        /// </summary>
        private static readonly Guid IXDEFEN_IxdefenDevice =
            new Guid(0x72E7EEF1, 0x8E46, 0x4AC2, 0xB2, 0x7B, 0xDB, 0xE1, 0x95, 0x14, 0xC4, 0x79);
        /// <summary>
        /// This must stay below IXDEFEN_IxdefenDevice. Static field initializers run from top to
        /// bottom, so a key declared above its Guid field would read the field's default value
        /// instead of the GUID.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_IXDEFEN_IxdefenDevice_RootDevices =
            new PropertyKey { Category = IXDEFEN_IxdefenDevice, ID = 1 };

        /// <summary>
        /// This project category is private and read by one key, like the one above. It must keep
        /// the same position relative to that key, for the reason the summary comment above already
        /// gives.
        /// </summary>
        private static readonly Guid IXDEFEN_SerializedDevices =
            new Guid(0x844276C4, 0x2923, 0x45D4, 0xA8, 0xC4, 0xC7, 0xC4, 0x6D, 0x77, 0x83, 0x4A);
        /// <summary>
        /// Uses ID 1, the same number as the root-devices key, but with a different category. IDs
        /// only have to be unique within one category.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_IXDEFEN_SerializedDevicesFileLocation =
            new PropertyKey { Category = IXDEFEN_SerializedDevices, ID = 1 };

        /// <summary>
        /// This category holds two keys, numbered 1 and 2. Like the other Guid fields, it has to
        /// stay above the keys that read it through their initializers.
        /// </summary>
        private static readonly Guid IXDEFEN_DiskPerformance =
            new Guid(0x135E5C62, 0xD30A, 0x4B78, 0xA3, 0x84, 0x4A, 0xD9, 0xAE, 0x59, 0x84, 0x8F); // {135E5C62-D30A-4B78-A384-4AD9AE59848F}
        /// <summary>
        /// The manual setting takes ID 1 and the automatic setting takes ID 2 under the same
        /// category. Only the number separates them, so swapping the two IDs would make each field
        /// name the other setting.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_IXDEFEN_DiskPerformance_ManualPerformanceSetting =
            new PropertyKey { Category = IXDEFEN_DiskPerformance, ID = 1 };
        /// <summary>
        /// Reads the same IXDEFEN_DiskPerformance field as the manual key, which is already set by
        /// the time this initializer runs.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_IXDEFEN_DiskPerformance_AutomaticPerformanceSetting =
            new PropertyKey { Category = IXDEFEN_DiskPerformance, ID = 2 };

        /// <summary>
        /// This category is read by DEVPKEY_NAME alone, with ID 10.
        /// </summary>
        private static readonly Guid fmid1 =
            new Guid(0xB725F130, 0x47EF, 0x101A, 0xA5, 0xF1, 0x02, 0x60, 0x8C, 0x9E, 0xEB, 0xAC);
        /// <summary>
        /// Copies fmid1 during static initialization, so it relies on fmid1 being declared above
        /// it.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_NAME =
            new PropertyKey { Category = fmid1, ID = 10 };





        /// <summary>
        /// This category is read by 23 initializer-built keys below, with IDs 2–4, 6, 9–20 and
        /// 30–36. The eleven helper-built keys with IDs 21–29, 37 and 38 pass the same eleven
        /// literal components instead of reading this field. Any edit to this GUID would therefore
        /// have to be repeated by hand in those eleven calls.
        /// </summary>
        private static readonly Guid fmid2 =
            new Guid(0xA45C254E, 0xDF1C, 0x4EFD, 0x80, 0x20, 0x67, 0xD1, 0x46, 0xA8, 0x50, 0xE0);
        /// <summary>
        /// IDs in this run are 2, 3, 4 and 6, then 9 through 20; no field here uses 1, 5, 7 or 8.
        /// Each of these keys copies fmid2 when it is initialized, so the whole run has to stay
        /// below that field.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_Device_DeviceDesc =
            new PropertyKey { Category = fmid2, ID = 2 };
        public static readonly PropertyKey DEVPKEY_Device_HardwareIds =
            new PropertyKey { Category = fmid2, ID = 3 };
        public static readonly PropertyKey DEVPKEY_Device_CompatibleIds =
            new PropertyKey { Category = fmid2, ID = 4 };
        public static readonly PropertyKey DEVPKEY_Device_Service =
            new PropertyKey { Category = fmid2, ID = 6 };
        public static readonly PropertyKey DEVPKEY_Device_Class =
            new PropertyKey { Category = fmid2, ID = 9 };
        public static readonly PropertyKey DEVPKEY_Device_ClassGuid =
            new PropertyKey { Category = fmid2, ID = 10 };
        public static readonly PropertyKey DEVPKEY_Device_Driver =
            new PropertyKey { Category = fmid2, ID = 11 };
        public static readonly PropertyKey DEVPKEY_Device_ConfigFlags =
            new PropertyKey { Category = fmid2, ID = 12 };
        public static readonly PropertyKey DEVPKEY_Device_Manufacturer =
            new PropertyKey { Category = fmid2, ID = 13 };
        public static readonly PropertyKey DEVPKEY_Device_FriendlyName =
            new PropertyKey { Category = fmid2, ID = 14 };
        public static readonly PropertyKey DEVPKEY_Device_LocationInfo =
            new PropertyKey { Category = fmid2, ID = 15 };
        public static readonly PropertyKey DEVPKEY_Device_PDOName =
            new PropertyKey { Category = fmid2, ID = 16 };
        public static readonly PropertyKey DEVPKEY_Device_Capabilities =
            new PropertyKey { Category = fmid2, ID = 17 };
        public static readonly PropertyKey DEVPKEY_Device_UINumber =
            new PropertyKey { Category = fmid2, ID = 18 };
        public static readonly PropertyKey DEVPKEY_Device_UpperFilters =
            new PropertyKey { Category = fmid2, ID = 19 };
        public static readonly PropertyKey DEVPKEY_Device_LowerFilters =
            new PropertyKey { Category = fmid2, ID = 20 };
        /// <summary>
        /// From here through ID 29, the category is written as literal components through
        /// DEFINE_DEVPROPKEY instead of as fmid2. The components match fmid2's one for one, and the
        /// numbers continue the sequence from 21, so these nine keys line up with the initializer
        /// keys on either side.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_Device_BusTypeGuid =
            DEFINE_DEVPROPKEY(0xA45C254E, 0xDF1C, 0x4EFD, 0x80, 0x20, 0x67, 0xD1, 0x46, 0xA8, 0x50, 0xE0, 21);
        public static readonly PropertyKey DEVPKEY_Device_LegacyBusType =
            DEFINE_DEVPROPKEY(0xA45C254E, 0xDF1C, 0x4EFD, 0x80, 0x20, 0x67, 0xD1, 0x46, 0xA8, 0x50, 0xE0, 22);
        public static readonly PropertyKey DEVPKEY_Device_BusNumber =
            DEFINE_DEVPROPKEY(0xA45C254E, 0xDF1C, 0x4EFD, 0x80, 0x20, 0x67, 0xD1, 0x46, 0xA8, 0x50, 0xE0, 23);
        public static readonly PropertyKey DEVPKEY_Device_EnumeratorName =
            DEFINE_DEVPROPKEY(0xA45C254E, 0xDF1C, 0x4EFD, 0x80, 0x20, 0x67, 0xD1, 0x46, 0xA8, 0x50, 0xE0, 24);
        public static readonly PropertyKey DEVPKEY_Device_Security =
            DEFINE_DEVPROPKEY(0xA45C254E, 0xDF1C, 0x4EFD, 0x80, 0x20, 0x67, 0xD1, 0x46, 0xA8, 0x50, 0xE0, 25);
        public static readonly PropertyKey DEVPKEY_Device_SecuritySDS =
            DEFINE_DEVPROPKEY(0xA45C254E, 0xDF1C, 0x4EFD, 0x80, 0x20, 0x67, 0xD1, 0x46, 0xA8, 0x50, 0xE0, 26);
        public static readonly PropertyKey DEVPKEY_Device_DevType =
            DEFINE_DEVPROPKEY(0xA45C254E, 0xDF1C, 0x4EFD, 0x80, 0x20, 0x67, 0xD1, 0x46, 0xA8, 0x50, 0xE0, 27);
        public static readonly PropertyKey DEVPKEY_Device_Exclusive =
            DEFINE_DEVPROPKEY(0xA45C254E, 0xDF1C, 0x4EFD, 0x80, 0x20, 0x67, 0xD1, 0x46, 0xA8, 0x50, 0xE0, 28);
        public static readonly PropertyKey DEVPKEY_Device_Characteristics =
            DEFINE_DEVPROPKEY(0xA45C254E, 0xDF1C, 0x4EFD, 0x80, 0x20, 0x67, 0xD1, 0x46, 0xA8, 0x50, 0xE0, 29);
        /// <summary>
        /// Switches back to the initializer form for IDs 30 through 36. These keys read fmid2 again
        /// and follow its ordering rule, unlike the helper-built keys just above, which read no
        /// field of this class.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_Device_Address =
            new PropertyKey { Category = fmid2, ID = 30 };
        public static readonly PropertyKey DEVPKEY_Device_UINumberDescFormat =
            new PropertyKey { Category = fmid2, ID = 31 };
        public static readonly PropertyKey DEVPKEY_Device_PowerData =
            new PropertyKey { Category = fmid2, ID = 32 };
        public static readonly PropertyKey DEVPKEY_Device_RemovalPolicy =
            new PropertyKey { Category = fmid2, ID = 33 };
        public static readonly PropertyKey DEVPKEY_Device_RemovalPolicyDefault =
            new PropertyKey { Category = fmid2, ID = 34 };
        public static readonly PropertyKey DEVPKEY_Device_RemovalPolicyOverride =
            new PropertyKey { Category = fmid2, ID = 35 };
        public static readonly PropertyKey DEVPKEY_Device_InstallState =
            new PropertyKey { Category = fmid2, ID = 36 };
        /// <summary>
        /// These two keys, 37 and 38, use the helper with fmid2's literal components. With them,
        /// the numbers paired with those components run without a gap from 9 to 38.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_Device_LocationPaths =
            DEFINE_DEVPROPKEY(0xA45C254E, 0xDF1C, 0x4EFD, 0x80, 0x20, 0x67, 0xD1, 0x46, 0xA8, 0x50, 0xE0, 37);
        public static readonly PropertyKey DEVPKEY_Device_BaseContainerId =
            DEFINE_DEVPROPKEY(0xA45C254E, 0xDF1C, 0x4EFD, 0x80, 0x20, 0x67, 0xD1, 0x46, 0xA8, 0x50, 0xE0, 38);





        /// <summary>
        /// Only two initializer-built keys read this category: InstanceId with ID 256 and Model
        /// with ID 39 further down. The 45 DeviceContainer keys built by the helper pass the same
        /// components in lowercase hex, which C# treats as the same numbers, with IDs between 51
        /// and 108. None of them reuses 39 or 256.
        /// </summary>
        private static readonly Guid fmid3 =
            new Guid(0x78C34FC8, 0x104A, 0x4ACA, 0x9E, 0xA4, 0x52, 0x4D, 0x52, 0x99, 0x6E, 0x57);
        /// <summary>
        /// Declared right after fmid3, which its initializer copies. 256 is the highest number
        /// paired with these components anywhere in the class, so it stays clear of the
        /// DeviceContainer range.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_Device_InstanceId =
            new PropertyKey { Category = fmid3, ID = 256 };
        /// <summary>
        /// Eleven keys, IDs 2 through 12, share this category, written as literal components.
        /// DEFINE_DEVPROPKEY takes only constants, so these keys need no Guid field and add no
        /// ordering rule.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_Device_DevNodeStatus =
            DEFINE_DEVPROPKEY(0x4340A6C5, 0x93FA, 0x4706, 0x97, 0x2C, 0x7B, 0x64, 0x80, 0x08, 0xA5, 0xA7, 2);
        public static readonly PropertyKey DEVPKEY_Device_ProblemCode =
            DEFINE_DEVPROPKEY(0x4340A6C5, 0x93FA, 0x4706, 0x97, 0x2C, 0x7B, 0x64, 0x80, 0x08, 0xA5, 0xA7, 3);
        public static readonly PropertyKey DEVPKEY_Device_EjectionRelations =
            DEFINE_DEVPROPKEY(0x4340A6C5, 0x93FA, 0x4706, 0x97, 0x2C, 0x7B, 0x64, 0x80, 0x08, 0xA5, 0xA7, 4);
        public static readonly PropertyKey DEVPKEY_Device_RemovalRelations =
            DEFINE_DEVPROPKEY(0x4340A6C5, 0x93FA, 0x4706, 0x97, 0x2C, 0x7B, 0x64, 0x80, 0x08, 0xA5, 0xA7, 5);
        public static readonly PropertyKey DEVPKEY_Device_PowerRelations =
            DEFINE_DEVPROPKEY(0x4340A6C5, 0x93FA, 0x4706, 0x97, 0x2C, 0x7B, 0x64, 0x80, 0x08, 0xA5, 0xA7, 6);
        public static readonly PropertyKey DEVPKEY_Device_BusRelations =
            DEFINE_DEVPROPKEY(0x4340A6C5, 0x93FA, 0x4706, 0x97, 0x2C, 0x7B, 0x64, 0x80, 0x08, 0xA5, 0xA7, 7);
        public static readonly PropertyKey DEVPKEY_Device_Parent =
            DEFINE_DEVPROPKEY(0x4340A6C5, 0x93FA, 0x4706, 0x97, 0x2C, 0x7B, 0x64, 0x80, 0x08, 0xA5, 0xA7, 8);
        public static readonly PropertyKey DEVPKEY_Device_Children =
            DEFINE_DEVPROPKEY(0x4340A6C5, 0x93FA, 0x4706, 0x97, 0x2C, 0x7B, 0x64, 0x80, 0x08, 0xA5, 0xA7, 9);
        public static readonly PropertyKey DEVPKEY_Device_Siblings =
            DEFINE_DEVPROPKEY(0x4340A6C5, 0x93FA, 0x4706, 0x97, 0x2C, 0x7B, 0x64, 0x80, 0x08, 0xA5, 0xA7, 10);
        public static readonly PropertyKey DEVPKEY_Device_TransportRelations =
            DEFINE_DEVPROPKEY(0x4340A6C5, 0x93FA, 0x4706, 0x97, 0x2C, 0x7B, 0x64, 0x80, 0x08, 0xA5, 0xA7, 11);
        public static readonly PropertyKey DEVPKEY_Device_ProblemStatus =
            DEFINE_DEVPROPKEY(0x4340A6C5, 0x93FA, 0x4706, 0x97, 0x2C, 0x7B, 0x64, 0x80, 0x08, 0xA5, 0xA7, 12);
        /// <summary>
        /// Two keys, IDs 2 and 3, under their own category.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_Device_Reported =
            DEFINE_DEVPROPKEY(0x80497100, 0x8C73, 0x48B9, 0xAA, 0xD9, 0xCE, 0x38, 0x7E, 0x19, 0xC5, 0x6E, 2);
        public static readonly PropertyKey DEVPKEY_Device_Legacy =
            DEFINE_DEVPROPKEY(0x80497100, 0x8C73, 0x48B9, 0xAA, 0xD9, 0xCE, 0x38, 0x7E, 0x19, 0xC5, 0x6E, 3);
        /// <summary>
        /// ContainerId and InLocalMachineContainer share a category with IDs 2 and 4. No key with
        /// ID 3 is declared for it.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_Device_ContainerId =
            DEFINE_DEVPROPKEY(0x8C7ED206, 0x3F8A, 0x4827, 0xB3, 0xAB, 0xAE, 0x9E, 0x1F, 0xAE, 0xFC, 0x6C, 2);
        public static readonly PropertyKey DEVPKEY_Device_InLocalMachineContainer =
            DEFINE_DEVPROPKEY(0x8C7ED206, 0x3F8A, 0x4827, 0xB3, 0xAB, 0xAE, 0x9E, 0x1F, 0xAE, 0xFC, 0x6C, 4);
        /// <summary>
        /// Reads fmid3, which is declared earlier, so it initializes correctly even though the
        /// neighbouring keys belong to other categories. Its position among them has no effect on
        /// its identity, which is fmid3 paired with 39.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_Device_Model =
            new PropertyKey { Category = fmid3, ID = 39 };
        /// <summary>
        /// Seven keys, IDs 2 through 8, share this category.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_Device_ModelId =
            DEFINE_DEVPROPKEY(0x80D81EA6, 0x7473, 0x4B0C, 0x82, 0x16, 0xEF, 0xC1, 0x1A, 0x2C, 0x4C, 0x8B, 2);
        public static readonly PropertyKey DEVPKEY_Device_FriendlyNameAttributes =
            DEFINE_DEVPROPKEY(0x80D81EA6, 0x7473, 0x4B0C, 0x82, 0x16, 0xEF, 0xC1, 0x1A, 0x2C, 0x4C, 0x8B, 3);
        public static readonly PropertyKey DEVPKEY_Device_ManufacturerAttributes =
            DEFINE_DEVPROPKEY(0x80D81EA6, 0x7473, 0x4B0C, 0x82, 0x16, 0xEF, 0xC1, 0x1A, 0x2C, 0x4C, 0x8B, 4);
        public static readonly PropertyKey DEVPKEY_Device_PresenceNotForDevice =
            DEFINE_DEVPROPKEY(0x80D81EA6, 0x7473, 0x4B0C, 0x82, 0x16, 0xEF, 0xC1, 0x1A, 0x2C, 0x4C, 0x8B, 5);
        public static readonly PropertyKey DEVPKEY_Device_SignalStrength =
            DEFINE_DEVPROPKEY(0x80D81EA6, 0x7473, 0x4B0C, 0x82, 0x16, 0xEF, 0xC1, 0x1A, 0x2C, 0x4C, 0x8B, 6);
        public static readonly PropertyKey DEVPKEY_Device_IsAssociateableByUserAction =
            DEFINE_DEVPROPKEY(0x80D81EA6, 0x7473, 0x4B0C, 0x82, 0x16, 0xEF, 0xC1, 0x1A, 0x2C, 0x4C, 0x8B, 7);
        public static readonly PropertyKey DEVPKEY_Device_ShowInUninstallUI =
            DEFINE_DEVPROPKEY(0x80D81EA6, 0x7473, 0x4B0C, 0x82, 0x16, 0xEF, 0xC1, 0x1A, 0x2C, 0x4C, 0x8B, 8);
        /// <summary>
        /// The first four keys of this category, IDs 1–4, write the components in uppercase hex;
        /// the keys from ID 5 onward use lowercase. Hex digit case does not change the value of a
        /// C# integer literal, so all twenty keys from here to CreatorProcessId pass identical
        /// components.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_Device_Numa_Proximity_Domain =
            DEFINE_DEVPROPKEY(0x540B947E, 0x8B40, 0x45BC, 0xA8, 0xA2, 0x6A, 0x0B, 0x89, 0x4C, 0xBD, 0xA2, 1);
        public static readonly PropertyKey DEVPKEY_Device_DHP_Rebalance_Policy =
            DEFINE_DEVPROPKEY(0x540B947E, 0x8B40, 0x45BC, 0xA8, 0xA2, 0x6A, 0x0B, 0x89, 0x4C, 0xBD, 0xA2, 2);
        public static readonly PropertyKey DEVPKEY_Device_Numa_Node =
            DEFINE_DEVPROPKEY(0x540B947E, 0x8B40, 0x45BC, 0xA8, 0xA2, 0x6A, 0x0B, 0x89, 0x4C, 0xBD, 0xA2, 3);
        public static readonly PropertyKey DEVPKEY_Device_BusReportedDeviceDesc =
            DEFINE_DEVPROPKEY(0x540B947E, 0x8B40, 0x45BC, 0xA8, 0xA2, 0x6A, 0x0B, 0x89, 0x4C, 0xBD, 0xA2, 4);
        /// <summary>
        /// Same category as the four uppercase lines above. Only the spelling of the literals
        /// differs, not their values.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_Device_IsPresent =
            DEFINE_DEVPROPKEY(0x540b947e, 0x8b40, 0x45bc, 0xa8, 0xa2, 0x6a, 0x0b, 0x89, 0x4c, 0xbd, 0xa2, 5);
        public static readonly PropertyKey DEVPKEY_Device_HasProblem =
            DEFINE_DEVPROPKEY(0x540b947e, 0x8b40, 0x45bc, 0xa8, 0xa2, 0x6a, 0x0b, 0x89, 0x4c, 0xbd, 0xa2, 6);
        public static readonly PropertyKey DEVPKEY_Device_ConfigurationId =
            DEFINE_DEVPROPKEY(0x540b947e, 0x8b40, 0x45bc, 0xa8, 0xa2, 0x6a, 0x0b, 0x89, 0x4c, 0xbd, 0xa2, 7);
        public static readonly PropertyKey DEVPKEY_Device_ReportedDeviceIdsHash =
            DEFINE_DEVPROPKEY(0x540b947e, 0x8b40, 0x45bc, 0xa8, 0xa2, 0x6a, 0x0b, 0x89, 0x4c, 0xbd, 0xa2, 8);
        public static readonly PropertyKey DEVPKEY_Device_PhysicalDeviceLocation =
            DEFINE_DEVPROPKEY(0x540b947e, 0x8b40, 0x45bc, 0xa8, 0xa2, 0x6a, 0x0b, 0x89, 0x4c, 0xbd, 0xa2, 9);
        public static readonly PropertyKey DEVPKEY_Device_BiosDeviceName =
            DEFINE_DEVPROPKEY(0x540b947e, 0x8b40, 0x45bc, 0xa8, 0xa2, 0x6a, 0x0b, 0x89, 0x4c, 0xbd, 0xa2, 10);
        public static readonly PropertyKey DEVPKEY_Device_DriverProblemDesc =
            DEFINE_DEVPROPKEY(0x540b947e, 0x8b40, 0x45bc, 0xa8, 0xa2, 0x6a, 0x0b, 0x89, 0x4c, 0xbd, 0xa2, 11);
        public static readonly PropertyKey DEVPKEY_Device_DebuggerSafe =
            DEFINE_DEVPROPKEY(0x540b947e, 0x8b40, 0x45bc, 0xa8, 0xa2, 0x6a, 0x0b, 0x89, 0x4c, 0xbd, 0xa2, 12);
        public static readonly PropertyKey DEVPKEY_Device_PostInstallInProgress =
            DEFINE_DEVPROPKEY(0x540b947e, 0x8b40, 0x45bc, 0xa8, 0xa2, 0x6a, 0x0b, 0x89, 0x4c, 0xbd, 0xa2, 13);
        public static readonly PropertyKey DEVPKEY_Device_Stack =
            DEFINE_DEVPROPKEY(0x540b947e, 0x8b40, 0x45bc, 0xa8, 0xa2, 0x6a, 0x0b, 0x89, 0x4c, 0xbd, 0xa2, 14);
        public static readonly PropertyKey DEVPKEY_Device_ExtendedConfigurationIds =
            DEFINE_DEVPROPKEY(0x540b947e, 0x8b40, 0x45bc, 0xa8, 0xa2, 0x6a, 0x0b, 0x89, 0x4c, 0xbd, 0xa2, 15);
        public static readonly PropertyKey DEVPKEY_Device_IsRebootRequired =
            DEFINE_DEVPROPKEY(0x540b947e, 0x8b40, 0x45bc, 0xa8, 0xa2, 0x6a, 0x0b, 0x89, 0x4c, 0xbd, 0xa2, 16);
        public static readonly PropertyKey DEVPKEY_Device_FirmwareDate =
            DEFINE_DEVPROPKEY(0x540b947e, 0x8b40, 0x45bc, 0xa8, 0xa2, 0x6a, 0x0b, 0x89, 0x4c, 0xbd, 0xa2, 17);
        public static readonly PropertyKey DEVPKEY_Device_FirmwareVersion =
            DEFINE_DEVPROPKEY(0x540b947e, 0x8b40, 0x45bc, 0xa8, 0xa2, 0x6a, 0x0b, 0x89, 0x4c, 0xbd, 0xa2, 18);
        public static readonly PropertyKey DEVPKEY_Device_FirmwareRevision =
            DEFINE_DEVPROPKEY(0x540b947e, 0x8b40, 0x45bc, 0xa8, 0xa2, 0x6a, 0x0b, 0x89, 0x4c, 0xbd, 0xa2, 19);
        /// <summary>
        /// Jumps from 19 to 25 within the same category, so no field here uses 20 through 24. Each
        /// key carries its own number, so the gap and the declaration order have no effect on the
        /// other keys.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_Device_CreatorProcessId =
            DEFINE_DEVPROPKEY(0x540b947e, 0x8b40, 0x45bc, 0xa8, 0xa2, 0x6a, 0x0b, 0x89, 0x4c, 0xbd, 0xa2, 25);
        /// <summary>
        /// ID 0 is a valid argument: v is a uint and zero simply becomes the property number. This
        /// category's thirteen keys use 0, 1, 6, 8–10 and 14–20.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_Device_PacketWakeSupported =
            DEFINE_DEVPROPKEY(0x88ad39db, 0x0d0c, 0x4a38, 0x84, 0x35, 0x40, 0x43, 0x82, 0x6b, 0x5c, 0x91, 0);
        public static readonly PropertyKey DEVPKEY_Device_SendPacketWakeSupported =
            DEFINE_DEVPROPKEY(0x88ad39db, 0x0d0c, 0x4a38, 0x84, 0x35, 0x40, 0x43, 0x82, 0x6b, 0x5c, 0x91, 1);
        public static readonly PropertyKey DEVPKEY_Device_UDN =
            DEFINE_DEVPROPKEY(0x88ad39db, 0x0d0c, 0x4a38, 0x84, 0x35, 0x40, 0x43, 0x82, 0x6b, 0x5c, 0x91, 6);
        public static readonly PropertyKey DEVPKEY_Device_SupportsAudio =
            DEFINE_DEVPROPKEY(0x88ad39db, 0x0d0c, 0x4a38, 0x84, 0x35, 0x40, 0x43, 0x82, 0x6b, 0x5c, 0x91, 8);
        public static readonly PropertyKey DEVPKEY_Device_SupportsVideo =
            DEFINE_DEVPROPKEY(0x88ad39db, 0x0d0c, 0x4a38, 0x84, 0x35, 0x40, 0x43, 0x82, 0x6b, 0x5c, 0x91, 9);
        public static readonly PropertyKey DEVPKEY_Device_SupportsImages =
            DEFINE_DEVPROPKEY(0x88ad39db, 0x0d0c, 0x4a38, 0x84, 0x35, 0x40, 0x43, 0x82, 0x6b, 0x5c, 0x91, 10);
        public static readonly PropertyKey DEVPKEY_Device_SinkProtocolInfo =
            DEFINE_DEVPROPKEY(0x88ad39db, 0x0d0c, 0x4a38, 0x84, 0x35, 0x40, 0x43, 0x82, 0x6b, 0x5c, 0x91, 14);
        public static readonly PropertyKey DEVPKEY_Device_DLNADOC =
            DEFINE_DEVPROPKEY(0x88ad39db, 0x0d0c, 0x4a38, 0x84, 0x35, 0x40, 0x43, 0x82, 0x6b, 0x5c, 0x91, 15);
        public static readonly PropertyKey DEVPKEY_Device_DLNACAP =
            DEFINE_DEVPROPKEY(0x88ad39db, 0x0d0c, 0x4a38, 0x84, 0x35, 0x40, 0x43, 0x82, 0x6b, 0x5c, 0x91, 16);
        public static readonly PropertyKey DEVPKEY_Device_SupportsSearch =
            DEFINE_DEVPROPKEY(0x88ad39db, 0x0d0c, 0x4a38, 0x84, 0x35, 0x40, 0x43, 0x82, 0x6b, 0x5c, 0x91, 17);
        public static readonly PropertyKey DEVPKEY_Device_SupportsMute =
            DEFINE_DEVPROPKEY(0x88ad39db, 0x0d0c, 0x4a38, 0x84, 0x35, 0x40, 0x43, 0x82, 0x6b, 0x5c, 0x91, 18);
        public static readonly PropertyKey DEVPKEY_Device_MaxVolume =
            DEFINE_DEVPROPKEY(0x88ad39db, 0x0d0c, 0x4a38, 0x84, 0x35, 0x40, 0x43, 0x82, 0x6b, 0x5c, 0x91, 19);
        public static readonly PropertyKey DEVPKEY_Device_SupportsSetNextAVT =
            DEFINE_DEVPROPKEY(0x88ad39db, 0x0d0c, 0x4a38, 0x84, 0x35, 0x40, 0x43, 0x82, 0x6b, 0x5c, 0x91, 20);
        /// <summary>
        /// Property numbers in this category are written as OR expressions of a small number and a
        /// high constant. Both operands are int constants, so the compiler folds them. For example,
        /// 0 | 0x4000 is 16384 and the ServiceEventSubUrl value 6 | 0x4000 is 16390. Every low
        /// operand used is below 0x1000, so the OR never overlaps bits and equals addition. The
        /// non-negative constant converts implicitly to the uint parameter.
        /// </summary>
        public static readonly PropertyKey PKEY_PNPX_ServiceAddress =
            DEFINE_DEVPROPKEY(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD, 0 | 0x4000);
        public static readonly PropertyKey PKEY_PNPX_ServiceId =
            DEFINE_DEVPROPKEY(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD, 1 | 0x4000);
        public static readonly PropertyKey PKEY_PNPX_ServiceTypes =
            DEFINE_DEVPROPKEY(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD, 2 | 0x4000);
        /// <summary>
        /// 4 | 0x4000 is 16388; no key here takes 3 | 0x4000. The 0x4000 keys end up with 16384,
        /// 16385, 16386, 16388, 16389 and 16390.
        /// </summary>
        public static readonly PropertyKey PKEY_PNPX_ServiceControlUrl =
            DEFINE_DEVPROPKEY(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD, 4 | 0x4000);
        public static readonly PropertyKey PKEY_PNPX_ServiceDescUrl =
            DEFINE_DEVPROPKEY(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD, 5 | 0x4000);
        public static readonly PropertyKey PKEY_PNPX_ServiceEventSubUrl =
            DEFINE_DEVPROPKEY(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD, 6 | 0x4000);
        /// <summary>
        /// The IDs are written in hex as 0x02 and 0x03, which are 2 and 3. The base form of a
        /// literal has no effect on the value passed.
        /// </summary>
        public static readonly PropertyKey PKEY_Devices_Aep_ContainerId =
            DEFINE_DEVPROPKEY(0xE7C3FB29, 0xCAA7, 0x4F47, 0x8C, 0x8B, 0xBE, 0x59, 0xB3, 0x30, 0xD4, 0xC5, 0x02);
        public static readonly PropertyKey PKEY_Devices_Aep_CanPair =
            DEFINE_DEVPROPKEY(0xE7C3FB29, 0xCAA7, 0x4F47, 0x8C, 0x8B, 0xBE, 0x59, 0xB3, 0x30, 0xD4, 0xC5, 0x03);
        /// <summary>
        /// Four keys share this category with IDs 0x03, 0x05, 0x0C and 0x11, which are 3, 5, 12 and
        /// 17.
        /// </summary>
        public static readonly PropertyKey PKEY_Devices_Aep_ModelName =
            DEFINE_DEVPROPKEY(0xA35996AB, 0x11CF, 0x4935, 0x8B, 0x61, 0xA6, 0x76, 0x10, 0x81, 0xEC, 0xDF, 0x03);
        public static readonly PropertyKey PKEY_Devices_Aep_Manufacturer =
            DEFINE_DEVPROPKEY(0xA35996AB, 0x11CF, 0x4935, 0x8B, 0x61, 0xA6, 0x76, 0x10, 0x81, 0xEC, 0xDF, 0x05);
        public static readonly PropertyKey PKEY_Devices_Aep_DeviceAddress =
            DEFINE_DEVPROPKEY(0xA35996AB, 0x11CF, 0x4935, 0x8B, 0x61, 0xA6, 0x76, 0x10, 0x81, 0xEC, 0xDF, 0x0C);
        public static readonly PropertyKey PKEY_Devices_Aep_Category =
            DEFINE_DEVPROPKEY(0xA35996AB, 0x11CF, 0x4935, 0x8B, 0x61, 0xA6, 0x76, 0x10, 0x81, 0xEC, 0xDF, 0x11);
        /// <summary>
        /// Same category as the ServiceAddress keys, but with 0x1000 as the high part: 0 | 0x1000
        /// is 4096, then 4097, 4099 and 4101 for the next three keys. None of these clashes with
        /// the 0x4000-based numbers, because the high parts differ.
        /// </summary>
        public static readonly PropertyKey PKEY_PNPX_GlobalIdentity =
            DEFINE_DEVPROPKEY(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD, 0 | 0x1000);
        public static readonly PropertyKey PKEY_PNPX_Types =
            DEFINE_DEVPROPKEY(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD, 1 | 0x1000);
        public static readonly PropertyKey PKEY_PNPX_XAddrs =
            DEFINE_DEVPROPKEY(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD, 3 | 0x1000);
        public static readonly PropertyKey PKEY_PNPX_ID =
            DEFINE_DEVPROPKEY(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD, 5 | 0x1000);
        /// <summary>
        /// With 0x2000 as the high part, 1 | 0x2000 is 8193 and 4 | 0x2000 is 8196. The
        /// DeviceContainer keys near the end of that block take 8192, 8194 and 8195, and
        /// PresentationUrl takes 8198, so the 0x2000 range is spread across the file and all its
        /// numbers differ.
        /// </summary>
        public static readonly PropertyKey PKEY_PNPX_ManufacturerUrl =
            DEFINE_DEVPROPKEY(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD, 1 | 0x2000);
        public static readonly PropertyKey PKEY_PNPX_ModelUrl =
            DEFINE_DEVPROPKEY(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD, 4 | 0x2000);
        /// <summary>
        /// In the 0x3000 range, 2, 4, 6, 7, 8 and 9 ORed with 0x3000 give 12290, 12292, 12294,
        /// 12295, 12296 and 12297. DeviceContainer_FriendlyName later takes 0 | 0x3000, which is
        /// 12288, and no key here uses that.
        /// </summary>
        public static readonly PropertyKey PKEY_PNPX_SerialNumber =
            DEFINE_DEVPROPKEY(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD, 2 | 0x3000);
        public static readonly PropertyKey PKEY_PNPX_DeviceCategory =
            DEFINE_DEVPROPKEY(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD, 4 | 0x3000);
        public static readonly PropertyKey PKEY_PNPX_PhysicalAddress =
            DEFINE_DEVPROPKEY(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD, 6 | 0x3000);
        public static readonly PropertyKey PKEY_PNPX_NetworkInterfaceLuid =
            DEFINE_DEVPROPKEY(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD, 7 | 0x3000);
        public static readonly PropertyKey PKEY_PNPX_NetworkInterfaceGuid =
            DEFINE_DEVPROPKEY(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD, 8 | 0x3000);
        public static readonly PropertyKey PKEY_Devices_IpAddress =
            DEFINE_DEVPROPKEY(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD, 9 | 0x3000);
        /// <summary>
        /// The 0x6000 range holds just two keys: 1 | 0x6000 is 24577 and 2 | 0x6000 is 24578.
        /// </summary>
        public static readonly PropertyKey PKEY_SSDP_DevLifeTime =
            DEFINE_DEVPROPKEY(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD, 1 | 0x6000);
        public static readonly PropertyKey PKEY_SSDP_NetworkInterface =
            DEFINE_DEVPROPKEY(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD, 2 | 0x6000);
        /// <summary>
        /// Four keys, IDs 1 through 4, share this category.
        /// </summary>
        public static readonly PropertyKey PKEY_PNPX_Installable =
            DEFINE_DEVPROPKEY(0x4FC5077E, 0xB686, 0x44BE, 0x93, 0xE3, 0x86, 0xCA, 0xFE, 0x36, 0x8C, 0xCD, 1);
        public static readonly PropertyKey PKEY_PNPX_Installed =
            DEFINE_DEVPROPKEY(0x4FC5077E, 0xB686, 0x44BE, 0x93, 0xE3, 0x86, 0xCA, 0xFE, 0x36, 0x8C, 0xCD, 2);
        public static readonly PropertyKey PKEY_PNPX_CompatibleTypes =
            DEFINE_DEVPROPKEY(0x4FC5077E, 0xB686, 0x44BE, 0x93, 0xE3, 0x86, 0xCA, 0xFE, 0x36, 0x8C, 0xCD, 3);
        public static readonly PropertyKey PKEY_PNPX_InstallState =
            DEFINE_DEVPROPKEY(0x4FC5077E, 0xB686, 0x44BE, 0x93, 0xE3, 0x86, 0xCA, 0xFE, 0x36, 0x8C, 0xCD, 4);
        /// <summary>
        /// IDs 0x05 and 0x08, which are 5 and 8, in this category.
        /// </summary>
        public static readonly PropertyKey PKEY_Devices_Aep_ProtocolId =
            DEFINE_DEVPROPKEY(0x3B2CE006, 0x5E61, 0x4FDE, 0xBA, 0xB8, 0x9B, 0x8A, 0xAC, 0x9B, 0x26, 0xDF, 0x05);
        public static readonly PropertyKey PKEY_Devices_Aep_AepId =
            DEFINE_DEVPROPKEY(0x3B2CE006, 0x5E61, 0x4FDE, 0xBA, 0xB8, 0x9B, 0x8A, 0xAC, 0x9B, 0x26, 0xDF, 0x08);
        /// <summary>
        /// Three keys with IDs 2, 3 and 4, written as 0x02 to 0x04.
        /// </summary>
        public static readonly PropertyKey PKEY_Devices_AepService_FriendlyName =
            DEFINE_DEVPROPKEY(0x71724756, 0x3E74, 0x4432, 0x9B, 0x59, 0xE7, 0xB2, 0xF6, 0x68, 0xA5, 0x93, 0x02);
        public static readonly PropertyKey PKEY_Devices_AepService_ServiceClassId =
            DEFINE_DEVPROPKEY(0x71724756, 0x3E74, 0x4432, 0x9B, 0x59, 0xE7, 0xB2, 0xF6, 0x68, 0xA5, 0x93, 0x03);
        public static readonly PropertyKey PKEY_Devices_AepService_ContainerId =
            DEFINE_DEVPROPKEY(0x71724756, 0x3E74, 0x4432, 0x9B, 0x59, 0xE7, 0xB2, 0xF6, 0x68, 0xA5, 0x93, 0x04);
        /// <summary>
        /// Here this category holds IDs 6 and 100–103. One more key,
        /// DeviceContainer_InstallInProgress with ID 9, sits far below. A new key in this category
        /// has to avoid all six numbers, not only the five in this run.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_Device_SessionId =
            DEFINE_DEVPROPKEY(0x83da6326, 0x97a6, 0x4088, 0x94, 0x53, 0xa1, 0x92, 0x3f, 0x57, 0x3b, 0x29, 6);
        public static readonly PropertyKey DEVPKEY_Device_InstallDate =
            DEFINE_DEVPROPKEY(0x83da6326, 0x97a6, 0x4088, 0x94, 0x53, 0xa1, 0x92, 0x3f, 0x57, 0x3b, 0x29, 100);
        public static readonly PropertyKey DEVPKEY_Device_FirstInstallDate =
            DEFINE_DEVPROPKEY(0x83da6326, 0x97a6, 0x4088, 0x94, 0x53, 0xa1, 0x92, 0x3f, 0x57, 0x3b, 0x29, 101);
        public static readonly PropertyKey DEVPKEY_Device_LastArrivalDate =
            DEFINE_DEVPROPKEY(0x83da6326, 0x97a6, 0x4088, 0x94, 0x53, 0xa1, 0x92, 0x3f, 0x57, 0x3b, 0x29, 102);
        public static readonly PropertyKey DEVPKEY_Device_LastRemovalDate =
            DEFINE_DEVPROPKEY(0x83da6326, 0x97a6, 0x4088, 0x94, 0x53, 0xa1, 0x92, 0x3f, 0x57, 0x3b, 0x29, 103);
        /// <summary>
        /// Seventeen keys with IDs 2–15 and 17–19 share this category; 16 is not used.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_Device_DriverDate =
            DEFINE_DEVPROPKEY(0xa8b865dd, 0x2e3d, 0x4094, 0xad, 0x97, 0xe5, 0x93, 0xa7, 0x0c, 0x75, 0xd6, 2);
        public static readonly PropertyKey DEVPKEY_Device_DriverVersion =
            DEFINE_DEVPROPKEY(0xa8b865dd, 0x2e3d, 0x4094, 0xad, 0x97, 0xe5, 0x93, 0xa7, 0x0c, 0x75, 0xd6, 3);
        public static readonly PropertyKey DEVPKEY_Device_DriverDesc =
            DEFINE_DEVPROPKEY(0xa8b865dd, 0x2e3d, 0x4094, 0xad, 0x97, 0xe5, 0x93, 0xa7, 0x0c, 0x75, 0xd6, 4);
        public static readonly PropertyKey DEVPKEY_Device_DriverInfPath =
            DEFINE_DEVPROPKEY(0xa8b865dd, 0x2e3d, 0x4094, 0xad, 0x97, 0xe5, 0x93, 0xa7, 0x0c, 0x75, 0xd6, 5);
        public static readonly PropertyKey DEVPKEY_Device_DriverInfSection =
            DEFINE_DEVPROPKEY(0xa8b865dd, 0x2e3d, 0x4094, 0xad, 0x97, 0xe5, 0x93, 0xa7, 0x0c, 0x75, 0xd6, 6);
        public static readonly PropertyKey DEVPKEY_Device_DriverInfSectionExt =
            DEFINE_DEVPROPKEY(0xa8b865dd, 0x2e3d, 0x4094, 0xad, 0x97, 0xe5, 0x93, 0xa7, 0x0c, 0x75, 0xd6, 7);
        public static readonly PropertyKey DEVPKEY_Device_MatchingDeviceId =
            DEFINE_DEVPROPKEY(0xa8b865dd, 0x2e3d, 0x4094, 0xad, 0x97, 0xe5, 0x93, 0xa7, 0x0c, 0x75, 0xd6, 8);
        public static readonly PropertyKey DEVPKEY_Device_DriverProvider =
            DEFINE_DEVPROPKEY(0xa8b865dd, 0x2e3d, 0x4094, 0xad, 0x97, 0xe5, 0x93, 0xa7, 0x0c, 0x75, 0xd6, 9);
        public static readonly PropertyKey DEVPKEY_Device_DriverPropPageProvider =
            DEFINE_DEVPROPKEY(0xa8b865dd, 0x2e3d, 0x4094, 0xad, 0x97, 0xe5, 0x93, 0xa7, 0x0c, 0x75, 0xd6, 10);
        public static readonly PropertyKey DEVPKEY_Device_DriverCoInstallers =
            DEFINE_DEVPROPKEY(0xa8b865dd, 0x2e3d, 0x4094, 0xad, 0x97, 0xe5, 0x93, 0xa7, 0x0c, 0x75, 0xd6, 11);
        public static readonly PropertyKey DEVPKEY_Device_ResourcePickerTags =
            DEFINE_DEVPROPKEY(0xa8b865dd, 0x2e3d, 0x4094, 0xad, 0x97, 0xe5, 0x93, 0xa7, 0x0c, 0x75, 0xd6, 12);
        public static readonly PropertyKey DEVPKEY_Device_ResourcePickerExceptions =
            DEFINE_DEVPROPKEY(0xa8b865dd, 0x2e3d, 0x4094, 0xad, 0x97, 0xe5, 0x93, 0xa7, 0x0c, 0x75, 0xd6, 13);
        public static readonly PropertyKey DEVPKEY_Device_DriverRank =
            DEFINE_DEVPROPKEY(0xa8b865dd, 0x2e3d, 0x4094, 0xad, 0x97, 0xe5, 0x93, 0xa7, 0x0c, 0x75, 0xd6, 14);
        public static readonly PropertyKey DEVPKEY_Device_DriverLogoLevel =
            DEFINE_DEVPROPKEY(0xa8b865dd, 0x2e3d, 0x4094, 0xad, 0x97, 0xe5, 0x93, 0xa7, 0x0c, 0x75, 0xd6, 15);
        public static readonly PropertyKey DEVPKEY_Device_NoConnectSound =
            DEFINE_DEVPROPKEY(0xa8b865dd, 0x2e3d, 0x4094, 0xad, 0x97, 0xe5, 0x93, 0xa7, 0x0c, 0x75, 0xd6, 17);
        public static readonly PropertyKey DEVPKEY_Device_GenericDriverInstalled =
            DEFINE_DEVPROPKEY(0xa8b865dd, 0x2e3d, 0x4094, 0xad, 0x97, 0xe5, 0x93, 0xa7, 0x0c, 0x75, 0xd6, 18);
        public static readonly PropertyKey DEVPKEY_Device_AdditionalSoftwareRequested =
            DEFINE_DEVPROPKEY(0xa8b865dd, 0x2e3d, 0x4094, 0xad, 0x97, 0xe5, 0x93, 0xa7, 0x0c, 0x75, 0xd6, 19);
        /// <summary>
        /// Private category for two keys, IDs 2 and 3. They read it through their initializers, so
        /// it has to stay above them like every other Guid field.
        /// </summary>
        private static readonly Guid fmidSafeRemoval =
            new Guid(0xafd97640, 0x86a3, 0x4210, 0xb6, 0x7c, 0x28, 0x9c, 0x41, 0xaa, 0xbe, 0x55); // {afd97640-86a3-4210-b67c-289c41aabe55}
        /// <summary>
        /// Reads fmidSafeRemoval, which was assigned just before this line ran.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_Device_SafeRemovalRequired =
            new PropertyKey { Category = fmidSafeRemoval, ID = 2 };
        public static readonly PropertyKey DEVPKEY_Device_SafeRemovalRequiredOverride =
            new PropertyKey { Category = fmidSafeRemoval, ID =3 };

        /// <summary>
        /// Six keys, IDs 2 through 7, share this category.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_DrvPkg_Model =
            DEFINE_DEVPROPKEY(0xcf73bb51, 0x3abf, 0x44a2, 0x85, 0xe0, 0x9a, 0x3d, 0xc7, 0xa1, 0x21, 0x32, 2);
        public static readonly PropertyKey DEVPKEY_DrvPkg_VendorWebSite =
            DEFINE_DEVPROPKEY(0xcf73bb51, 0x3abf, 0x44a2, 0x85, 0xe0, 0x9a, 0x3d, 0xc7, 0xa1, 0x21, 0x32, 3);
        public static readonly PropertyKey DEVPKEY_DrvPkg_DetailedDescription =
            DEFINE_DEVPROPKEY(0xcf73bb51, 0x3abf, 0x44a2, 0x85, 0xe0, 0x9a, 0x3d, 0xc7, 0xa1, 0x21, 0x32, 4);
        public static readonly PropertyKey DEVPKEY_DrvPkg_DocumentationLink =
            DEFINE_DEVPROPKEY(0xcf73bb51, 0x3abf, 0x44a2, 0x85, 0xe0, 0x9a, 0x3d, 0xc7, 0xa1, 0x21, 0x32, 5);
        public static readonly PropertyKey DEVPKEY_DrvPkg_Icon =
            DEFINE_DEVPROPKEY(0xcf73bb51, 0x3abf, 0x44a2, 0x85, 0xe0, 0x9a, 0x3d, 0xc7, 0xa1, 0x21, 0x32, 6);
        public static readonly PropertyKey DEVPKEY_DrvPkg_BrandingIcon =
            DEFINE_DEVPROPKEY(0xcf73bb51, 0x3abf, 0x44a2, 0x85, 0xe0, 0x9a, 0x3d, 0xc7, 0xa1, 0x21, 0x32, 7);
        /// <summary>
        /// These IDs, 19, 20 and 25–29, are the same numbers used by fmid2's UpperFilters,
        /// LowerFilters and Security through Characteristics keys. The category components differ,
        /// so each pair here is distinct from its fmid2 counterpart.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_DeviceClass_UpperFilters =
            DEFINE_DEVPROPKEY(0x4321918B, 0xF69E, 0x470D, 0xA5, 0xDE, 0x4D, 0x88, 0xC7, 0x5A, 0xD2, 0x4B, 19);
        public static readonly PropertyKey DEVPKEY_DeviceClass_LowerFilters =
            DEFINE_DEVPROPKEY(0x4321918B, 0xF69E, 0x470D, 0xA5, 0xDE, 0x4D, 0x88, 0xC7, 0x5A, 0xD2, 0x4B, 20);
        public static readonly PropertyKey DEVPKEY_DeviceClass_Security =
            DEFINE_DEVPROPKEY(0x4321918B, 0xF69E, 0x470D, 0xA5, 0xDE, 0x4D, 0x88, 0xC7, 0x5A, 0xD2, 0x4B, 25);
        public static readonly PropertyKey DEVPKEY_DeviceClass_SecuritySDS =
            DEFINE_DEVPROPKEY(0x4321918B, 0xF69E, 0x470D, 0xA5, 0xDE, 0x4D, 0x88, 0xC7, 0x5A, 0xD2, 0x4B, 26);
        public static readonly PropertyKey DEVPKEY_DeviceClass_DevType =
            DEFINE_DEVPROPKEY(0x4321918B, 0xF69E, 0x470D, 0xA5, 0xDE, 0x4D, 0x88, 0xC7, 0x5A, 0xD2, 0x4B, 27);
        public static readonly PropertyKey DEVPKEY_DeviceClass_Exclusive =
            DEFINE_DEVPROPKEY(0x4321918B, 0xF69E, 0x470D, 0xA5, 0xDE, 0x4D, 0x88, 0xC7, 0x5A, 0xD2, 0x4B, 28);
        public static readonly PropertyKey DEVPKEY_DeviceClass_Characteristics =
            DEFINE_DEVPROPKEY(0x4321918B, 0xF69E, 0x470D, 0xA5, 0xDE, 0x4D, 0x88, 0xC7, 0x5A, 0xD2, 0x4B, 29);
        /// <summary>
        /// Eleven keys, IDs 2 through 12, share this category. The seventh component is written 0x8
        /// rather than 0x08; both are the byte value 8, so every line passes the same components.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_DeviceClass_Name =
            DEFINE_DEVPROPKEY(0x259abffc, 0x50a7, 0x47ce, 0xaf, 0x8, 0x68, 0xc9, 0xa7, 0xd7, 0x33, 0x66, 2);
        public static readonly PropertyKey DEVPKEY_DeviceClass_ClassName =
            DEFINE_DEVPROPKEY(0x259abffc, 0x50a7, 0x47ce, 0xaf, 0x8, 0x68, 0xc9, 0xa7, 0xd7, 0x33, 0x66, 3);
        public static readonly PropertyKey DEVPKEY_DeviceClass_Icon =
            DEFINE_DEVPROPKEY(0x259abffc, 0x50a7, 0x47ce, 0xaf, 0x8, 0x68, 0xc9, 0xa7, 0xd7, 0x33, 0x66, 4);
        public static readonly PropertyKey DEVPKEY_DeviceClass_ClassInstaller =
            DEFINE_DEVPROPKEY(0x259abffc, 0x50a7, 0x47ce, 0xaf, 0x8, 0x68, 0xc9, 0xa7, 0xd7, 0x33, 0x66, 5);
        public static readonly PropertyKey DEVPKEY_DeviceClass_PropPageProvider =
            DEFINE_DEVPROPKEY(0x259abffc, 0x50a7, 0x47ce, 0xaf, 0x8, 0x68, 0xc9, 0xa7, 0xd7, 0x33, 0x66, 6);
        public static readonly PropertyKey DEVPKEY_DeviceClass_NoInstallClass =
            DEFINE_DEVPROPKEY(0x259abffc, 0x50a7, 0x47ce, 0xaf, 0x8, 0x68, 0xc9, 0xa7, 0xd7, 0x33, 0x66, 7);
        public static readonly PropertyKey DEVPKEY_DeviceClass_NoDisplayClass =
            DEFINE_DEVPROPKEY(0x259abffc, 0x50a7, 0x47ce, 0xaf, 0x8, 0x68, 0xc9, 0xa7, 0xd7, 0x33, 0x66, 8);
        public static readonly PropertyKey DEVPKEY_DeviceClass_SilentInstall =
            DEFINE_DEVPROPKEY(0x259abffc, 0x50a7, 0x47ce, 0xaf, 0x8, 0x68, 0xc9, 0xa7, 0xd7, 0x33, 0x66, 9);
        public static readonly PropertyKey DEVPKEY_DeviceClass_NoUseClass =
            DEFINE_DEVPROPKEY(0x259abffc, 0x50a7, 0x47ce, 0xaf, 0x8, 0x68, 0xc9, 0xa7, 0xd7, 0x33, 0x66, 10);
        public static readonly PropertyKey DEVPKEY_DeviceClass_DefaultService =
            DEFINE_DEVPROPKEY(0x259abffc, 0x50a7, 0x47ce, 0xaf, 0x8, 0x68, 0xc9, 0xa7, 0xd7, 0x33, 0x66, 11);
        public static readonly PropertyKey DEVPKEY_DeviceClass_IconPath =
            DEFINE_DEVPROPKEY(0x259abffc, 0x50a7, 0x47ce, 0xaf, 0x8, 0x68, 0xc9, 0xa7, 0xd7, 0x33, 0x66, 12);
        /// <summary>
        /// Two single-key categories, each with ID 2. The shared number does not clash because the
        /// component values differ.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_DeviceClass_DHPRebalanceOptOut =
            DEFINE_DEVPROPKEY(0xD14D3EF3, 0x66CF, 0x4BA2, 0x9D, 0x38, 0x0D, 0xDB, 0x37, 0xAB, 0x47, 0x01, 2);
        public static readonly PropertyKey DEVPKEY_DeviceClass_ClassCoInstallers =
            DEFINE_DEVPROPKEY(0x713D1703, 0xA2E2, 0x49f5, 0x92, 0x14, 0x56, 0x47, 0x2E, 0xF3, 0xDA, 0x5C, 2);

        /// <summary>
        /// This category is read by five initializer-built keys, IDs 2 through 6. They follow it in
        /// the file as the ordering rule requires.
        /// </summary>
        private static readonly Guid fmid4 =
            new Guid(0x026e516e, 0xb814, 0x414b, 0x83, 0xcd, 0x85, 0x6d, 0x6f, 0xef, 0x48, 0x22);
        public static readonly PropertyKey DEVPKEY_DeviceInterface_FriendlyName =
            new PropertyKey { Category = fmid4, ID = 2 };
        public static readonly PropertyKey DEVPKEY_DeviceInterface_Enabled =
            new PropertyKey { Category = fmid4, ID = 3 };
        public static readonly PropertyKey DEVPKEY_DeviceInterface_ClassGuid =
            new PropertyKey { Category = fmid4, ID = 4 };
        public static readonly PropertyKey DEVPKEY_DeviceInterface_ReferenceString =
            new PropertyKey { Category = fmid4, ID = 5 };
        public static readonly PropertyKey DEVPKEY_DeviceInterface_Restricted =
            new PropertyKey { Category = fmid4, ID = 6 };

        /// <summary>
        /// Private category for two keys, IDs 2 and 3, declared directly below so their
        /// initializers find it already set.
        /// </summary>
        private static readonly Guid fmid5 =
            new Guid(0x14c83a99, 0x0b3f, 0x44b7, 0xbe, 0x4c, 0xa1, 0x78, 0xd3, 0x99, 0x05, 0x64); // {14c83a99-0b3f-44b7-be4c-a178d3990564}
        public static readonly PropertyKey DEVPKEY_DeviceInterfaceClass_DefaultInterface =
            new PropertyKey { Category = fmid5, ID = 2 };
        public static readonly PropertyKey DEVPKEY_DeviceInterfaceClass_Name =
            new PropertyKey { Category = fmid5, ID = 3 };

        /// <summary>
        /// Forty-five helper-built keys whose literal components are fmid3's in lowercase hex, so
        /// they never read fmid3. IDs run 51–57, 65–68, 70–74, 76–95, 97–101 and 105–108. A new key
        /// in this category must also avoid 39 and 256, which fmid3's initializer keys already use.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_DeviceContainer_Address = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 51);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_DiscoveryMethod = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 52);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_IsEncrypted = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 53);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_IsAuthenticated = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 54);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_IsConnected = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 55);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_IsPaired = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 56);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_Icon = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 57);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_Version = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 65);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_Last_Seen = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 66);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_Last_Connected = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 67);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_IsShowInDisconnectedState = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 68);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_IsLocalMachine = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 70);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_MetadataPath = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 71);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_IsMetadataSearchInProgress = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 72);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_MetadataChecksum = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 73);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_IsNotInterestingForDisplay = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 74);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_LaunchDeviceStageOnDeviceConnect = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 76);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_LaunchDeviceStageFromExplorer = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 77);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_BaselineExperienceId = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 78);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_IsDeviceUniquelyIdentifiable = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 79);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_AssociationArray = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 80);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_DeviceDescription1 = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 81);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_DeviceDescription2 = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 82);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_HasProblem = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 83);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_IsSharedDevice = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 84);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_IsNetworkDevice = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 85);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_IsDefaultDevice = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 86);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_MetadataCabinet = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 87);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_RequiresPairingElevation = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 88);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_ExperienceId = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 89);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_Category = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 90);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_Category_Desc_Singular = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 91);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_Category_Desc_Plural = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 92);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_Category_Icon = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 93);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_CategoryGroup_Desc = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 94);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_CategoryGroup_Icon = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 95);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_PrimaryCategory = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 97);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_UnpairUninstall = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 98);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_RequiresUninstallElevation = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 99);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_DeviceFunctionSubRank = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 100);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_AlwaysShowDeviceAsConnected = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 101);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_ConfigFlags = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 105);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_PrivilegedPackageFamilyNames = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 106);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_CustomPrivilegedPackageFamilyNames = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 107);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_IsRebootRequired = DEFINE_DEVPROPKEY(0x78c34fc8, 0x104a, 0x4aca, 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57, 108);
        /// <summary>
        /// These four DeviceContainer keys use the category of the PNPX keys instead: 0 | 0x3000 is
        /// 12288, 0 | 0x2000 is 8192, 2 | 0x2000 is 8194 and 3 | 0x2000 is 8195. All of these
        /// differ from the numbers the PNPX keys above take.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_DeviceContainer_FriendlyName = DEFINE_DEVPROPKEY(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD, 0 | 0x3000);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_Manufacturer = DEFINE_DEVPROPKEY(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD, 0 | 0x2000);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_ModelName = DEFINE_DEVPROPKEY(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD, 2 | 0x2000);
        public static readonly PropertyKey DEVPKEY_DeviceContainer_ModelNumber = DEFINE_DEVPROPKEY(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD, 3 | 0x2000);
        /// <summary>
        /// 6 | 0x1000 is 4102 and, on the next key, 6 | 0x2000 is 8198. Neither number is used
        /// elsewhere in this category.
        /// </summary>
        public static readonly PropertyKey PKEY_PNPX_RemoteAddress =
            DEFINE_DEVPROPKEY(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD, 6 | 0x1000);
        public static readonly PropertyKey PKEY_Devices_PresentationUrl =
            DEFINE_DEVPROPKEY(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD, 6 | 0x2000);
        /// <summary>
        /// Belongs to the category whose IDs 6 and 100–103 are declared with the install-date keys.
        /// ID 9 is not used there, so it adds a sixth distinct number.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_DeviceContainer_InstallInProgress = DEFINE_DEVPROPKEY(0x83da6326, 0x97a6, 0x4088, 0x94, 0x53, 0xa1, 0x92, 0x3f, 0x57, 0x3b, 0x29, 9);
        /// <summary>
        /// Five keys in five different categories, with IDs 11, 12, 3, 10 and 14. The one with the
        /// PKEY_ prefix is built the same way as the DEVPKEY_ ones.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_DeviceInterface_PrinterDriverName = DEFINE_DEVPROPKEY(0xafc47170, 0x14f5, 0x498c, 0x8f, 0x30, 0xb0, 0xd1, 0x9b, 0xe4, 0x49, 0xc6, 11);
        public static readonly PropertyKey DEVPKEY_DeviceInterface_PrinterPortName = DEFINE_DEVPROPKEY(0xeec7b761, 0x6f94, 0x41b1, 0x94, 0x9f, 0xc7, 0x29, 0x72, 0x0d, 0xd1, 0x3c, 12);
        public static readonly PropertyKey DEVPKEY_DeviceInterface_PrinterEnumerationFlag = DEFINE_DEVPROPKEY(0xa00742a1, 0xcd8c, 0x4b37, 0x95, 0xab, 0x70, 0x75, 0x55, 0x87, 0x76, 0x7a, 3);
        public static readonly PropertyKey PKEY_DeviceInterface_PrinterName = DEFINE_DEVPROPKEY(0x0a7b84ef, 0x0c27, 0x463f, 0x84, 0xef, 0x06, 0xc5, 0x07, 0x00, 0x01, 0xbe, 10);
        public static readonly PropertyKey DEVPKEY_DeviceInterface_PrinterDriverDirectory = DEFINE_DEVPROPKEY(0x847c66de, 0xb8d6, 0x4af9, 0xab, 0xc3, 0x6f, 0x4f, 0x92, 0x6b, 0xc0, 0x39, 14);

        /// <summary>
        /// Eight keys, IDs 2 through 9, share this category.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_Storage_Portable = DEFINE_DEVPROPKEY(0x4d1ebee8, 0x0803, 0x4774, 0x98, 0x42, 0xb7, 0x7d, 0xb5, 0x02, 0x65, 0xe9, 2);
        public static readonly PropertyKey DEVPKEY_Storage_Removable_Media = DEFINE_DEVPROPKEY(0x4d1ebee8, 0x0803, 0x4774, 0x98, 0x42, 0xb7, 0x7d, 0xb5, 0x02, 0x65, 0xe9, 3);
        public static readonly PropertyKey DEVPKEY_Storage_System_Critical = DEFINE_DEVPROPKEY(0x4d1ebee8, 0x0803, 0x4774, 0x98, 0x42, 0xb7, 0x7d, 0xb5, 0x02, 0x65, 0xe9, 4);
        public static readonly PropertyKey DEVPKEY_Storage_Disk_Number = DEFINE_DEVPROPKEY(0x4d1ebee8, 0x0803, 0x4774, 0x98, 0x42, 0xb7, 0x7d, 0xb5, 0x02, 0x65, 0xe9, 5);
        public static readonly PropertyKey DEVPKEY_Storage_Partition_Number = DEFINE_DEVPROPKEY(0x4d1ebee8, 0x0803, 0x4774, 0x98, 0x42, 0xb7, 0x7d, 0xb5, 0x02, 0x65, 0xe9, 6);
        public static readonly PropertyKey DEVPKEY_Storage_Mbr_Type = DEFINE_DEVPROPKEY(0x4d1ebee8, 0x0803, 0x4774, 0x98, 0x42, 0xb7, 0x7d, 0xb5, 0x02, 0x65, 0xe9, 7);
        public static readonly PropertyKey DEVPKEY_Storage_Gpt_Type = DEFINE_DEVPROPKEY(0x4d1ebee8, 0x0803, 0x4774, 0x98, 0x42, 0xb7, 0x7d, 0xb5, 0x02, 0x65, 0xe9, 8);
        public static readonly PropertyKey DEVPKEY_Storage_Gpt_Name = DEFINE_DEVPROPKEY(0x4d1ebee8, 0x0803, 0x4774, 0x98, 0x42, 0xb7, 0x7d, 0xb5, 0x02, 0x65, 0xe9, 9);

        /// <summary>
        /// A single-key category with ID 0, which the uint parameter accepts like any other number.
        /// </summary>
        public static readonly PropertyKey PKEY_AudioEngine_DeviceFormat =
            DEFINE_DEVPROPKEY(0xF19F064D, 0x082C, 0x4E27, 0xBC, 0x73, 0x68, 0x82, 0xA1, 0xBB, 0x8E, 0x4C, 0);
        /// <summary>
        /// A single-key category with ID 2.
        /// </summary>
        public static readonly PropertyKey PKEY_Devices_AudioDevice_SpeechProcessingSupported =
            DEFINE_DEVPROPKEY(0xfb1de864, 0xe06d, 0x47f4, 0x82, 0xa6, 0x8a, 0x0a, 0xef, 0x44, 0x49, 0x3c, 2);
        /// <summary>
        /// Two keys with IDs 2 and 3 share this category.
        /// </summary>
        public static readonly PropertyKey PKEY_Devices_Panel_PanelId =
            DEFINE_DEVPROPKEY(0x8dbc9c86, 0x97a9, 0x4bff, 0x9b, 0xc6, 0xbf, 0xe9, 0x5d, 0x3e, 0x6d, 0xad, 2);
        public static readonly PropertyKey PKEY_Devices_Panel_PanelGroup =
            DEFINE_DEVPROPKEY(0x8dbc9c86, 0x97a9, 0x4bff, 0x9b, 0xc6, 0xbf, 0xe9, 0x5d, 0x3e, 0x6d, 0xad, 3);
        /// <summary>
        /// Six keys, IDs 2 through 7, share this category. The ID 5 key reuses the name of the ID 3
        /// key with a 2 appended, but the two remain separate pairs.
        /// </summary>
        public static readonly PropertyKey PKEY_Devices_AudioDevice_RawProcessingSupported =
            DEFINE_DEVPROPKEY(0x8943b373, 0x388c, 0x4395, 0xb5, 0x57, 0xbc, 0x6d, 0xba, 0xff, 0xaf, 0xdb, 2);
        public static readonly PropertyKey PKEY_Devices_AudioDevice_Microphone_SensitivityInDbfs =
            DEFINE_DEVPROPKEY(0x8943b373, 0x388c, 0x4395, 0xb5, 0x57, 0xbc, 0x6d, 0xba, 0xff, 0xaf, 0xdb, 3);
        public static readonly PropertyKey PKEY_Devices_AudioDevice_Microphone_SignalToNoiseRatioInDb =
            DEFINE_DEVPROPKEY(0x8943b373, 0x388c, 0x4395, 0xb5, 0x57, 0xbc, 0x6d, 0xba, 0xff, 0xaf, 0xdb, 4);
        public static readonly PropertyKey PKEY_Devices_AudioDevice_Microphone_SensitivityInDbfs2 =
            DEFINE_DEVPROPKEY(0x8943b373, 0x388c, 0x4395, 0xb5, 0x57, 0xbc, 0x6d, 0xba, 0xff, 0xaf, 0xdb, 5);
        public static readonly PropertyKey PKEY_Devices_AudioDevice_Microphone_IsFarField =
            DEFINE_DEVPROPKEY(0x8943b373, 0x388c, 0x4395, 0xb5, 0x57, 0xbc, 0x6d, 0xba, 0xff, 0xaf, 0xdb, 6);
        public static readonly PropertyKey PKEY_Devices_AudioDevice_Microphone_EqCoefficientsDb =
            DEFINE_DEVPROPKEY(0x8943b373, 0x388c, 0x4395, 0xb5, 0x57, 0xbc, 0x6d, 0xba, 0xff, 0xaf, 0xdb, 7);
        /// <summary>
        /// Ten keys with consecutive IDs 0 through 9 share this category.
        /// </summary>
        public static readonly PropertyKey PKEY_AudioEndpoint_FormFactor =
            DEFINE_DEVPROPKEY(0x1da5d803, 0xd492, 0x4edd, 0x8c, 0x23, 0xe0, 0xc0, 0xff, 0xee, 0x7f, 0x0e, 0);
        public static readonly PropertyKey PKEY_AudioEndpoint_ControlPanelPageProvider =
            DEFINE_DEVPROPKEY(0x1da5d803, 0xd492, 0x4edd, 0x8c, 0x23, 0xe0, 0xc0, 0xff, 0xee, 0x7f, 0x0e, 1);
        public static readonly PropertyKey PKEY_AudioEndpoint_Association =
            DEFINE_DEVPROPKEY(0x1da5d803, 0xd492, 0x4edd, 0x8c, 0x23, 0xe0, 0xc0, 0xff, 0xee, 0x7f, 0x0e, 2);
        public static readonly PropertyKey PKEY_AudioEndpoint_PhysicalSpeakers =
            DEFINE_DEVPROPKEY(0x1da5d803, 0xd492, 0x4edd, 0x8c, 0x23, 0xe0, 0xc0, 0xff, 0xee, 0x7f, 0x0e, 3);
        public static readonly PropertyKey PKEY_AudioEndpoint_GUID =
            DEFINE_DEVPROPKEY(0x1da5d803, 0xd492, 0x4edd, 0x8c, 0x23, 0xe0, 0xc0, 0xff, 0xee, 0x7f, 0x0e, 4);
        public static readonly PropertyKey PKEY_AudioEndpoint_Disable_SysFx =
            DEFINE_DEVPROPKEY(0x1da5d803, 0xd492, 0x4edd, 0x8c, 0x23, 0xe0, 0xc0, 0xff, 0xee, 0x7f, 0x0e, 5);
        public static readonly PropertyKey PKEY_AudioEndpoint_FullRangeSpeakers =
            DEFINE_DEVPROPKEY(0x1da5d803, 0xd492, 0x4edd, 0x8c, 0x23, 0xe0, 0xc0, 0xff, 0xee, 0x7f, 0x0e, 6);
        public static readonly PropertyKey PKEY_AudioEndpoint_Supports_EventDriven_Mode =
            DEFINE_DEVPROPKEY(0x1da5d803, 0xd492, 0x4edd, 0x8c, 0x23, 0xe0, 0xc0, 0xff, 0xee, 0x7f, 0x0e, 7);
        public static readonly PropertyKey PKEY_AudioEndpoint_JackSubType =
            DEFINE_DEVPROPKEY(0x1da5d803, 0xd492, 0x4edd, 0x8c, 0x23, 0xe0, 0xc0, 0xff, 0xee, 0x7f, 0x0e, 8);
        public static readonly PropertyKey PKEY_AudioEndpoint_Default_VolumeInDb =
            DEFINE_DEVPROPKEY(0x1da5d803, 0xd492, 0x4edd, 0x8c, 0x23, 0xe0, 0xc0, 0xff, 0xee, 0x7f, 0x0e, 9);
        /// <summary>
        /// Two keys, IDs 2 and 3, share this category.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_KsAudio_PacketSize_Constraints = DEFINE_DEVPROPKEY(0x13e004d6, 0xb066, 0x43bd, 0x91, 0x3b, 0xa4, 0x15, 0xcd, 0x13, 0xda, 0x87, 2);
        public static readonly PropertyKey DEVPKEY_KsAudio_Controller_DeviceInterface_Path = DEFINE_DEVPROPKEY(0x13e004d6, 0xb066, 0x43bd, 0x91, 0x3b, 0xa4, 0x15, 0xcd, 0x13, 0xda, 0x87, 3);

        /// <summary>
        /// A single-key category with ID 1.
        /// </summary>
        public static readonly PropertyKey PROCESSOR_NUMBER_PKEY = DEFINE_DEVPROPKEY(0x5724c81d, 0xd5af, 0x4c1f, 0xa1, 0x03, 0xa0, 0x6e, 0x28, 0xf2, 0x04, 0xc6, 1);
        /// <summary>
        /// Six keys, IDs 2 through 7, share this category.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_DeviceInterface_HID_UsagePage = DEFINE_DEVPROPKEY(0xcbf38310, 0x4a17, 0x4310, 0xa1, 0xeb, 0x24, 0x7f, 0x0b, 0x67, 0x59, 0x3b, 2);
        public static readonly PropertyKey DEVPKEY_DeviceInterface_HID_UsageId = DEFINE_DEVPROPKEY(0xcbf38310, 0x4a17, 0x4310, 0xa1, 0xeb, 0x24, 0x7f, 0x0b, 0x67, 0x59, 0x3b, 3);
        public static readonly PropertyKey DEVPKEY_DeviceInterface_HID_IsReadOnly = DEFINE_DEVPROPKEY(0xcbf38310, 0x4a17, 0x4310, 0xa1, 0xeb, 0x24, 0x7f, 0x0b, 0x67, 0x59, 0x3b, 4);
        public static readonly PropertyKey DEVPKEY_DeviceInterface_HID_VendorId = DEFINE_DEVPROPKEY(0xcbf38310, 0x4a17, 0x4310, 0xa1, 0xeb, 0x24, 0x7f, 0x0b, 0x67, 0x59, 0x3b, 5);
        public static readonly PropertyKey DEVPKEY_DeviceInterface_HID_ProductId = DEFINE_DEVPROPKEY(0xcbf38310, 0x4a17, 0x4310, 0xa1, 0xeb, 0x24, 0x7f, 0x0b, 0x67, 0x59, 0x3b, 6);
        public static readonly PropertyKey DEVPKEY_DeviceInterface_HID_VersionNumber = DEFINE_DEVPROPKEY(0xcbf38310, 0x4a17, 0x4310, 0xa1, 0xeb, 0x24, 0x7f, 0x0b, 0x67, 0x59, 0x3b, 7);

        /// <summary>
        /// Two different categories, each used once with ID 2.
        /// </summary>
        public static readonly PropertyKey WPD_OBJECT_ID = DEFINE_DEVPROPKEY(0xEF6B490D, 0x5CD8, 0x437A, 0xAF, 0xFC, 0xDA, 0x8B, 0x60, 0xEE, 0x4A, 0x3C, 2);
        public static readonly PropertyKey WPD_FUNCTIONAL_OBJECT_CATEGORY = DEFINE_DEVPROPKEY(0x8F052D93, 0xABCA, 0x4FC5, 0xA5, 0xAC, 0xB0, 0x1D, 0xF4, 0xDB, 0xE5, 0x98, 2);

        /// <summary>
        /// Two keys share this category with IDs 2 and 11; no field uses 3 through 10.
        /// </summary>
        public static readonly PropertyKey SENSOR_PROPERTY_TYPE = DEFINE_DEVPROPKEY(0x7f8383ec, 0xd3ec, 0x495c, 0xa8, 0xcf, 0xb8, 0xbb, 0xe8, 0x5c, 0x29, 0x20, 2);
        public static readonly PropertyKey SENSOR_PROPERTY_CONNECTION_TYPE = DEFINE_DEVPROPKEY(0x7f8383ec, 0xd3ec, 0x495c, 0xa8, 0xcf, 0xb8, 0xbb, 0xe8, 0x5c, 0x29, 0x20, 11);


        /// <summary>
        /// Eighteen keys built by DEFINE_PCI_ROOT_BUS_DEVPKEY with consecutive IDs 1 to 18. The
        /// helper supplies the category, so each line states only its number, and the next unused
        /// number is 19.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_PciRootBus_SecondaryInterface = DEFINE_PCI_ROOT_BUS_DEVPKEY(1);
        public static readonly PropertyKey DEVPKEY_PciRootBus_CurrentSpeedAndMode = DEFINE_PCI_ROOT_BUS_DEVPKEY(2);
        public static readonly PropertyKey DEVPKEY_PciRootBus_SupportedSpeedsAndModes = DEFINE_PCI_ROOT_BUS_DEVPKEY(3);
        public static readonly PropertyKey DEVPKEY_PciRootBus_DeviceIDMessagingCapable = DEFINE_PCI_ROOT_BUS_DEVPKEY(4);
        public static readonly PropertyKey DEVPKEY_PciRootBus_SecondaryBusWidth = DEFINE_PCI_ROOT_BUS_DEVPKEY(5);
        public static readonly PropertyKey DEVPKEY_PciRootBus_ExtendedConfigAvailable = DEFINE_PCI_ROOT_BUS_DEVPKEY(6);
        public static readonly PropertyKey DEVPKEY_PciRootBus_ExtendedPCIConfigOpRegionSupport = DEFINE_PCI_ROOT_BUS_DEVPKEY(7);
        public static readonly PropertyKey DEVPKEY_PciRootBus_ASPMSupport = DEFINE_PCI_ROOT_BUS_DEVPKEY(8);
        public static readonly PropertyKey DEVPKEY_PciRootBus_ClockPowerManagementSupport = DEFINE_PCI_ROOT_BUS_DEVPKEY(9);
        public static readonly PropertyKey DEVPKEY_PciRootBus_PCISegmentGroupsSupport = DEFINE_PCI_ROOT_BUS_DEVPKEY(10);
        public static readonly PropertyKey DEVPKEY_PciRootBus_MSISupport = DEFINE_PCI_ROOT_BUS_DEVPKEY(11);
        public static readonly PropertyKey DEVPKEY_PciRootBus_PCIExpressNativeHotPlugControl = DEFINE_PCI_ROOT_BUS_DEVPKEY(12);
        public static readonly PropertyKey DEVPKEY_PciRootBus_SHPCNativeHotPlugControl = DEFINE_PCI_ROOT_BUS_DEVPKEY(13);
        public static readonly PropertyKey DEVPKEY_PciRootBus_PCIExpressNativePMEControl = DEFINE_PCI_ROOT_BUS_DEVPKEY(14);
        public static readonly PropertyKey DEVPKEY_PciRootBus_PCIExpressAERControl = DEFINE_PCI_ROOT_BUS_DEVPKEY(15);
        public static readonly PropertyKey DEVPKEY_PciRootBus_PCIExpressCapabilityControl = DEFINE_PCI_ROOT_BUS_DEVPKEY(16);
        public static readonly PropertyKey DEVPKEY_PciRootBus_NativePciExpressControl = DEFINE_PCI_ROOT_BUS_DEVPKEY(17);
        public static readonly PropertyKey DEVPKEY_PciRootBus_SystemMsiSupport = DEFINE_PCI_ROOT_BUS_DEVPKEY(18);

        /// <summary>
        /// Forty-seven keys built by DEFINE_PCI_DEVICE_DEVPKEY with IDs 1 to 47 and no gaps. The
        /// category is fixed inside the helper, so changing it there changes all 47 keys at once.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_PciDevice_DeviceType = DEFINE_PCI_DEVICE_DEVPKEY(1);
        public static readonly PropertyKey DEVPKEY_PciDevice_CurrentSpeedAndMode = DEFINE_PCI_DEVICE_DEVPKEY(2);
        public static readonly PropertyKey DEVPKEY_PciDevice_BaseClass = DEFINE_PCI_DEVICE_DEVPKEY(3);
        public static readonly PropertyKey DEVPKEY_PciDevice_SubClass = DEFINE_PCI_DEVICE_DEVPKEY(4);
        public static readonly PropertyKey DEVPKEY_PciDevice_ProgIf = DEFINE_PCI_DEVICE_DEVPKEY(5);
        public static readonly PropertyKey DEVPKEY_PciDevice_CurrentPayloadSize = DEFINE_PCI_DEVICE_DEVPKEY(6);
        public static readonly PropertyKey DEVPKEY_PciDevice_MaxPayloadSize = DEFINE_PCI_DEVICE_DEVPKEY(7);
        public static readonly PropertyKey DEVPKEY_PciDevice_MaxReadRequestSize = DEFINE_PCI_DEVICE_DEVPKEY(8);
        public static readonly PropertyKey DEVPKEY_PciDevice_CurrentLinkSpeed = DEFINE_PCI_DEVICE_DEVPKEY(9);
        public static readonly PropertyKey DEVPKEY_PciDevice_CurrentLinkWidth = DEFINE_PCI_DEVICE_DEVPKEY(10);
        public static readonly PropertyKey DEVPKEY_PciDevice_MaxLinkSpeed = DEFINE_PCI_DEVICE_DEVPKEY(11);
        public static readonly PropertyKey DEVPKEY_PciDevice_MaxLinkWidth = DEFINE_PCI_DEVICE_DEVPKEY(12);
        public static readonly PropertyKey DEVPKEY_PciDevice_ExpressSpecVersion = DEFINE_PCI_DEVICE_DEVPKEY(13);
        public static readonly PropertyKey DEVPKEY_PciDevice_InterruptSupport = DEFINE_PCI_DEVICE_DEVPKEY(14);
        public static readonly PropertyKey DEVPKEY_PciDevice_InterruptMessageMaximum = DEFINE_PCI_DEVICE_DEVPKEY(15);
        public static readonly PropertyKey DEVPKEY_PciDevice_BarTypes = DEFINE_PCI_DEVICE_DEVPKEY(16);
        public static readonly PropertyKey DEVPKEY_PciDevice_AERCapabilityPresent = DEFINE_PCI_DEVICE_DEVPKEY(17);
        public static readonly PropertyKey DEVPKEY_PciDevice_FirmwareErrorHandling = DEFINE_PCI_DEVICE_DEVPKEY(18);
        public static readonly PropertyKey DEVPKEY_PciDevice_Uncorrectable_Error_Mask = DEFINE_PCI_DEVICE_DEVPKEY(19);
        public static readonly PropertyKey DEVPKEY_PciDevice_Uncorrectable_Error_Severity = DEFINE_PCI_DEVICE_DEVPKEY(20);
        public static readonly PropertyKey DEVPKEY_PciDevice_Correctable_Error_Mask = DEFINE_PCI_DEVICE_DEVPKEY(21);
        public static readonly PropertyKey DEVPKEY_PciDevice_ECRC_Errors = DEFINE_PCI_DEVICE_DEVPKEY(22);
        public static readonly PropertyKey DEVPKEY_PciDevice_Error_Reporting = DEFINE_PCI_DEVICE_DEVPKEY(23);
        public static readonly PropertyKey DEVPKEY_PciDevice_RootError_Reporting = DEFINE_PCI_DEVICE_DEVPKEY(24);
        public static readonly PropertyKey DEVPKEY_PciDevice_S0WakeupSupported = DEFINE_PCI_DEVICE_DEVPKEY(25);
        public static readonly PropertyKey DEVPKEY_PciDevice_SriovSupport = DEFINE_PCI_DEVICE_DEVPKEY(26);
        public static readonly PropertyKey DEVPKEY_PciDevice_Label_Id = DEFINE_PCI_DEVICE_DEVPKEY(27);
        public static readonly PropertyKey DEVPKEY_PciDevice_Label_String = DEFINE_PCI_DEVICE_DEVPKEY(28);
        public static readonly PropertyKey DEVPKEY_PciDevice_AcsSupport = DEFINE_PCI_DEVICE_DEVPKEY(29);
        public static readonly PropertyKey DEVPKEY_PciDevice_AriSupport = DEFINE_PCI_DEVICE_DEVPKEY(30);
        public static readonly PropertyKey DEVPKEY_PciDevice_AcsCompatibleUpHierarchy = DEFINE_PCI_DEVICE_DEVPKEY(31);
        public static readonly PropertyKey DEVPKEY_PciDevice_AcsCapabilityRegister = DEFINE_PCI_DEVICE_DEVPKEY(32);
        public static readonly PropertyKey DEVPKEY_PciDevice_AtsSupport = DEFINE_PCI_DEVICE_DEVPKEY(33);
        public static readonly PropertyKey DEVPKEY_PciDevice_RequiresReservedMemoryRegion = DEFINE_PCI_DEVICE_DEVPKEY(34);
        public static readonly PropertyKey DEVPKEY_PciDevice_AtomicsSupported = DEFINE_PCI_DEVICE_DEVPKEY(35);
        public static readonly PropertyKey DEVPKEY_PciDevice_SupportedLinkSubState = DEFINE_PCI_DEVICE_DEVPKEY(36);
        public static readonly PropertyKey DEVPKEY_PciDevice_OnPostPath = DEFINE_PCI_DEVICE_DEVPKEY(37);
        public static readonly PropertyKey DEVPKEY_PciDevice_D3ColdSupport = DEFINE_PCI_DEVICE_DEVPKEY(38);
        public static readonly PropertyKey DEVPKEY_PciDevice_VirtualChannelControlRegisters = DEFINE_PCI_DEVICE_DEVPKEY(39);
        public static readonly PropertyKey DEVPKEY_PciDevice_SerialNumber = DEFINE_PCI_DEVICE_DEVPKEY(40);
        public static readonly PropertyKey DEVPKEY_PciDevice_UsbDvsecPortType = DEFINE_PCI_DEVICE_DEVPKEY(41);
        public static readonly PropertyKey DEVPKEY_PciDevice_UsbDvsecPortSpecificAttributes = DEFINE_PCI_DEVICE_DEVPKEY(42);
        public static readonly PropertyKey DEVPKEY_PciDevice_UsbComponentRelation = DEFINE_PCI_DEVICE_DEVPKEY(43);
        public static readonly PropertyKey DEVPKEY_PciDevice_UsbHostRouterName = DEFINE_PCI_DEVICE_DEVPKEY(44);
        public static readonly PropertyKey DEVPKEY_PciDevice_ParentSerialNumber = DEFINE_PCI_DEVICE_DEVPKEY(45);
        public static readonly PropertyKey DEVPKEY_PciDevice_SupportsDmwrOnEntireDeviceTree = DEFINE_PCI_DEVICE_DEVPKEY(46);
        /// <summary>
        /// Last PCI device key; 47 is the highest number passed to DEFINE_PCI_DEVICE_DEVPKEY, so
        /// the next free one is 48.
        /// </summary>
        public static readonly PropertyKey DEVPKEY_PciDevice_IsTunneledDevice = DEFINE_PCI_DEVICE_DEVPKEY(47);
}
}
