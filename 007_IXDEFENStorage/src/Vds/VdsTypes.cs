using System;
using System.Runtime.InteropServices;

namespace IXDEFEN.Storage.Vds
{
    // Enums and structs of the disk service (vds.h) that the declared methods pass, with the
    // members read here.

    internal enum VDS_OBJECT_TYPE
    {
        /// <summary>
        /// Values are the native ones, so the gaps between members are intended; never renumber
        /// them.
        /// </summary>
        VDS_OT_VOLUME = 11,
        VDS_OT_DISK = 13,
    }

    /// <summary>
    /// Bit values must match vds.h. Native code may set bits not named here, so test single bits
    /// with masks rather than comparing whole values.
    /// </summary>
    [Flags]
    internal enum VDS_DISK_FLAG : uint
    {
        VDS_DF_READ_ONLY = 0x40,
        VDS_DF_SYSTEM_DISK = 0x80,
        VDS_DF_BOOT_DISK = 0x100,
        VDS_DF_PAGEFILE_DISK = 0x200,
        VDS_DF_HIBERNATIONFILE_DISK = 0x400,
        VDS_DF_CRASHDUMP_DISK = 0x800,
        VDS_DF_DYNAMIC = 0x2000,
        VDS_DF_CURRENT_READ_ONLY = 0x8000,
    }

    [Flags]
    internal enum VDS_VOLUME_FLAG : uint
    {
        VDS_VF_SYSTEM_VOLUME = 0x1,
        VDS_VF_BOOT_VOLUME = 0x2,
        VDS_VF_ACTIVE = 0x4,
        VDS_VF_READONLY = 0x8,
        VDS_VF_HIDDEN = 0x10,
        VDS_VF_CAN_EXTEND = 0x20,
        VDS_VF_CAN_SHRINK = 0x40,
        VDS_VF_PAGEFILE = 0x80,
        VDS_VF_HIBERNATION = 0x100,
        VDS_VF_CRASHDUMP = 0x200,
        VDS_VF_INSTALLABLE = 0x400,
        VDS_VF_FORMATTING = 0x1000,
        VDS_VF_NOT_FORMATTABLE = 0x2000,
        VDS_VF_NTFS_NOT_SUPPORTED = 0x4000,
        VDS_VF_FAT32_NOT_SUPPORTED = 0x8000,
        VDS_VF_FAT_NOT_SUPPORTED = 0x10000,
        VDS_VF_NO_DEFAULT_DRIVE_LETTER = 0x20000,
        VDS_VF_SHADOW_COPY = 0x100000,
        VDS_VF_FVE_ENABLED = 0x200000,
        VDS_VF_DIRTY = 0x400000,
        VDS_VF_REFS_NOT_SUPPORTED = 0x800000,
    }

    [Flags]
    internal enum VDS_PARTITION_FLAG : uint
    {
        VDS_PTF_SYSTEM = 0x1,
    }

    [Flags]
    internal enum VDS_FILE_SYSTEM_PROP_FLAG : uint
    {
        VDS_FPF_COMPRESSED = 0x1,
    }

    [Flags]
    internal enum VDS_FILE_SYSTEM_FORMAT_SUPPORT_FLAG : uint
    {
        VDS_FSS_DEFAULT = 0x1,
        VDS_FSS_PREVIOUS_REVISION = 0x2,
        VDS_FSS_RECOMMENDED = 0x4,
    }

    internal enum VDS_DISK_OFFLINE_REASON
    {
        VDSDiskOfflineReasonNone = 0,
    }

    internal enum VDS_PACK_STATUS
    {
        VDS_PS_UNKNOWN = 0,
        VDS_PS_ONLINE = 1,
        VDS_PS_OFFLINE = 4,
    }

    [Flags]
    internal enum VDS_PACK_FLAG : uint
    {
        VDS_PKF_FOREIGN = 0x1,
    }

    internal enum VDS_PROVIDER_TYPE
    {
        VDS_PT_UNKNOWN = 0,
        VDS_PT_SOFTWARE = 1,
    }

    [Flags]
    internal enum VDS_PROVIDER_FLAG : uint
    {
        VDS_PF_DYNAMIC = 0x1,
    }

    internal enum VDS_ASYNC_OUTPUT_TYPE
    {
        VDS_ASYNCOUT_UNKNOWN = 0,
        VDS_ASYNCOUT_CREATEPARTITION = 10,
    }

    /// <summary>
    /// MBR disks carry a 32-bit signature, GPT disks a GUID, in the same place.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    internal struct VDS_DISK_SIGNATURE
    {
        /// <summary>
        /// Both members sit at offset 0, so dwSignature aliases the first 4 bytes of DiskGuid. Read
        /// only the member that matches the disk's partition style.
        /// </summary>
        [FieldOffset(0)] internal uint dwSignature;
        [FieldOffset(0)] internal Guid DiskGuid;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct VDS_DRIVE_LETTER_PROP
    {
        /// <summary>
        /// Forces a 2-byte WCHAR. In a struct without CharSet, a char field would otherwise marshal
        /// as one ANSI byte.
        /// </summary>
        [MarshalAs(UnmanagedType.U2)] internal char wcLetter;
        internal Guid volumeId;
        internal uint ulFlags;
        /// <summary>
        /// A four-byte Win32 BOOL, unlike the one-byte booleans in VDS_PARTITION_INFO_MBR.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)] internal bool bUsed;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct VDS_DISK_EXTENT
    {
        internal Guid diskId;
        internal int type;
        internal ulong ullOffset;
        internal ulong ullSize;
        internal Guid volumeId;
        internal Guid plexId;
        internal uint memberIdx;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct VDS_DISK_FREE_EXTENT
    {
        internal Guid diskId;
        internal ulong ullOffset;
        internal ulong ullSize;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct VDS_FILE_SYSTEM_FORMAT_SUPPORT_PROP
    {
        internal VDS_FILE_SYSTEM_FORMAT_SUPPORT_FLAG ulFlags;
        internal ushort usRevision;
        internal uint ulDefaultUnitAllocationSize;
        /// <summary>
        /// Always 32 entries inline, which gives the struct one fixed native size.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] internal uint[] rgulAllowedUnitAllocationSizes;
        /// <summary>
        /// Eight UTF-16 units including the terminator, so at most 7 characters come through.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)] internal string wszName;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct VDS_PARTITION_PROP
    {
        internal PartitionStyle PartitionStyle;
        internal VDS_PARTITION_FLAG ulFlags;
        internal uint ulPartitionNumber;
        internal ulong ullOffset;
        internal ulong ullSize;
        internal VDS_PARTITION_INFO TypedInfo;
    }

    [StructLayout(LayoutKind.Explicit)]
    internal struct VDS_PARTITION_INFO
    {
        [FieldOffset(0)] internal VDS_PARTITION_INFO_MBR Mbr;
        [FieldOffset(0)] internal VDS_PARTITION_INFO_GPT Gpt;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct VDS_PARTITION_INFO_MBR
    {
        internal byte partitionType;
        /// <summary>
        /// One-byte BOOLEANs. The default four-byte BOOL would move hiddenSectors and break the
        /// union layout.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)] internal bool bootIndicator;
        [MarshalAs(UnmanagedType.I1)] internal bool recognizedPartition;
        internal uint hiddenSectors;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct VDS_PARTITION_INFO_GPT
    {
        internal Guid partitionType;
        internal Guid partitionId;
        internal GptPartitionAttributes attributes;
        // UTF-16 units; a fixed buffer keeps the union free of references.
        internal fixed ushort name[36];

        /// <summary>
        /// Copies all 36 units and cuts at the first NUL. A name that fills the whole buffer has no
        /// terminator and is returned in full.
        /// </summary>
        internal string Name
        {
            get
            {
                // The language requires pinning here, because the struct may live inside a movable
                // object.
                fixed (ushort* characters = name)
                {
                    var text = new string((char*)characters, 0, 36);
                    var end = text.IndexOf('\0');
                    return end < 0 ? text : text.Substring(0, end);
                }
            }
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct CREATE_PARTITION_PARAMETERS
    {
        internal PartitionStyle style;
        internal CREATE_PARTITION_PARAMETERS_UNION partInfo;
    }

    /// <summary>
    /// Only the GPT member of the native union is created here; it is also the larger one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct CREATE_PARTITION_PARAMETERS_UNION
    {
        internal CREATE_PARTITION_PARAMETERS_GPT GptPartInfo;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct CREATE_PARTITION_PARAMETERS_GPT
    {
        internal Guid partitionType;
        internal Guid partitionId;
        internal GptPartitionAttributes attributes;
        /// <summary>
        /// ByValTStr keeps at most 35 characters plus the terminator and cuts longer names, while
        /// the Name property above reads up to 36.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 36)] internal string name;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct CHANGE_PARTITION_TYPE_PARAMETERS
    {
        internal PartitionStyle style;
        internal CHANGE_PARTITION_TYPE_PARAMETERS_PARTITIONTYPE partitionType;
    }

    /// <summary>
    /// Only the GPT member of the native union is used here.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct CHANGE_PARTITION_TYPE_PARAMETERS_PARTITIONTYPE
    {
        internal Guid gptPartitionType;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct VDS_ASYNC_OUTPUT
    {
        internal VDS_ASYNC_OUTPUT_TYPE type;
        /// <summary>
        /// Read parameters.CreatePartition only when type is VDS_ASYNCOUT_CREATEPARTITION;
        /// otherwise the bytes belong to another union member.
        /// </summary>
        internal VDS_ASYNC_OUTPUT_PARAMETERS parameters;
    }

    /// <summary>
    /// Only the create-partition member of the native union is read here.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    internal struct VDS_ASYNC_OUTPUT_PARAMETERS
    {
        [FieldOffset(0)] internal VDS_ASYNC_OUTPUT_CREATEPARTITION CreatePartition;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct VDS_ASYNC_OUTPUT_CREATEPARTITION
    {
        internal ulong ullOffset;
        internal Guid volumeId;
    }
}
