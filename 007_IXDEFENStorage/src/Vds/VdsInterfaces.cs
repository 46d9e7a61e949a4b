using System;
using System.Runtime.InteropServices;

namespace IXDEFEN.Storage.Vds
{
    // Declarations of the disk service (vds.h) interfaces, with only the methods called here.
    // The _VtblGap<n>_<count> members keep the slots of the methods left out, so each declared
    // method sits at its place in the Windows SDK order.

    [ComImport, Guid("9C38ED61-D565-4728-AEEE-C80952F0ECDE")]
    internal class VdsServiceLoader
    {
    }

    [ComImport, Guid("E0393303-90D4-4A97-AB71-E9B671EE2729"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IVdsServiceLoader
    {
        /// <summary>
        /// A null machine name loads the service on the local machine.
        /// </summary>
        IVdsService LoadService([MarshalAs(UnmanagedType.LPWStr)] string pwszMachineName);
    }

    /// <summary>
    /// IUnknown-based: slots run in declaration order after the three IUnknown methods, so never
    /// reorder, insert or drop a member.
    /// </summary>
    [ComImport, Guid("0818A8EF-9BA9-40D8-A6F9-E22833CC771E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IVdsService
    {
        void _VtblGap1_1(); // IsServiceReady
        /// <summary>
        /// Blocks until the service has finished starting; other calls are made only after it.
        /// </summary>
        void WaitForServiceReady();
        void _VtblGap2_1(); // GetProperties
        IEnumVdsObject QueryProviders(uint masks);
        void _VtblGap3_2(); // QueryMaskedDisks, QueryUnallocatedDisks
        /// <summary>
        /// Returned as a bare IUnknown; callers query the interface they need.
        /// </summary>
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object GetObject(Guid ObjectId, VDS_OBJECT_TYPE type);
        /// <summary>
        /// Out with SizeParamIndex 1 copies back count entries, so the array must be at least count
        /// long. The char is marshaled as a 16-bit WCHAR.
        /// </summary>
        void QueryDriveLetters([MarshalAs(UnmanagedType.U2)] char wcFirstLetter, uint count, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] VDS_DRIVE_LETTER_PROP[] pDriveLetterPropArray);
        void _VtblGap4_2(); // QueryFileSystemTypes, Reenumerate
        void Refresh();
        void _VtblGap5_1(); // CleanupObsoleteMountPoints
        /// <summary>
        /// The cookie identifies the registration and is the only way to end it through Unadvise.
        /// </summary>
        uint Advise(IVdsAdviseSink pSink);
        void Unadvise(uint dwCookie);
    }

    [ComImport, Guid("10C5E575-7984-4E81-A56B-431F5F92AE42"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IVdsProvider
    {
        /// <summary>
        /// The returned struct holds task-memory strings; dispose it after reading.
        /// </summary>
        VDS_PROVIDER_PROP_NATIVE GetProperties();
    }

    [ComImport, Guid("9AA58360-CE33-4F92-B658-ED24B14425B8"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IVdsSwProvider
    {
        IEnumVdsObject QueryPacks();
        IVdsPack CreatePack();
    }

    [ComImport, Guid("3B69D7F5-9D94-4648-91CA-79939BA263BF"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IVdsPack
    {
        void _VtblGap1_2(); // GetProperties, GetProvider
        IEnumVdsObject QueryVolumes();
        IEnumVdsObject QueryDisks();
        void _VtblGap2_1(); // CreateVolume
        /// <summary>
        /// Each bool here and below marshals as a four-byte Win32 BOOL.
        /// </summary>
        void AddDisk(Guid DiskId, PartitionStyle PartitionStyle, [MarshalAs(UnmanagedType.Bool)] bool bAsHotSpare);
    }

    [ComImport, Guid("07E5C822-F00C-47A1-8FCE-B244DA56FD06"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IVdsDisk
    {
        void _VtblGap1_5(); // GetProperties, GetPack, GetIdentificationData, QueryExtents, ConvertStyle
        void SetFlags(VDS_DISK_FLAG ulFlags);
        void ClearFlags(VDS_DISK_FLAG ulFlags);
    }

    [ComImport, Guid("8F4B2F5D-EC15-4357-992F-473EF10975B9"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IVdsDisk3
    {
        VDS_DISK_PROP2_NATIVE GetProperties2();
        /// <summary>
        /// The free extent array is task memory that the caller frees.
        /// </summary>
        void QueryFreeExtents(uint ulAlignment, out IntPtr ppFreeExtentArray, out int plNumberOfFreeExtents);
    }

    [ComImport, Guid("90681B1D-6A7F-48E8-9061-31B7AA125322"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IVdsDiskOnline
    {
        void Online();
        void Offline();
    }

    [ComImport, Guid("6E6F6B40-977C-4069-BDDD-AC710059F8C0"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IVdsAdvancedDisk
    {
        /// <summary>
        /// Partitions are named by their byte offset on the disk, here and in every method below.
        /// </summary>
        VDS_PARTITION_PROP GetPartitionProperties(ulong ullOffset);
        /// <summary>
        /// The partition array is task memory that the caller frees.
        /// </summary>
        void QueryPartitions(out IntPtr ppPartitionPropArray, out int plNumberOfPartitions);
        /// <summary>
        /// Returns at once; the work finishes through the IVdsAsync, which VdsAsync turns into a
        /// task.
        /// </summary>
        IVdsAsync CreatePartition(ulong ullOffset, ulong ullSize, ref CREATE_PARTITION_PARAMETERS para);
        void DeletePartition(ulong ullOffset, [MarshalAs(UnmanagedType.Bool)] bool bForce, [MarshalAs(UnmanagedType.Bool)] bool bForceProtected);
        void _VtblGap1_1(); // ChangeAttributes
        void AssignDriveLetter(ulong ullOffset, [MarshalAs(UnmanagedType.U2)] char wcLetter);
        void _VtblGap2_1(); // DeleteDriveLetter
        [return: MarshalAs(UnmanagedType.U2)]
        char GetDriveLetter(ulong ullOffset);
        void _VtblGap3_1(); // FormatPartition
        /// <summary>
        /// Returns an IVdsAsync like CreatePartition; the clean is done only when it completes.
        /// </summary>
        IVdsAsync Clean([MarshalAs(UnmanagedType.Bool)] bool bForce, [MarshalAs(UnmanagedType.Bool)] bool bForceOEM, [MarshalAs(UnmanagedType.Bool)] bool bFullClean);
    }

    [ComImport, Guid("9723F420-9355-42DE-AB66-E31BB15BEEAC"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IVdsAdvancedDisk2
    {
        void ChangePartitionType(ulong ullOffset, [MarshalAs(UnmanagedType.Bool)] bool bForce, ref CHANGE_PARTITION_TYPE_PARAMETERS para);
    }

    [ComImport, Guid("0316560B-5DB4-4ED9-BBB5-213436DDC0D9"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IVdsRemovable
    {
        void QueryMedia();
        void Eject();
    }

    [ComImport, Guid("538684E0-BA3D-4BC0-ACA9-164AFF85C2A9"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IVdsDiskPartitionMF
    {
        void _VtblGap1_2(); // GetPartitionFileSystemProperties, GetPartitionFileSystemTypeName
        void QueryPartitionFileSystemFormatSupport(ulong ullOffset, out IntPtr ppFileSystemSupportProps, out int plNumberOfFileSystems);
        /// <summary>
        /// The flags run force, quick, compression, unlike FormatAsync's compression, quick, force.
        /// </summary>
        IVdsAsync FormatPartitionEx(ulong ullOffset, [MarshalAs(UnmanagedType.LPWStr)] string pwszFileSystemTypeName, ushort usFileSystemRevision, uint ulDesiredUnitAllocationSize, [MarshalAs(UnmanagedType.LPWStr)] string pwszLabel, [MarshalAs(UnmanagedType.Bool)] bool bForce, [MarshalAs(UnmanagedType.Bool)] bool bQuickFormat, [MarshalAs(UnmanagedType.Bool)] bool bEnableCompression);
    }

    [ComImport, Guid("88306BB2-E71F-478C-86A2-79DA200A0F11"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IVdsVolume
    {
        void _VtblGap1_2(); // GetProperties, GetPack
        IEnumVdsObject QueryPlexes();
    }

    [ComImport, Guid("72AE6713-DCBB-4A03-B36B-371F6AC6B53D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IVdsVolume2
    {
        VDS_VOLUME_PROP2_NATIVE GetProperties2();
    }

    [ComImport, Guid("EE2D5DED-6236-4169-931D-B9778CE03DC6"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IVdsVolumeMF
    {
        VDS_FILE_SYSTEM_PROP_NATIVE GetFileSystemProperties();
        void _VtblGap1_1(); // Format
        void AddAccessPath([MarshalAs(UnmanagedType.LPWStr)] string pwszPath);
        /// <summary>
        /// An array of string pointers; VdsPtr.FreePtrArray frees the strings and the array.
        /// </summary>
        void QueryAccessPaths(out IntPtr pwszPathArray, out int plNumberOfAccessPaths);
    }

    [ComImport, Guid("4DBCEE9A-6343-4651-B85F-5E75D74D983C"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IVdsVolumeMF2
    {
        /// <summary>
        /// The name string is task memory that the caller frees.
        /// </summary>
        IntPtr GetFileSystemTypeName();
        void QueryFileSystemFormatSupport(out IntPtr ppFileSystemSupportProps, out int plNumberOfFileSystems);
        /// <summary>
        /// The flags run force, quick, compression, unlike FormatAsync's compression, quick, force.
        /// </summary>
        IVdsAsync FormatEx([MarshalAs(UnmanagedType.LPWStr)] string pwszFileSystemTypeName, ushort usFileSystemRevision, uint ulDesiredUnitAllocationSize, [MarshalAs(UnmanagedType.LPWStr)] string pwszLabel, [MarshalAs(UnmanagedType.Bool)] bool bForce, [MarshalAs(UnmanagedType.Bool)] bool bQuickFormat, [MarshalAs(UnmanagedType.Bool)] bool bEnableCompression);
    }

    [ComImport, Guid("6788FAF9-214E-4B85-BA59-266953616E09"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IVdsVolumeMF3
    {
        /// <summary>
        /// Without PreserveSig, the int is the native out count of paths; pwszPathArray needs
        /// VdsPtr.FreePtrArray with that count.
        /// </summary>
        int QueryVolumeGuidPathnames(out IntPtr pwszPathArray);
    }

    [ComImport, Guid("4DAA0135-E1D1-40F1-AAA5-3CC1E53221C3"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IVdsVolumePlex
    {
        void _VtblGap1_2(); // GetProperties, GetVolume
        void QueryExtents(out IntPtr ppExtentArray, out int plNumberOfExtents);
    }

    [ComImport, Guid("D5D23B6D-5A55-4492-9889-397A3C2D2DBC"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IVdsAsync
    {
        void _VtblGap1_1(); // Cancel
        /// <summary>
        /// pHrResult is the operation's outcome; the call's own HRESULT only says whether the wait
        /// succeeded.
        /// </summary>
        void Wait(out int pHrResult, out VDS_ASYNC_OUTPUT pAsyncOut);
    }

    [ComImport, Guid("8326CD1D-CF59-4936-B786-5EFC08798E25"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IVdsAdviseSink
    {
        /// <summary>
        /// SizeParamIndex 0 sizes the array from lNumberOfNotifications.
        /// </summary>
        void OnNotify(int lNumberOfNotifications, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] VDS_NOTIFICATION[] pNotificationArray);
    }

    [ComImport, Guid("118610B7-8D94-4030-B5B8-500889788E4E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IEnumVdsObject
    {
        /// <summary>
        /// PreserveSig keeps success codes such as S_FALSE, which marks the end of the enumeration,
        /// as a return value instead of losing them.
        /// </summary>
        [PreserveSig]
        int Next(uint celt, [MarshalAs(UnmanagedType.IUnknown)] out object ppObjectArray, out uint pcFetched);
    }
}
