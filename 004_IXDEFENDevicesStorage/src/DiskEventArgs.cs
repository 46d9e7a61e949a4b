/*
 * Carries the disk affected by a StorageProvider disk event.
 */
using System;

namespace IXDEFEN.Devices.Storage
{
	public class DiskEventArgs : EventArgs
	{
		public DiskEventArgs(IDisk disk)
		{
			Disk = disk;
		}

		public IDisk Disk { get; }
	}
}
