using System;

namespace IXDEFEN.Devices.Storage
{
	/// <summary>
	/// Custom device events (ioevent.h) that disks and volumes raise.
	/// </summary>
	public static class CustomEvents
	{
		/// <summary>
		/// Matched by value against the EventGuid of custom device notifications, so each value
		/// must stay exactly as the system sends it.
		/// </summary>
		public static readonly Guid GUID_IO_DISK_LAYOUT_CHANGE = new Guid("11dff54c-8469-41f9-b3de-ef836487c54a");
		public static readonly Guid GUID_IO_VOLUME_CHANGE = new Guid("7373654a-812a-11d0-bec7-08002be2092f");
		public static readonly Guid GUID_IO_VOLUME_NAME_CHANGE = new Guid("2de97f83-4c06-11d2-a532-00609713055a");
		public static readonly Guid GUID_IO_VOLUME_CHANGE_SIZE = new Guid("3a1625be-ad03-49f1-8ef8-6bbac182d1fd");
		public static readonly Guid GUID_IO_VOLUME_MOUNT = new Guid("b5804878-1a96-11d2-8ffd-00a0c9a06d32");
		public static readonly Guid GUID_IO_VOLUME_DISMOUNT = new Guid("d16a55e8-1059-11d2-8ffd-00a0c9a06d32");
	}
}
