/*
 * Base for storage objects bound to one device interface; it holds the owning provider and the
 * interface and opens the device file. After Start, per-interface custom device events are routed
 * to the subclass handler. Dispose releases the event source, and calling Dispose before Start
 * does nothing.
 */
using IXDEFEN.Core;
using IXDEFEN.NativeIO;

namespace IXDEFEN.Devices.Storage
{
	internal abstract class StorageItem
	{
		private IDeviceInterfaceInstanceEventsSource _deviceNotifications;

		protected abstract void DeviceNotifications_DeviceCustomEvent(object sender, DeviceCustomEventArgs e);

		protected StorageItem(StorageProvider storageProvider, IDeviceInterface deviceInterface)
		{
			StorageProvider = storageProvider;
			DeviceInterface = deviceInterface;
		}

		internal void Dispose()
		{
			_deviceNotifications?.Dispose();
			_deviceNotifications = null;
		}

		protected StorageProvider StorageProvider { get; }

		public IDeviceInterface DeviceInterface { get; }

		internal void Start()
		{
			// Start must run only after construction has succeeded. DisksCollection calls it right
			// after adding the disk to its list.
			_deviceNotifications = StorageProvider.DeviceProvider.CreateDeviceInterfaceInstanceEventsSource(DeviceInterface);
			_deviceNotifications.DeviceCustomEvent += DeviceNotifications_DeviceCustomEvent;
			_deviceNotifications.Start();
		}

		protected NativeFile OpenDevice() => NativeFile.OpenDevice(DeviceInterface.FilePath);
	}
}
