/*
 * Message carrying a volume that has just become available to the application.
 */
using IXDEFEN.Devices.Storage;

namespace MainApp.Messages
{
	internal class VolumeArrivedMessage
	{
		public VolumeArrivedMessage(IVolume volume)
		{
			Volume = volume;
		}

		public IVolume Volume { get; }
	}
}
