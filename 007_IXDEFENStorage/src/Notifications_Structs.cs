/*
 * Memory layout of a Virtual Disk Service notification: a target type followed by a union of
 * per-target payloads. Code reading a notification checks Type and then reads only the
 * TypedNotifications member for that target. Every payload begins with its event code followed by
 * identifiers, so field order and types must stay as declared.
 */
using System;
using System.Runtime.InteropServices;

namespace IXDEFEN.Storage
{
    /// <summary>
    /// Uses the default sequential layout, so TypedNotifications sits directly after the
    /// target-type field.
    /// </summary>
    internal struct VDS_NOTIFICATION
    {
        public VDS_NOTIFICATION_TARGET_TYPE Type;
        public TypedNotifications TypedNotifications;
    }

    /// <summary>
    /// Every member overlays offset 0, which makes this a union. Its size is that of the largest
    /// payload. Reading a member other than the one Type names reinterprets the same bytes as a
    /// different struct.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    internal struct TypedNotifications
    {
        /// <summary>
        /// Valid only when Type is VDS_NTT_PACK. Each following member likewise pairs with its own
        /// target type.
        /// </summary>
        [FieldOffset(0)] public PackNotification Pack;
        [FieldOffset(0)] public DiskNotification Disk;
        [FieldOffset(0)] public VolumeNotification Volume;
        [FieldOffset(0)] public PartitionNotification Partition;
        [FieldOffset(0)] public DriveLetterNotification DriveLetter;
        [FieldOffset(0)] public FileSystemNotification FileSystem;
        [FieldOffset(0)] public MountPointNotification MountPoint;
        [FieldOffset(0)] public SubSystemNotification SubSystem;
        [FieldOffset(0)] public ControllerNotification Controller;
        [FieldOffset(0)] public DriveNotification Drive;
        [FieldOffset(0)] public LunNotification Lun;
        [FieldOffset(0)] public PortNotification Port;
        [FieldOffset(0)] public PortalNotification Portal;
        [FieldOffset(0)] public TargetNotification Target;
        [FieldOffset(0)] public PortalGroupNotification PortalGroup;
        [FieldOffset(0)] public ServiceNotification Service;
    }

    internal struct PackNotification : INotification
    {
        public PackEvent Event;
        public Guid PackID;
    }

    internal struct VolumeNotification : INotification
    {
        public VolumeEvent Event;
        public Guid VolumeID;
        public Guid PlexID;
        /// <summary>
        /// Progress percentage, meaningful for the rebuilding-progress event.
        /// </summary>
        public int PercentCompleted;
    }

    internal struct DiskNotification : INotification
    {
        public DiskEvent Event;
        public Guid DiskID;
    }

    internal struct PartitionNotification : INotification
    {
        public PartitionEvent Event;
        public Guid DiskID;
        /// <summary>
        /// A partition has no identifier of its own here. It is identified by its disk plus its
        /// starting offset.
        /// </summary>
        public long StartingOffset;
    }

    internal struct DriveLetterNotification : INotification
    {
        public DriveLetterEvent Event;
        public char Letter;
        public Guid VolumeID;
    }

    internal struct FileSystemNotification : INotification
    {
        public FileSystemEvent Event;
        public Guid VolumeID;
        /// <summary>
        /// Progress percentage for the format and shrinking progress events.
        /// </summary>
        public int PercentCompleted;
    }

    internal struct MountPointNotification : INotification
    {
        public MountPointEvent Event;
        public Guid VolumeID;
    }

    internal struct SubSystemNotification : INotification
    {
        public SubSystemEvent Event;
        public Guid SubSystemID;
    }

    internal struct ControllerNotification : INotification
    {
        public ControllerEvent Event;
        public Guid ControllerID;
    }

    internal struct DriveNotification : INotification
    {
        public DriveEvent Event;
        public Guid DriveID;
    }

    internal struct LunNotification : INotification
    {
        public LunEvent Event;
        public Guid LunID;
    }

    internal struct PortNotification : INotification
    {
        public PortEvent Event;
        public Guid PortID;
    }

    internal struct PortalNotification : INotification
    {
        public PortalEvent Event;
        public Guid PortalID;
    }

    internal struct TargetNotification : INotification
    {
        public TargetEvent Event;
        public Guid TargetID;
    }

    internal struct PortalGroupNotification : INotification
    {
        public PortalGroupEvent Event;
        public Guid PortalGroupID;
    }

    internal struct ServiceNotification : INotification
    {
        public ServiceEvent Event;
        /// <summary>
        /// Tells the receiver what to do when the service reports being out of sync.
        /// </summary>
        public ServiceRecoveryAction RecoveryAction;
    }
}
