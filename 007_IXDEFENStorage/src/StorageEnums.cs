/*
 * Enumerations for disk, volume and partition states, file-system kinds, GPT attributes and LUN
 * reservation. Their values must match those the storage service reports.
 */
using System;

namespace IXDEFEN.Storage
{
    public enum DiskStatus
    {
        Unknown = 0,
        Online = 1,
        NotReady = 2,
        NoMedia = 3,
        Failed = 5,
        Missing = 6,
        /// <summary>
        /// Offline is declared after Missing, but only its value 4 matters.
        /// </summary>
        Offline = 4,
    }

    public enum FileSystemType
    {
        Unknown = 0,
        RAW = 1,
        FAT = 2,
        FAT32 = 3,
        NTFS = 4,
        CDFS = 5,
        UDF = 6,
        exFAT = 7,
    }

    /// <summary>
    /// Flags stored as a 64-bit mask. Attributes combine bitwise, for example BasicDataHidden |
    /// BasicDataNoDriveLetter = 0xC000000000000000.
    /// </summary>
    [Flags]
    public enum GptPartitionAttributes : ulong
    {
        None = 0x0000000000000000,
        PlatformRequired = 0x0000000000000001,
        BasicDataHidden = 0x4000000000000000,
        BasicDataReadOnly = 0x1000000000000000,
        BasicDataShadowCopy = 0x2000000000000000,
        BasicDataNoDriveLetter = 0x8000000000000000,
    }

    internal enum LUNReserveMode
    {
        None = 0,
        Exclusive_RW = 1,
        Exclusive_RO = 2,
        Shared_RO = 3,
        Shared_RW = 4,
    }

    /// <summary>
    /// Because RAW shares Unknown's value, a comparison with RAW is also true for Unknown.
    /// </summary>
    public enum PartitionStyle
    {
        Unknown = 0,
        MBR = 1,
        GPT = 2,
        /// <summary>
        /// The service reports a disk without a partition table as unknown.
        /// </summary>
        RAW = Unknown,
    }

    internal enum Transitionstate
    {
        Unknown = 0,
        Stable = 1,
        Extending = 2,
        Shrinking = 3,
        Reconfiging = 4,
        Restriping = 5,
    }

    /// <summary>
    /// There is no value 2. Statuses are numbered like the matching DiskStatus members.
    /// </summary>
    public enum VolumeStatus
    {
        Unknown = 0,
        Online = 1,
        NoMedia = 3,
        Failed = 5,
        Offline = 4,
    }

    internal enum VolumeType
    {
        Unknown = 0,
        Simple = 10,
        Span = 11,
        Stripe = 12,
        Mirror = 13,
        Parity = 14,
    }
}
