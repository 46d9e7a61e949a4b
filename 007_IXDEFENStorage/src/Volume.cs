using System;
using System.Collections.Generic;
using IXDEFEN.Storage.Vds;
using IXDEFEN.Storage.Com;
using IXDEFEN.Storage.Helpers;
using IXDEFEN.Storage.Core;
using System.Threading.Tasks;
using System.Linq;
using IXDEFEN.Storage.Native;
using System.Runtime.InteropServices;
using IXDEFEN.NativeIO;

namespace IXDEFEN.Storage
{
	/// <summary>
	/// The volume is the basic element for managing storage devices in different operating systems. Usually we say "drives" instead of "volumes". In Windows these are displayed in the explorer and each one has a unique letter number. 
	/// 
	/// Volumes take the partitions as basis. There are two things that need to be known about when managing partitions. The volume object represents the whole of the partition or i.e. in case when multiple partitions are concatenated by disk managers (internal RAID volume)
	/// </summary>
	internal class Volume :VdsStorageObject, IVolume
	{
		/// <summary>
		/// Backing field for the <see cref="FileSystem" /> property.
		/// </summary>
		IVolumeFileSystem _fileSystem;

		/// <summary>
		/// Backing field for <see cref="CurrentObjectID" />.
		/// </summary>
		Guid _currentObjectID;

		/// <summary>
		/// Backing field for the <see cref="SupportedFileSystemFormats" /> property.
		/// </summary>
		SupportedFileSystemFormat[] _supportedFileSystemFormats = new SupportedFileSystemFormat[0];

		/// <summary>
		/// Backing field for <see cref="FriendlyName" />.
		/// </summary>
		string _friendlyName;

		/// <summary>
		/// Backing field for <see cref="GuidPathNames" />.
		/// </summary>
		string[] _guidPathNames = new string[0];

		/// <summary>
		/// Backing field for <see cref="MountPoints" />.
		/// </summary>
		string[] _mountPoints = new string[0];

		/// <summary>
		/// Backing field for <see cref="RecommendedFileSystemType" />.
		/// </summary>
		FileSystemType _recommendedFileSystemType;

		/// <summary>
		/// Backing field for <see cref="NoDefaultDriveLetter" />.
		/// </summary>
		bool _noDefaultDriveLetter;

		/// <summary>
		/// Backing field for <see cref="IsShadowCopy" />.
		/// </summary>
		bool _isShadowCopy;

		/// <summary>
		/// Backing field for <see cref="IsFullVolumeEncrypted" />.
		/// </summary>
		bool _isFullVolumeEncrypted;

		/// <summary>
		/// Backing field for <see cref="IsDirty" />.
		/// </summary>
		bool _isDirty;
		
		/// <summary>
		/// Backing field for <see cref="NTFSNotSupported" />.
		/// </summary>
		bool _ntfsNotSupported;

		/// <summary>
		/// Backing field for <see cref="FAT32NotSupported" />.
		/// </summary>
		bool _fat32NotSupported;

		/// <summary>
		/// Backing field for <see cref="FATNotSupported" />.
		/// </summary>
		bool _fatNotSupported;

		/// <summary>
		/// Backing field for <see cref="ReFSNotSupported" />.
		/// </summary>
		bool _refsNotSupported;

		/// <summary>
		/// Backing field for <see cref="IsInstallable" />.
		/// </summary>
		bool _isInstallable;

		/// <summary>
		/// Backing field for <see cref="IsFormatting" />.
		/// </summary>
		bool _isFormatting;

		/// <summary>
		/// Backing field for <see cref="FormattingNotSupported" />.
		/// </summary>
		bool _formattingNotSupported;

		/// <summary>
		/// Backing field for <see cref="CanExtend" />.
		/// </summary>
		bool _canExtend;

		/// <summary>
		/// Backing field for <see cref="CanShrink" />.
		/// </summary>
		bool _canShrink;

		/// <summary>
		/// Backing field for <see cref="IsHidden" />.
		/// </summary>
		bool _isHidden;

		/// <summary>
		/// Backing field for <see cref="IsReadOnly" />.
		/// </summary>
		bool _isReadOnly;

		/// <summary>
		/// Backing field for <see cref="IsActive" />.
		/// </summary>
		bool _isActive;

		/// <summary>
		/// Backing field for <see cref="ContainsSystemResources" />.
		/// </summary>
		bool _containsSystemResources;

		/// <summary>
		/// Backing field for <see cref="Size" />.
		/// </summary>
		long _size;

		/// <summary>
		/// Backing field for <see cref="Status" />.
		/// </summary>
		VolumeStatus _status;

		/// <summary>
		/// Backing field for <see cref="IsOnline" />.
		/// </summary>
		bool _isOnline;

		/// <summary>
		/// Backing field for <see cref="RelatedPartitions" />.
		/// </summary>
		IEnumerable<IPartition> _relatedPartitions = new IPartition[0];

		/// <summary>
		/// Backing field for <see cref="RelatedDisks" />.
		/// </summary>
		IEnumerable<IDisk> _relatedDisks = new IDisk[0];

		/// <summary>
		/// Creates a new <see cref="Volume" /> from the <see cref="IVdsVolume" />-interface pointer for this volume.
		/// </summary>
		public Volume( StorageProvider storageProvider, ComObject volumeObject ) : base( storageProvider, volumeObject )
		{
			// Every VDS call on this object must run on the provider's queue. The check fails if
			// the constructor is called from anywhere else.
			StorageProvider.VdsQueue.VerifyIsInQueue();

			IXDEFEN.Storage.Vds.VDS_VOLUME_PROP2 properties = GetProperties();
			// Status is set before Update so that IsOnline is already known when the queries
			// inside Update check it.
			Status = properties.status;
			FilePath = properties.pwszName;
			// OriginalObjectID is taken only here and never changes afterwards, while
			// CurrentObjectID is read again on every refresh.
			OriginalObjectID = properties.id;

			// Update current values
			Update( properties );
		}

		/// <summary>
		/// Refreshes all data.
		/// </summary>
		void Update()
		{
			StorageProvider.VdsQueue.VerifyIsInQueue();

			IXDEFEN.Storage.Vds.VDS_VOLUME_PROP2 properties = GetProperties();

			// Update current values
			Update( properties );
		}

		/// <summary>
		/// Called to update the data of this object.
		/// </summary>
		protected virtual void Update( Vds.VDS_VOLUME_PROP2 properties )
		{
			StorageProvider.VdsQueue.VerifyIsInQueue();
			
			// Update basic information
			CurrentObjectID = properties.id;
			// Status must be assigned before any of the queries below, because its setter updates
			// IsOnline and every Get* helper returns an empty result or null while the volume is
			// offline.
			Status = properties.status;

			// Update detailed information
			Size = (long) properties.ullSize;
			// A volume counts as holding system resources when any one of the system, boot,
			// pagefile, hibernation or crash dump flags is set.
			ContainsSystemResources = properties.ulFlags.HasFlag( VDS_VOLUME_FLAG.VDS_VF_SYSTEM_VOLUME ) || properties.ulFlags.HasFlag( VDS_VOLUME_FLAG.VDS_VF_BOOT_VOLUME ) || properties.ulFlags.HasFlag( VDS_VOLUME_FLAG.VDS_VF_PAGEFILE ) || properties.ulFlags.HasFlag( VDS_VOLUME_FLAG.VDS_VF_HIBERNATION ) || properties.ulFlags.HasFlag( VDS_VOLUME_FLAG.VDS_VF_CRASHDUMP );
			IsActive = properties.ulFlags.HasFlag( VDS_VOLUME_FLAG.VDS_VF_ACTIVE );
			IsReadOnly = properties.ulFlags.HasFlag( VDS_VOLUME_FLAG.VDS_VF_READONLY );
			IsHidden = properties.ulFlags.HasFlag( VDS_VOLUME_FLAG.VDS_VF_HIDDEN );
			CanExtend = properties.ulFlags.HasFlag( VDS_VOLUME_FLAG.VDS_VF_CAN_EXTEND );
			CanShrink = properties.ulFlags.HasFlag( VDS_VOLUME_FLAG.VDS_VF_CAN_SHRINK );
			IsInstallable = properties.ulFlags.HasFlag( VDS_VOLUME_FLAG.VDS_VF_INSTALLABLE );
			IsFormatting = properties.ulFlags.HasFlag( VDS_VOLUME_FLAG.VDS_VF_FORMATTING );
			FormattingNotSupported = properties.ulFlags.HasFlag( VDS_VOLUME_FLAG.VDS_VF_NOT_FORMATTABLE );
			NTFSNotSupported = properties.ulFlags.HasFlag( VDS_VOLUME_FLAG.VDS_VF_NTFS_NOT_SUPPORTED );
			FAT32NotSupported = properties.ulFlags.HasFlag( VDS_VOLUME_FLAG.VDS_VF_FAT32_NOT_SUPPORTED );
			FATNotSupported = properties.ulFlags.HasFlag( VDS_VOLUME_FLAG.VDS_VF_FAT_NOT_SUPPORTED );
			ReFSNotSupported = properties.ulFlags.HasFlag( VDS_VOLUME_FLAG.VDS_VF_REFS_NOT_SUPPORTED );
			NoDefaultDriveLetter = properties.ulFlags.HasFlag( VDS_VOLUME_FLAG.VDS_VF_NO_DEFAULT_DRIVE_LETTER );
			IsShadowCopy = properties.ulFlags.HasFlag( VDS_VOLUME_FLAG.VDS_VF_SHADOW_COPY );
			IsFullVolumeEncrypted = properties.ulFlags.HasFlag( VDS_VOLUME_FLAG.VDS_VF_FVE_ENABLED );
			IsDirty = properties.ulFlags.HasFlag( VDS_VOLUME_FLAG.VDS_VF_DIRTY );
			RecommendedFileSystemType = properties.RecommendedFileSystemType;
			SupportedFileSystemFormats = GetSupportedFileSystemFormats();

			// Update file system properties
			GuidPathNames = GetGuidPathNames();
			// GetMountPoints reads CurrentObjectID to match drive letters, so it relies on
			// CurrentObjectID having been assigned at the top of this method.
			MountPoints = GetMountPoints();
			// FileSystem and MountPoints must be assigned before GetFriendlyName, which reads both
			// of them.
			FileSystem = GetVolumeFileSystem();
			FriendlyName = GetFriendlyName();

			// Update the references to the physical partitions.
			Vds.VDS_DISK_EXTENT[] diskExtents = GetDiskExtents();
			// The disk IDs are materialized once here, so both the loop below and the RAID lookup
			// use the same set of disks.
			IEnumerable<Guid> disks = diskExtents.Select( e => e.diskId ).ToArray();
			IEnumerable<DISK_EXTENT> raidMemberExtents = GetRaidMemberExtents( disks );
			var relatedPartitions = new List<IPartition>();

			// A partition is matched by disk ID and by its byte offset on that disk. An extent
			// whose disk or partition isn't known to the provider is skipped without an error.
			foreach( VDS_DISK_EXTENT extent in diskExtents )
			{
				// Resolve the disk and the partition.
				Disk disk;
				Partition partition;
				if ( StorageProvider.Disks.TryGet( extent.diskId, out disk ) && disk.Partitions.TryGet( (long) extent.ullOffset, out partition ) )
					relatedPartitions.Add( partition );
			}

			// RAID member extents are resolved by disk number and starting offset instead of disk
			// ID. A partition found through both loops is added to the list twice.
			foreach( DISK_EXTENT extent in raidMemberExtents )
			{
				// Resolve the disk and the partition.
				Disk disk;
				Partition partition;
				if ( StorageProvider.Disks.TryGetFromDiskNumber( extent.DiskNumber, out disk ) && disk.Partitions.TryGet( extent.StartingOffset, out partition ) )
					relatedPartitions.Add( partition );
			}

			RelatedPartitions = relatedPartitions;

			// RelatedDisks has one entry per related partition, so a disk holding several of this
			// volume's partitions appears more than once.
			RelatedDisks = relatedPartitions.Select( p => p.Disk ).ToArray();
			// The cast throws if any partition's Disk is not a concrete Disk instance.
			// AddRelatedVolume is called once for every entry, including repeated disks.
			foreach( var disk in RelatedDisks.Cast<Disk>() )
				disk.AddRelatedVolume( this );
		}

		/// <summary>
		/// Gets the partitions related to this volume.
		/// </summary>
		public IEnumerable<IPartition> RelatedPartitions
		{
			get
			{
				return _relatedPartitions;
			}
			private set
			{
				Set( ref _relatedPartitions, value, nameof( RelatedPartitions ) );
			}
		}

		/// <summary>
		/// Queries the plexes of this volume.
		/// </summary>
		void QueryPlexes( Action<ComInterface<IVdsVolumePlex>> callback )
		{
			StorageProvider.VdsQueue.VerifyIsInQueue();

			// Resolve disk extents for the volume plexes.
			using( ComInterface<IVdsVolume> volume = VdsObject.QueryInterface<IVdsVolume>() )
			using( EnumVdsObject enumerator = EnumVdsObject.Wrap( volume.Interface.QueryPlexes() ) )
			{
				// Each enumerated object and its plex interface are disposed as soon as the
				// callback returns, so the callback must not keep the plex.
				foreach( ComObject enumObject in enumerator )
				using( enumObject )
				using( ComInterface<IVdsVolumePlex> plex = enumObject.QueryInterface<IVdsVolumePlex>() )
				{
					callback( plex );
				}
			}
		}

		/// <summary>
		/// Gets the disk extents for this volume.
		/// </summary>
		VDS_DISK_EXTENT[] GetDiskExtents()
		{
			StorageProvider.VdsQueue.VerifyIsInQueue();

			// If the volume isn't online there's no use querying extents because due to the offline nature they are going to be inconsistent
			if ( !IsOnline )
				return new VDS_DISK_EXTENT[ 0 ];

			// Any failure, whether on the first plex or on a later one, discards every extent
			// already collected and returns an empty array.
			try
			{
				var diskExtents = new List<VDS_DISK_EXTENT>();

				QueryPlexes( plex =>
				{
					// The buffer holds numberOfExtents VDS_DISK_EXTENT structs laid out back to
					// back. The pointer advances by one struct size per element, and VdsPtr frees
					// the buffer when the block ends.
					plex.Interface.QueryExtents( out IntPtr extentsPtr, out int numberOfExtents );

					using( new VdsPtr( extentsPtr ) )
					{
						for( int i = 0; i < numberOfExtents; i++ )
						{
							var extent = extentsPtr.ReadStruct<VDS_DISK_EXTENT>();
							diskExtents.Add( extent );
							extentsPtr = extentsPtr.Add<VDS_DISK_EXTENT>();
						}
					}
				} );

				return diskExtents.ToArray();
			}
			catch
			{
				return new VDS_DISK_EXTENT[ 0 ];
			}
		}

		/// <summary>
		/// Gets the member extents of Raid disk for this volume.
		/// </summary>
		IEnumerable<DISK_EXTENT> GetRaidMemberExtents( IEnumerable<Guid> relatedDiskIDs )
		{
			StorageProvider.VdsQueue.VerifyIsInQueue();

			// If the volume isn't online there's no use querying extents because due to the offline nature they are going to be inconsistent
			if ( !IsOnline )
				return new DISK_EXTENT[ 0 ];

			var memberExtents = new List<DISK_EXTENT>();

			foreach( Guid diskID in relatedDiskIDs )
			{
				ComObject disk;
				// Disks the service can't resolve are skipped.
				if ( !StorageProvider.VdsService.TryGetObject( diskID, VDS_OBJECT_TYPE.VDS_OT_DISK, out disk ) )
					continue;

				using( disk )
				using( var disk2 = disk.QueryInterface<IVdsDisk3>() )
				using( VDS_DISK_PROP2_NATIVE diskProp2 = disk2.Interface.GetProperties2() )
				{
					// A failure on one disk only skips that disk's RAID extents. Extents already
					// collected from other disks are kept.
					try
					{
						// Get soft raid extents for this disk
						int diskNumber = DeviceNumberHelper.FromPath( new VDS_DISK_PROP2( diskProp2 ).pwszDevicePath );
						// Both the soft RAID and the Apple RAID lookups run for every disk, and
						// their results are simply appended to one list.
						memberExtents.AddRange( SoftRaidHelper.GetSoftRAIDMemberExtentsFromDiskNumber( diskNumber ) );
						memberExtents.AddRange( SoftRaidHelper.GetAppleRAIDMemberExtentsFromDiskNumber( diskNumber ) );
					}
					catch
					{
						// Suppress any exception, because we don't want one device to interfere with another
						continue;
					}
				}
			}

			return memberExtents;
		}

		/// <summary>
		/// Gets the disks related with the partitions of this volume.
		/// </summary>
		public IEnumerable<IDisk> RelatedDisks
		{
			get
			{
				return _relatedDisks;
			}
			private set
			{
				// The value is copied with ToArray, and the provider is notified only when Set
				// reports a change.
				if ( Set( ref _relatedDisks, value.ToArray(), nameof( RelatedDisks ) ) )
				{
					StorageProvider.InvokeVolumeRelatedDisksChanged( this );
				}
			}
		}
		
		/// <summary>
		/// Gets the <see cref="IVolumeFileSystem" /> for this volume.
		/// </summary>
		public IVolumeFileSystem FileSystem
		{
			get
			{
				return _fileSystem;
			}
			private set
			{
				Set( ref _fileSystem, value, nameof( FileSystem ) );
			}
		}

		/// <summary>
		/// Gets the file system information for this volume.
		/// </summary>
		IVolumeFileSystem GetVolumeFileSystem()
		{
			StorageProvider.VdsQueue.VerifyIsInQueue();

			// Only when the volume is online
			if ( !IsOnline )
				return null;

			// Any failure to build the file system object is reported as null rather than thrown,
			// and callers treat null as unknown.
			try
			{
				return new VolumeFileSystem( this );
			}
			catch( Exception )
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the unique identifier of the volume object. This identifier doesn't change when new access paths are added to this volume. 
		/// </summary>
		/// <seealso cref="CurrentObjectID" />
		public Guid OriginalObjectID { get; }
		/// <summary>
		/// Gets the unique identifier of the volume object. This identifier changes when new access paths are added to this volume.
		/// </summary>
		/// <remarks>Note that it's possible for volumes with multiple plexes to change the <see cref="CurrentObjectID" /> while refreshing already by enumeration because the objects are sorted by time of creation.</remarks>
		/// <seealso cref="OriginalObjectID" />
		public Guid CurrentObjectID
		{
			get
			{
				return _currentObjectID;
			}
			private set
			{
				Set( ref _currentObjectID, value, nameof( CurrentObjectID ) );
			}
		}

		/// <summary>
		/// Gets the mount points for this volume.
		/// </summary>
		public IEnumerable<string> MountPoints
		{
			get
			{
				return _mountPoints;
			}
			private set
			{
				// The value is copied with ToArray, and the mount-point event is raised only when
				// Set reports a change.
				if ( Set( ref _mountPoints, value.ToArray(), nameof( MountPoints ) ) )
				{
					StorageProvider.InvokeVolumeMountPointsChanged( this );
				}
			}
		}
		
		/// <summary>
		/// Gets the friendly name for this volume.
		/// </summary>
		public string FriendlyName
		{
			get
			{
				return _friendlyName;
			}
			private set
			{
				Set( ref _friendlyName, value, nameof( FriendlyName ) );
			}
		}

		/// <summary>
		/// Queries the access paths for this volume only when online.
		/// </summary>
		internal string[] QueryAccessPaths()
		{
			StorageProvider.VdsQueue.VerifyIsInQueue();

			using( ComInterface<IVdsVolumeMF> volume = VdsObject.QueryInterface<IVdsVolumeMF>() )
			{
				try
				{
					// The result is an array of numberOfPaths string pointers. Each entry is
					// dereferenced and read, then the cursor moves on by one pointer size.
					volume.Interface.QueryAccessPaths( out IntPtr accessPathsPtr, out int numberOfPaths );

					try
					{
						var paths = new string[ numberOfPaths ];

						IntPtr ptr = accessPathsPtr;
						for( int i = 0; i < numberOfPaths; i++ )
						{
							paths[ i ] = ptr.ReadIntPtr().ReadString();
							ptr = ptr.Add( typeof( IntPtr ) );
						}

						return paths;

					}
					finally
					{
						// Runs even if reading a string throws, so the string array is always
						// handed back to FreePtrArray.
						VdsPtr.FreePtrArray( accessPathsPtr, numberOfPaths );
					}
				}
				catch( Exception ex ) when ( ex.HResult == unchecked( (int) 0x8004240B ) || ex.HResult == unchecked( (int) 0x80070002 ) )
				{
					// When not installable or not mounted
					return new string[ 0 ];
				}
			}
		}

		/// <summary>
		/// Pads <see cref="MountPoints" />.
		/// </summary>
		string[] GetMountPoints()
		{
			StorageProvider.VdsQueue.VerifyIsInQueue();

			// Offline volumes don't have paths.
			if ( !IsOnline )
				return new string[0];

			IEnumerable<string> fastPaths = QueryAccessPaths();

			// Get all drive letters for this volume
			Guid volumeID = CurrentObjectID;
			// Only letters marked used and owned by this volume's current ID are kept, each
			// formatted as "E:\" with a trailing backslash.
			var fsPaths = StorageProvider.VdsService.QueryDriveLetters()
				.Where( letter => letter.bUsed && letter.volumeId == volumeID )
				.Select( letter => string.Format( "{0}:\\", letter.wcLetter ) )
				.ToList();

			// Add fast paths
			IEnumerable<string> paths = fsPaths.Concat( fastPaths );

			// Remove duplicates and sort
			return paths.Distinct().OrderBy(path => path).ToArray();
		}

		/// <summary>
		/// Gets the display name of this volume.
		/// </summary>
		/// <remarks>Note that this a simple implementation that can be fooled by not using labels or making them empty. But, these are not considered standard use cases.</remarks>
		string GetFriendlyName()
		{
			StorageProvider.VdsQueue.VerifyIsInQueue();
			
			// Determine the friendly name of the volume by order of significance of information.
			if ( FileSystem != null )
			{
				// The first entry of the sorted mount points is used, and it may be null when
				// there are none.
				string mountPoint = MountPoints?.FirstOrDefault();
				return VolumeNameHelper.GetFriendlyName( FileSystem.Label, mountPoint );
			}
			else
			{
				// Shown for offline volumes and whenever the file system couldn't be read.
				return "(Unknown)";
			}
		}

		/// <summary>
		/// Pads <see cref="GuidPathNames" />.
		/// </summary>
		string[] GetGuidPathNames()
		{
			StorageProvider.VdsQueue.VerifyIsInQueue();

			// Offline volumes don't have paths.
			if ( !IsOnline )
				return new string[ 0 ];

			// Any failure, including a missing IVdsVolumeMF3 interface, gives an empty list. With
			// no GUID path, equality falls back to the base implementation.
			try
			{
				using( ComInterface<IVdsVolumeMF3> volume = VdsObject.QueryInterface<IVdsVolumeMF3>() )
				{
					// Unlike QueryAccessPaths, this call returns the count as its return value and
					// gives the buffer through the out parameter.
					int numberOfPaths = volume.Interface.QueryVolumeGuidPathnames( out IntPtr pathsPtr );

					try
					{
						var paths = new string[ numberOfPaths ];

						IntPtr ptr = pathsPtr;
						for( int i = 0; i < numberOfPaths; i++ )
						{
							paths[ i ] = ptr.ReadIntPtr().ReadString();
							ptr = ptr.Add( typeof( IntPtr ) );
						}

						// The list is sorted so the first entry stays the same from one refresh to
						// the next. Equals, GetHashCode and ToString all key off that first entry.
						return paths.OrderBy( path => path ).ToArray();
					}
					finally
					{
						VdsPtr.FreePtrArray( pathsPtr, numberOfPaths );
					}
				}
			}
			catch
			{
				return new string[ 0 ];
			}
		}

		/// <summary>
		/// Gets a list of GuidPathNames for the volume.
		/// </summary>
		public string[] GuidPathNames
		{
			get
			{
				return _guidPathNames;
			}
			private set
			{
				Set( ref _guidPathNames, value, nameof( GuidPathNames ) );
			}
		}

		/// <summary>
		/// Gets a list of supported file systems for this volume.
		/// </summary>
		public SupportedFileSystemFormat[] SupportedFileSystemFormats
		{
			get
			{
				return _supportedFileSystemFormats;
			}
			private set
			{
				Set( ref _supportedFileSystemFormats, value, nameof( SupportedFileSystemFormats ) );
			}
		}

		/// <summary>
		/// Gets the recommend type of file system for this volume.
		/// </summary>
		public FileSystemType RecommendedFileSystemType
		{
			get
			{
				return _recommendedFileSystemType;
			}
			private set
			{
				Set( ref _recommendedFileSystemType, value, nameof( RecommendedFileSystemType ) );
			}
		}

		/// <summary>
		/// Gets a value indicating whether this volume has a drive letter assigned.
		/// </summary>
		public bool NoDefaultDriveLetter
		{
			get
			{
				return _noDefaultDriveLetter;
			}
			private set
			{
				Set( ref _noDefaultDriveLetter, value, nameof( NoDefaultDriveLetter ) );
			}
		}

		/// <summary>
		/// Gets a value indicating whether this volume is a shadow copy.
		/// </summary>
		public bool IsShadowCopy
		{
			get
			{
				return _isShadowCopy;
			}
			private set
			{
				Set( ref _isShadowCopy, value, nameof( IsShadowCopy ) );
			}
		}

		/// <summary>
		/// Gets a value indicating whether this volume is full encrypted.
		/// </summary>
		public bool IsFullVolumeEncrypted
		{
			get
			{
				return _isFullVolumeEncrypted;
			}
			private set
			{
				Set( ref _isFullVolumeEncrypted, value, nameof( IsFullVolumeEncrypted ) );
			}
		}

		/// <summary>
		/// Gets a value indicating whether this volume is dirty (currently being activated or recovered so expect things to change without notification)
		/// </summary>
		public bool IsDirty
		{
			get
			{
				return _isDirty;
			}
			private set
			{
				Set( ref _isDirty, value, nameof( IsDirty ) );
			}
		}

		/// <summary>
		/// Gets a value indicating whether NTFS is not supported on this volume.
		/// </summary>
		public bool NTFSNotSupported
		{
			get
			{
				return _ntfsNotSupported;
			}
			private set
			{
				Set( ref _ntfsNotSupported, value, nameof( NTFSNotSupported ) );
			}
		}

		/// <summary>
		/// Gets a value indicating whether FAT32 is not supported on this volume.
		/// </summary>
		public bool FAT32NotSupported
		{
			get
			{
				return _fat32NotSupported;
			}
			private set
			{
				Set( ref _fat32NotSupported, value, nameof( FAT32NotSupported ) );
			}
		}

		/// <summary>
		/// Gets a value indicating whether FAT is not supported on this volume.
		/// </summary>
		public bool FATNotSupported
		{
			get
			{
				return _fatNotSupported;
			}
			private set
			{
				Set( ref _fatNotSupported, value, nameof( FATNotSupported ) );
			}
		}

		/// <summary>
		/// Gets a value indicating whether ReFS is not supported on this volume.
		/// </summary>
		public bool ReFSNotSupported
		{
			get
			{
				return _refsNotSupported;
			}
			private set
			{
				Set( ref _refsNotSupported, value, nameof( ReFSNotSupported ) );
			}
		}

		/// <summary>
		/// Gets a value indicating whether this volume is installable.
		/// </summary>
		public bool IsInstallable
		{
			get
			{
				return _isInstallable;
			}
			private set
			{
				Set( ref _isInstallable, value, nameof( IsInstallable ) );
			}
		}

		/// <summary>
		/// Gets a value indicating whether this volume is formatting.
		/// </summary>
		public bool IsFormatting
		{
			get
			{
				return _isFormatting;
			}
			private set
			{
				Set( ref _isFormatting, value, nameof( IsFormatting ) );
			}
		}

		/// <summary>
		/// Gets a value indicating whether this volume can't be formatted.
		/// </summary>
		public bool FormattingNotSupported
		{
			get
			{
				return _formattingNotSupported;
			}
			private set
			{
				Set( ref _formattingNotSupported, value, nameof( FormattingNotSupported ) );
			}
		}

		/// <summary>
		/// Gets a value indicating whether this volume can be extended.
		/// </summary>
		public bool CanExtend
		{
			get
			{
				return _canExtend;
			}
			private set
			{
				Set( ref _canExtend, value, nameof( CanExtend ) );
			}
		}

		/// <summary>
		/// Gets a value indicating whether this volume can be shrunk.
		/// </summary>
		public bool CanShrink
		{
			get
			{
				return _canShrink;
			}
			private set
			{
				Set( ref _canShrink, value, nameof( CanShrink ) );
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether this volume is hidden.
		/// </summary>
		public bool IsHidden
		{
			get
			{
				return _isHidden;
			}
			private set
			{
				Set( ref _isHidden, value, nameof( IsHidden ) );
			}
		}

		/// <summary>
		/// Gets a value indicating whether this volume is read-only.
		/// </summary>
		public bool IsReadOnly
		{
			get
			{
				return _isReadOnly;
			}
			private set
			{
				Set( ref _isReadOnly, value, nameof( IsReadOnly ) );
			}
		}

		/// <summary>
		/// Gets a value indicating whether this volume is active. Applicible only for MBR disks.
		/// </summary>
		public bool IsActive
		{
			get
			{
				return _isActive;
			}
			private set
			{
				Set( ref _isActive, value, nameof( IsActive ) );
			}
		}

		/// <summary>
		/// Gets a value indicating whether this volume contains paging files, crash dumps or hibernation files.
		/// </summary>
		public bool ContainsSystemResources
		{
			get
			{
				return _containsSystemResources;
			}
			private set
			{
				Set( ref _containsSystemResources, value, nameof( ContainsSystemResources ) );
			}
		}

		/// <summary>
		/// Gets the size of this volume in bytes.
		/// </summary>
		public long Size
		{
			get
			{
				return _size;
			}
			private set
			{
				Set( ref _size, value, nameof( Size ) );
			}
		}
		
		/// <summary>
		/// Gets the status of this volume.
		/// </summary>
		public VolumeStatus Status
		{
			get
			{
				return _status;
			}
			private set
			{
				if ( Set( ref _status, value, nameof( Status ) ) )
				{
					// IsOnline is recalculated only when the status actually changes, and only the
					// Online status counts as online.
					IsOnline = Status == VolumeStatus.Online;
				}
			}
		}

		/// <summary>
		/// Gets a value indicated whether this volume is online and accessible by the operating system. If not, all other properties can't be trusted.
		/// </summary>
		public bool IsOnline
		{
			get
			{
				return _isOnline;
			}
			private set
			{
				// Do not trigger any event here
				_isOnline = value;
			}
		}

		/// <summary>
		/// Gets the file path to this volume.
		/// </summary>
		public string FilePath { get; }

		/// <summary>
		/// Gets all supported and unsupported file system formats for this volume.
		/// </summary>
		SupportedFileSystemFormat[] GetSupportedFileSystemFormats()
		{
			StorageProvider.VdsQueue.VerifyIsInQueue();

			// Only works when online
			if ( !IsOnline )
				return new SupportedFileSystemFormat[ 0 ];

			// If IVdsVolumeMF2 is unavailable or the query fails, the list of formats is left
			// empty.
			try
			{
				using( ComInterface<IVdsVolumeMF2> volume = VdsObject.QueryInterface<IVdsVolumeMF2>() )
				{
					volume.Interface.QueryFileSystemFormatSupport( out IntPtr propPtr, out int numberOfFormats );
					using( new VdsPtr( propPtr ) )
					{
						// The buffer holds numberOfFormats structs back to back and is freed by
						// VdsPtr after they have been copied.
						var supportedFormats = new SupportedFileSystemFormat[ numberOfFormats ];
						for( int i = 0; i < numberOfFormats; i++ )
						{
							supportedFormats[ i ] = new SupportedFileSystemFormat( propPtr.ReadStruct<VDS_FILE_SYSTEM_FORMAT_SUPPORT_PROP>() );
							propPtr = propPtr.Add<VDS_FILE_SYSTEM_FORMAT_SUPPORT_PROP>();
						}

						return supportedFormats;
					}
				}
			}
			catch( Exception )
			{
				// Not when disabled, or not supported
				return new SupportedFileSystemFormat[ 0 ];
			}
		}

		/// <summary>
		/// Gets the properties of this volume.
		/// </summary>
		internal Vds.VDS_VOLUME_PROP2 GetProperties()
		{
			StorageProvider.VdsQueue.VerifyIsInQueue();

			// The native property block is disposed once it has been copied into the managed
			// VDS_VOLUME_PROP2.
			using( ComInterface<IVdsVolume2> volume = VdsObject.QueryInterface<IVdsVolume2>() )
			using( VDS_VOLUME_PROP2_NATIVE volumeProp2 = volume.Interface.GetProperties2() )
			{
				return new VDS_VOLUME_PROP2( volumeProp2 );
			}
		}

		/// <summary>
		/// Gets the hash code for the <see cref="GuidPathNames" />.
		/// </summary>
		public override int GetHashCode()
		{
			// The hash uses the first sorted GUID path when there is one, ignoring case as Equals
			// does. A volume with no path falls back to the base hash.
			string path = GuidPathNames.FirstOrDefault();
			if ( path != null )
				return StringComparer.OrdinalIgnoreCase.GetHashCode( path );

			return base.GetHashCode();
		}

		/// <summary>
		/// Gets a value indicating whether this instance is equal to the specified object.
		/// </summary>
		/// <remarks>Note that this is a simplistic implementation, but one that fulfills out needs.</remarks>
		public override bool Equals( object obj )
		{
			// Compare the volume paths.
			var other = obj as Volume;
			if ( other != null )
			{
				string thisPath = GuidPathNames.FirstOrDefault();
				string otherPath = other.GuidPathNames.FirstOrDefault();

				// Paths are compared only when both volumes have one, ignoring case. If either
				// list is empty, the base implementation is used.
				if ( thisPath != null && otherPath != null )
					return string.Equals( thisPath, otherPath, StringComparison.OrdinalIgnoreCase );
			}

			// Otherwise use default implementation.
			return base.Equals( obj );
		}

		/// <summary>
		/// Gets a string of format "Volume XXX: YYY".
		/// </summary>
		public override string ToString()
		{
			string path = GuidPathNames.FirstOrDefault();
			if ( path != null )
				return "Volume " + path + ": " + FriendlyName;

			return "Volume: " + FriendlyName;
		}

		/// <summary>
		/// Formats the volume as quickly as possible.
		/// </summary>
		public Task FormatAsync( string fileSystemType, short fileSystemRevision, int desiredUnitAllocationSize, string label, bool enableCompression, bool quick, bool force )
		{
			// The work runs on the VDS queue, so this method may be called from any thread. The
			// returned task finishes when the asynchronous format finishes, not when it is merely
			// queued.
			return StorageProvider.VdsQueue.InvokeAsync( () =>
			{
				using( ComInterface<IVdsVolumeMF2> volume = VdsObject.QueryInterface<IVdsVolumeMF2>() )
				{
					// The arguments are reinterpreted as unsigned values, so a negative size
					// wraps; for example -1 becomes 4294967295. Note that the COM call takes
					// force, quick and compression in a different order from this method's
					// parameters.
					return VdsAsync.Wrap( StorageProvider.VdsQueue, volume.Interface.FormatEx( fileSystemType, (ushort) fileSystemRevision, (uint) desiredUnitAllocationSize, label, force, quick, enableCompression ) ).AsTask();
				}
			} );
		}
		
		/// <summary>
		/// Adds an access path <paramref name="accessPath" /> for this volume.
		/// </summary>
		/// <remarks>Access paths can be mountpoints or drive letters.</remarks>
		public Task AddAccessPathAsync( string accessPath )
		{
			return StorageProvider.VdsQueue.InvokeAsync( () =>
			{
				using( ComInterface<IVdsVolumeMF> volume = VdsObject.QueryInterface<IVdsVolumeMF>() )
				{
					// The path is passed through unchanged, and any COM error surfaces through the
					// returned task.
					volume.Interface.AddAccessPath( accessPath );
				}
			} );
		}

		/// <summary>
		/// Called to refresh drive letter related properties when drive letters were changed.
		/// </summary>
		internal void OnDriveLetterAssigned()
		{
			StorageProvider.VdsQueue.VerifyIsInQueue();

			// Mount points are refreshed before the friendly name, because the name is built from
			// the first mount point.
			MountPoints = GetMountPoints();
			FriendlyName = GetFriendlyName();
		}

		/// <summary>
		/// Called to refresh file system related properties when the file system was modified.
		/// </summary>
		internal void OnFileSystemModifed()
		{
			StorageProvider.VdsQueue.VerifyIsInQueue();
			
			// The file system is refreshed before the friendly name, because the name uses its
			// label.
			FileSystem = GetVolumeFileSystem();
			FriendlyName = GetFriendlyName();
		}

		/// <summary>
		/// Called to refresh drive letter related properties when the mount points were changed.
		/// </summary>
		internal void OnMountPointsChanged()
		{
			StorageProvider.VdsQueue.VerifyIsInQueue();

			MountPoints = GetMountPoints();
			FriendlyName = GetFriendlyName();
		}

		/// <summary>
		/// Called to refresh volume-partition and volume-disk bindings.
		/// </summary>
		internal void RefreshRelatedPartitionsAndDisks()
		{
			StorageProvider.VdsQueue.VerifyIsInQueue();

			// Repopulate from returned info
			OnModified();
		}

		/// <summary>
		/// Called to refresh own properties manually.
		/// </summary>
		internal void OnModified()
		{
			StorageProvider.VdsQueue.VerifyIsInQueue();

			// Refresh and tell the provider we've been modified
			Update();
			// Raised only after Update has finished, so listeners see the refreshed values. It is
			// also raised when nothing changed.
			StorageProvider.InvokeVolumeModified( this );
		}
	}
}
