/*
 * Message naming the mount point whose drive label has changed.
 */
namespace MainApp.Messages
{
	internal class DriveLabelChanged
	{
		public DriveLabelChanged(string mountPoint)
		{
			MountPoint = mountPoint;
		}

		public string MountPoint { get; }
	}
}
