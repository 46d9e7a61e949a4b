using System.Linq;
using IXDEFEN.Devices;
using Xunit;

namespace MacDrive.Tests.Devices
{
    public class LocalDeviceProviderTests
    {
        [Fact]
        public void StartsAndListsNoDevicesOfInterest()
        {
            using (var provider = new LocalDeviceProvider())
            {
                provider.Start();

                // On this platform the provider lists no classes, interfaces or disks.
                Assert.Empty(provider.DeviceClasses.GetAll());
                Assert.Empty(provider.DeviceInterfaceClasses.GetAll());
                Assert.Empty(provider.DeviceInterfaces.GetMembersOfClass(DeviceInterfaceClasses.GUID_DEVINTERFACE_VOLUME));
                Assert.Empty(provider.Devices.GetMembersOfClass(DeviceClasses.GUID_DEVCLASS_DISKDRIVE));

                var root = provider.Devices.RootDevice;
                // Only the root device exists: it has no parent, no children and is found by its
                // own instance ID.
                Assert.Equal(new[] { root }, provider.Devices.GetAll());
                Assert.Null(root.Parent);
                Assert.Empty(root.Children);
                Assert.True(provider.Devices.TryGet(root.InstanceID, out _));
                Assert.False(provider.Devices.TryGet(@"USBSTOR\DISK\0", out _));
                Assert.False(provider.DeviceInterfaces.TryGet(@"\\?\no#such#interface", out _));
                // The root's InstanceId property holds the same text as its InstanceID.
                Assert.Equal(root.InstanceID, root.Properties[PropertyKeys.DEVPKEY_Device_InstanceId]);

                // Event sources must start and dispose cleanly even when there is nothing to
                // report.
                using (var events = provider.CreateDeviceInterfaceEventsSource(DeviceInterfaceClasses.GUID_DEVINTERFACE_VOLUME))
                    events.Start();
                using (var events = provider.CreateDeviceEventsSource())
                    events.Start();
            }
        }
    }
}
