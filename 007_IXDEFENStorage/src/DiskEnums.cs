namespace IXDEFEN.Storage
{
    /// <summary>
    /// The disk service's storage bus types (VDS_STORAGE_BUS_TYPE).
    /// </summary>
    public enum BusType
    {
        Unknown = 0x00,
        Scsi = 0x01,
        Atapi = 0x02,
        Ata = 0x03,
        IEEE1394 = 0x04,
        Ssa = 0x05,
        Fibre = 0x06,
        Usb = 0x07,
        RAID = 0x08,
        iScsi = 0x09,
        Sas = 0x0A,
        Sata = 0x0B,
        Sd = 0x0C,
        Mmc = 0x0D,
        Virtual = 0x0E,
        FileBackedVirtual = 0x0F,
        Spaces = 0x10,
        NVMe = 0x11,
    }

    /// <summary>
    /// Device types the service reports for disks (FILE_DEVICE_*).
    /// </summary>
    public enum DeviceType
    {
        Unknown = 0x00,
        CDRom = 0x02,
        Disk = 0x07,
        DVD = 0x33,
    }

    /// <summary>
    /// Media types the service reports for disks (MEDIA_TYPE).
    /// </summary>
    public enum MediaType
    {
        Unknown = 0x00,
        RemovableMedia = 0x0B,
        FixedMedia = 0x0C,
    }

    /// <summary>
    /// The service's health values (VDS_HEALTH).
    /// </summary>
    internal enum DiskHealth
    {
        Unknown = 0,
        Healthy = 1,
        Rebuilding = 2,
        Stale = 3,
        Failing = 4,
        FailingRedundancy = 5,
        FailedRedundancy = 6,
        FailedRedundancyFailing = 7,
        Failed = 8,
        Replaced = 9,
        PendingFailure = 10,
        Degraded = 11,
    }
}
