/*
 * Describes a mounted disk image from an XML record whose root carries MountPoint, Source and
 * ProcessID attributes, filling the rest from the drive at that mount point. Identity rests on
 * Source alone, so sets of these records treat two with the same Source as one volume.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using IXDEFEN.Devices;
using IXDEFEN.Devices.Storage;
using IXDEFEN.Shell;

namespace MainApp.Library
{
	internal class ImagedVolumeInfo : IVolume, IImagedVolumeInfo
	{
		public ImagedVolumeInfo(XDocument document)
		{
			// A missing attribute makes Value throw and a non-numeric ProcessID makes Parse throw,
			// so a malformed record fails construction.
			var mountPoint = document.Root.Attribute("MountPoint").Value;

			Source = document.Root.Attribute("Source").Value;
			ProcessID = Int32.Parse(document.Root.Attribute("ProcessID").Value);

			var driveInfo = new DriveInfo(mountPoint);

			// Each drive property is read in its own try, so one failing query leaves only that
			// property at its default.
			try
			{
				FriendlyName = SHFileInfo.ForPath(mountPoint).DisplayName;
			}
			catch { }

			try
			{
				DriveType = driveInfo.DriveType;
			}
			catch { }

			try
			{
				FileSystemName = driveInfo.DriveFormat;
			}
			catch { }

			try
			{
				Label = driveInfo.VolumeLabel;
			}
			catch { }

			try
			{
				Name = driveInfo.Name;
			}
			catch { }

			try
			{
				MountPoints = new[] { mountPoint };
			}
			catch { }

			try
			{
				AvailableCapacity = driveInfo.AvailableFreeSpace;
			}
			catch { }

			try
			{
				TotalCapacity = driveInfo.TotalSize;
			}
			catch { }
		}



		public IEnumerable<IDisk> RelatedDisks => Enumerable.Empty<IDisk>();

		public IEnumerable<string> MountPoints { get; }

		public string GuidPath => null;

		public bool ContainsSystemResources => false;

		public string FriendlyName { get; }

		public string Source { get; }

		public int ProcessID { get; }


		// IDevice

		public IDeviceInterface DeviceInterface => null;

		public string Path => null;


		// IDrive

		public DriveType DriveType { get; }
		public bool IsReady => true;
		public string FileSystemName { get; }
		public string Label { get; }
		public string Name { get; }


		// IDrive.IFullDrive

		public long AvailableCapacity { get; }
		public long TotalCapacity { get; }


		// Overridden object members

		public override int GetHashCode() => Source.GetHashCode();

		/// <summary>
		/// Any object that is not an ImagedVolumeInfo is compared against a null Source and is
		/// unequal.
		/// </summary>
		public override bool Equals(object obj) => Source.Equals((obj as ImagedVolumeInfo)?.Source);
	}
}
