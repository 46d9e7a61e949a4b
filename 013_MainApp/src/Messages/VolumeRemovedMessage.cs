/*
 * Message carrying a volume that has been removed from the system.
 */
using IXDEFEN.Devices.Storage;

namespace MainApp.Messages
{
	internal class VolumeRemovedMessage
	{
		public VolumeRemovedMessage(IVolume volume)
		{
			Volume = volume;
		}

		public IVolume Volume { get; }
	}
}
