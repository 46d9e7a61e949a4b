/*
 * Native flags, notification actions, filter headers and device-event payloads used with the
 * Windows Configuration Manager API. Most enums set explicit values. Those that do not take 0, 1,
 * 2 and so on from their declared order, so reordering their members changes the numbers passed
 * across the native boundary. Structs keep C#'s default sequential layout, so field order fixes
 * their memory layout.
 */
using System;

namespace IXDEFEN.Devices.Native
{
    /// <summary>
    /// Takes the implicit values 0 and 1, the same as CM_ENUMERATE_CLASSES, but the two are
    /// separate types and cannot be mixed without a cast.
    /// </summary>
    internal enum CM_CLASS_PROPERTY
    {
        INSTALLER,
        INTERFACE
    }

    internal enum CM_ENUMERATE_CLASSES
    {
        INSTALLER,
        INTERFACE
    }

    [Flags]
    internal enum CM_GETIDLIST_FILTER
    {
        /// <summary>
        /// Zero sets no filter bit.
        /// </summary>
        NONE = 0x00000000,
        ENUMERATOR = 0x00000001,   // Enumerator
        SERVICE = 0x00000002,   // Service
        EJECTRELATIONS = 0x00000004,   // EjectionRelations
        REMOVALRELATIONS = 0x00000008,   // RemovalRelations
        POWERRELATIONS = 0x00000010,   // PowerRelations
        BUSRELATIONS = 0x00000020,   // BusRelations

        /// <summary>
        /// Sets bit 0x40 together with 0x10000000. Including it in BITS makes that union
        /// 0x100003FF: the bits 0x1 through 0x200, plus the high bit.
        /// </summary>
        DONOTGENERATE = 0x10000040,   // Flags that should always be filtered out

        TRANSPORTRELATIONS = 0x00000080,   // TransportRelations
        PRESENT = 0x00000100,   // RejectPresentDevices
        CLASS = 0x00000200,   // RejectClassDevices

        //
        // Union of all filters in the family.
        //

        BITS = EJECTRELATIONS | REMOVALRELATIONS | POWERRELATIONS | BUSRELATIONS
                    | ENUMERATOR | SERVICE | TRANSPORTRELATIONS | PRESENT | CLASS
                    | DONOTGENERATE
    }

    /// <summary>
    /// Each member is the previous one plus one, so the values run from 0 to 9, e.g.
    /// DEVICECUSTOMEVENT is 6. Inserting a member would shift every later value.
    /// </summary>
    internal enum CM_NOTIFY_ACTION
    {
        DEVICEINTERFACEARRIVAL = 0,
        DEVICEINTERFACEREMOVAL = (DEVICEINTERFACEARRIVAL + 1),
        DEVICEQUERYREMOVE = (DEVICEINTERFACEREMOVAL + 1),
        DEVICEQUERYREMOVEFAILED = (DEVICEQUERYREMOVE + 1),
        DEVICEREMOVEPENDING = (DEVICEQUERYREMOVEFAILED + 1),
        DEVICEREMOVECOMPLETE = (DEVICEREMOVEPENDING + 1),
        DEVICECUSTOMEVENT = (DEVICEREMOVECOMPLETE + 1),
        DEVICEINSTANCEENUMERATED = (DEVICECUSTOMEVENT + 1),
        DEVICEINSTANCESTARTED = (DEVICEINSTANCEENUMERATED + 1),
        DEVICEINSTANCEREMOVED = (DEVICEINSTANCESTARTED + 1)
    }

    /// <summary>
    /// Holds only the filter type and a reserved field; the data for each filter type is declared
    /// in separate structs.
    /// </summary>
    internal struct CM_NOTIFY_EVENT_DATA
    {
        public CM_NOTIFY_FILTER_TYPE FilterType;
        public int Reserved;
    }

    internal struct CM_NOTIFY_EVENT_DATA_SOURCE_DEVICE_HANDLE
    {
        public Guid EventGuid;
        public int NameOffset;
        public int DataSize;
    }

    internal struct CM_NOTIFY_EVENT_DATA_SOURCE_DEVICE_INTERFACE
    {
        public Guid ClassGuid;
    }

    internal struct CM_NOTIFY_FILTER
    {
        public int cbSize;
        public CM_NOTIFY_FILTER_FLAG Flags;
        public CM_NOTIFY_FILTER_TYPE FilterType;
        public int Reserved;
    }

    internal struct CM_NOTIFY_FILTER_DEVICE_HANDLE
    {
        public IntPtr hTarget;
    }

    internal struct CM_NOTIFY_FILTER_DEVICE_INTERFACE
    {
        public Guid ClassGuid;
    }

    internal enum CM_NOTIFY_FILTER_FLAG
    {
        ALL_INTERFACE_CLASSES = 0x00000001,
        ALL_DEVICE_INSTANCES = 0x00000002
    }

    internal enum CM_NOTIFY_FILTER_TYPE
    {
        DEVICEINTERFACE = 0,              // Common device interface events.  A guid must be provided.
        DEVICEHANDLE = 1,                     // Common device handle events.  A device handle must be provided.
        DEVICEINSTANCE = 2                  // Global events that are not guid or target handle specific.  Currently
                                            // it is limited to PnP device instance creation.
    }

    internal enum CM_GET_DEVICE_INTERFACE_LIST
    {
        PRESENT,
        ALL_DEVICES
    }

    /// <summary>
    /// NORMAL is zero, and BITS is 0x7, the union of the other three flags.
    /// </summary>
    [Flags]
    internal enum CM_LOCATE_DEVNODE
    {
        NORMAL = 0x00000000,
        PHANTOM = 0x00000001,
        CANCELREMOVE = 0x00000002,
        NOVALIDATION = 0x00000004,
        BITS = PHANTOM | CANCELREMOVE | NOVALIDATION
    }

    public struct DEVICE_EVENT_BECOMING_READY
    {
        public Int32 Version;
        public Int32 Reason;
        public Int32 Estimated100msToReady;
    }

    /// <summary>
    /// SystemTime is private, so no code outside this struct can read it, but it still takes up its
    /// place in the layout.
    /// </summary>
    public struct DEVICE_EVENT_EXTERNAL_REQUEST
    {
        public Int32 Version;
        public Int32 DeviceClass;
        public Int16 ButtonStatus;
        public Int16 Request;
        private Int64 SystemTime;
    }

    /// <summary>
    /// UI_OK is implicitly 0 and UI_NOT_OK is 1.
    /// </summary>
    internal enum CM_REMOVE
    {
        UI_OK,
        UI_NOT_OK,
    }
}
