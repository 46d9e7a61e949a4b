/*
 * Numeric codes used in Virtual Disk Service notifications. The target type tells which kind of
 * object a notification concerns. Each per-target enum lists that target's event codes. The
 * numbers are read straight from notification data, so they must match the service's values, and
 * renumbering any member would misread notifications.
 */
namespace IXDEFEN.Storage
{
    /// <summary>
    /// Matches VDS_NOTIFICATION.Type and decides which member of TypedNotifications holds
    /// meaningful data.
    /// </summary>
    internal enum VDS_NOTIFICATION_TARGET_TYPE
    {
        VDS_NTT_UNKNOWN = 0,
        VDS_NTT_PACK = 10,
        VDS_NTT_VOLUME = 11,
        VDS_NTT_DISK = 13,
        VDS_NTT_PARTITION = 60,
        VDS_NTT_DRIVE_LETTER = 61,
        VDS_NTT_FILE_SYSTEM = 62,
        VDS_NTT_MOUNT_POINT = 63,
        /// <summary>
        /// Members are declared out of numeric order. Only the assigned values matter, not their
        /// position.
        /// </summary>
        VDS_NTT_SUB_SYSTEM = 30,
        VDS_NTT_CONTROLLER = 31,
        VDS_NTT_DRIVE = 32,
        VDS_NTT_LUN = 33,
        VDS_NTT_PORT = 35,
        VDS_NTT_PORTAL = 36,
        VDS_NTT_TARGET = 37,
        VDS_NTT_PORTAL_GROUP = 38,
        VDS_NTT_SERVICE = 200,
    }

    /// <summary>
    /// Unlike the other event enums, this one is public.
    /// </summary>
    public enum PackEvent
    {
        PackArrived = 1,
        PackDeparted = 2,
        PackModified = 3
    }

    internal enum VolumeEvent
    {
        /// <summary>
        /// Event codes continue one sequence across target enums: pack 1–3, volume 4–7, disk 8–10,
        /// partition 11–13. The Event field is read with the enum that matches the notification's
        /// target type.
        /// </summary>
        VolumeArrived = 4,
        VolumeDeparted = 5,
        VolumeModified = 6,
        VolumeRebuildingProgress = 7,
        Unknown = 203
    }

    internal enum DiskEvent
    {
        DiskArrived = 8,
        DiskDeparted = 9,
        DiskModified = 10,
    }

    internal enum PartitionEvent
    {
        PartitionArrived = 11,
        PartitionDeparted = 12,
        PartitionModified = 13,
    }

    internal enum DriveLetterEvent
    {
        DriveLetterFreed = 201,
        DriveLetterAssigned = 202,
    }

    internal enum FileSystemEvent
    {
        FileSystemModified = 203,
        FileSystemFormatProgress = 204,
        FileSystemShrinkingProgress = 206,
    }

    internal enum MountPointEvent
    {
        MountPointsChanged = 205,
    }

    internal enum SubSystemEvent
    {
        SubSystemArrived = 101,
        SubSystemDeparted = 102,
        SubSystemModified = 151,
    }

    internal enum ControllerEvent
    {
        ControllerArrived = 103,
        ControllerDeparted = 104,
        ControllerModified = 350,
        ControllerRemoved = 351
    }

    internal enum DriveEvent
    {
        DriveArrived = 105,
        DriveDeparted = 106,
        DriveModified = 107,
        DriveRemoved = 354,
    }

    internal enum LunEvent
    {
        LunArrived = 108,
        LunDeparted = 109,
        LunModified = 110,
    }

    internal enum PortEvent
    {
        PortArrived = 121,
        PortDeparted = 122,
        PortModified = 352,
        PortRemoved = 353,
    }

    internal enum PortalEvent
    {
        PortalArrived = 123,
        PortalDeparted = 124,
        PortalModified = 125,
    }

    internal enum TargetEvent
    {
        TargetArrived = 126,
        TargetDeparted = 127,
        TargetModified = 128,
    }

    internal enum PortalGroupEvent
    {
        PortalGroupArrived = 129,
        PortalGroupDeparted = 130,
        PortalGroupModified = 131,
    }

    internal enum ServiceEvent
    {
        ServiceOutOfSync = 301,
    }

    /// <summary>
    /// Carried in ServiceNotification alongside ServiceOutOfSync.
    /// </summary>
    internal enum ServiceRecoveryAction
    {
        Unknown = 0,
        Refresh = 1,
        Restart = 2
    }
}
