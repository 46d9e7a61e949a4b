/*
 * Asks a device through driver I/O controls for the volumes in its container and the snapshots of
 * the mounted volume, and can send a password to it. The constructor opens the device once and
 * reuses one 4096-byte buffer for both queries. Each reply is read in order as a packed header,
 * then per-entry records, each followed by a length-prefixed UTF-16 name. Either query may fail
 * without stopping construction; what it read before failing is kept. Authenticate reopens the
 * device from DeviceFilePath alone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using IXDEFEN.Devices.Storage;
using IXDEFEN.NativeIO;

namespace MainApp.Library
{
	internal class ApfsVolume
	{
		public string DeviceFilePath { get; }
		public string MountPoint { get; }

		public Guid ContainerGUID { get; }
		public Guid VolumeGUID { get; }

		public VolumeInfo CurrentVolume { get; }
		public IEnumerable<VolumeInfo> VolumesInContainer { get; }

		public SnapshotInfo CurrentSnapshot { get; }
		public IEnumerable<SnapshotInfo> SnapshotsInVolume { get; }


		public ApfsVolume(IVolume volume)
		{
			DeviceFilePath = volume.DeviceInterface.FilePath;
			// First throws when the volume has no mount point, so such a volume cannot be wrapped.
			MountPoint = volume.MountPoints.First();

			using (var file = NativeFile.OpenDevice(DeviceFilePath, NativeFile.DeviceAccessFlags.Read))
			using (var outValues = HGlobal.Alloc(4096))
			{
				var rosettaVolumes = new List<VolumeInfo>();
				var lockedVolumes = new List<SnapshotInfo>();

				// Exceptions are swallowed so a device that rejects this query still yields an
				// object; entries read before a failure stay in the list, and CurrentVolume stays
				// null when no entry matches.
				try
				{
					file.DeviceIoControl(MD_IOCTL_GET_APFS_VOLUMES, outputBuffer: outValues);

					var br = new BufferReader(outValues.Handle);
					var volumesInfo = br.Read<MD_IOCTL_GET_APFS_VOLUMES_DATAOUT>();
					for (int i = 0; i < volumesInfo.VolumeCount; i++)
					{
						var v = br.Read<MD_IOCTL_GET_APFS_VOLUMES_VOLUME_DATA>();
						var n = br.Read<MACDRIVE_NAMED_OBJECT>();
						// NameLength counts bytes, so a length of 10 reads 5 characters.
						var volumeName = br.ReadUnicodeString(n.NameLength / 2);
						var volumeInfo = new VolumeInfo(v.VolumeID, volumeName);
						rosettaVolumes.Add(volumeInfo);

						if (v.VolumeID == volumesInfo.CurrentVolumeObjectID)
							CurrentVolume = volumeInfo;
					}
					ContainerGUID = volumesInfo.ContainerGUID;
				}
				catch { }

				try
				{
					file.DeviceIoControl(MD_IOCTL_GET_VOLUME_SNAPSHOTS, outputBuffer: outValues);

					var br = new BufferReader(outValues.Handle);
					var snapshotsInfo = br.Read<MD_IOCTL_GET_VOLUME_SNAPSHOTS_DATAOUT>();
					for (int i = 0; i < snapshotsInfo.SnapshotCount; i++)
					{
						var s = br.Read<MD_IOCTL_GET_VOLUME_SNAPSHOT_DATA>();
						var n = br.Read<MACDRIVE_NAMED_OBJECT>();
						var snapshotName = br.ReadUnicodeString(n.NameLength / 2);
						var snapshotInfo = new SnapshotInfo(s.SnapshotID, ReformatSnapshotName(snapshotName), snapshotName);
						lockedVolumes.Add(snapshotInfo);

						if (s.SnapshotID == snapshotsInfo.CurrentSnapshotID)
							CurrentSnapshot = snapshotInfo;
					}
					VolumeGUID = snapshotsInfo.VolumeGUID;
				}
				catch { }

				VolumesInContainer = rosettaVolumes;
				// Ordering uses the raw names, so names sharing a prefix and a fixed-width
				// timestamp list newest first; the query runs again on each enumeration.
				SnapshotsInVolume = lockedVolumes.OrderByDescending(si => si.OriginalName);
			}
		}

		public void Authenticate(string password)
		{
			using (var file = NativeFile.OpenDevice(DeviceFilePath, NativeFile.DeviceAccessFlags.Read))
			using (var data = HGlobal.Alloc(4096))
			{
				// The buffer holds a 2-byte length field set to twice the character count, then
				// each character's low byte from offset 2, then a zero byte: for "abc" the field
				// is 6, the characters sit at offsets 2 to 4 and the zero at 5.
				byte lengthInBytes = (byte)(password.Length * 2);
				Marshal.WriteInt16(data.Handle, 0, lengthInBytes);
				int offset = 2;
				foreach (char c in password.ToCharArray())
				{
					Marshal.WriteByte(data.Handle, offset, (byte)c);
					++offset;
				}
				Marshal.WriteByte(data.Handle, offset, (byte)0);
				++offset;
				// Unlike the constructor's queries this call is not wrapped, so a failure reaches
				// the caller.
				file.DeviceIoControl(MD_IOCTL_SET_VOLUME_PASSWORD, data);
			}
		}

		/// <summary>
		/// Names without the prefix, or whose stamp does not parse, come back unchanged. ".backup"
		/// is stripped before ".local", so a stamp ending ".local.backup" is fully stripped, while
		/// one ending ".backup.local" keeps ".backup" and fails to parse.
		/// </summary>
		private static string ReformatSnapshotName(string snapshotName)
		{
			if (snapshotName.StartsWith("com.apple.TimeMachine."))
			{
				var dateString = snapshotName.Substring("com.apple.TimeMachine.".Length);
				if (dateString.EndsWith(".backup"))
					dateString = dateString.Substring(0, dateString.Length - ".backup".Length);
				if (dateString.EndsWith(".local"))
					dateString = dateString.Substring(0, dateString.Length - ".local".Length);

				// The stamp must match year-month-day-hourminutesecond exactly and is read as
				// local time.
				if (DateTime.TryParseExact(dateString, "yyyy-MM-dd-HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var date))
					return $"Time Machine backup ({date})";
			}

			return snapshotName;
		}

		/// <summary>
		/// Trims trailing backslashes and swaps a \\?\ prefix for \\.\, so \\?\X\ becomes \\.\X.
		/// </summary>
		private static string InterfacePathToFilePath(string path)
		{
			path = path.TrimEnd('\\');

			if (path.StartsWith(@"\\?\"))
				path = @"\\.\" + path.Substring(@"\\?\".Length);
			return path;
		}

		private static readonly int MD_IOCTL_GET_APFS_VOLUMES = Ioctl.CTL_CODE(FILE_DEVICE.SYMLINK, 0x840, METHOD.BUFFERED, FILE.ANY_ACCESS);
		private static readonly int MD_IOCTL_GET_VOLUME_SNAPSHOTS = Ioctl.CTL_CODE(FILE_DEVICE.SYMLINK, 0x84B, METHOD.BUFFERED, FILE.ANY_ACCESS);
		private static readonly int MD_IOCTL_SET_VOLUME_PASSWORD = Ioctl.CTL_CODE(FILE_DEVICE.SYMLINK, 0x925, METHOD.BUFFERED, FILE.ANY_ACCESS);


		public class VolumeInfo
		{
			public VolumeInfo(ulong volumeID, string name)
			{
				VolumeID = volumeID;
				Name = name;
			}

			public ulong VolumeID { get; }
			public string Name { get; }
		}

		public class SnapshotInfo
		{
			/// <summary>
			/// Name is the display label; OriginalName keeps the raw name used for ordering.
			/// </summary>
			public SnapshotInfo(ulong snapshotID, string name, string originalName)
			{
				SnapshotID = snapshotID;
				Name = name;
				OriginalName = originalName;
			}

			public ulong SnapshotID { get; }
			public string Name { get; }
			public string OriginalName { get; }
		}

		/// <summary>
		/// Pack = 1 removes padding so each struct matches the reply bytes field for field.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct MACDRIVE_NAMED_OBJECT
		{
			public Int16 NameLength;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct MD_IOCTL_GET_APFS_VOLUMES_DATAOUT
		{
			public Int32 Size;
			public Guid ContainerGUID;
			public Int16 VolumeCount;
			public UInt64 CurrentVolumeObjectID;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct MD_IOCTL_GET_APFS_VOLUMES_VOLUME_DATA
		{
			public Int32 Size;
			public Int64 Index;
			public UInt64 VolumeID;
			public Guid VolumeGUID;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct MD_IOCTL_GET_VOLUME_SNAPSHOTS_DATAOUT
		{
			public Int32 Size;
			public Guid VolumeGUID;
			public Int16 SnapshotCount;
			public UInt64 CurrentSnapshotID;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct MD_IOCTL_GET_VOLUME_SNAPSHOT_DATA
		{
			public Int32 Size;
			public Int64 Index;
			public UInt64 SnapshotID;
		}
	}
}
