using System;
using System.Collections.Generic;
using System.Linq;
using IXDEFEN.Devices;
using IXDEFEN.Devices.Storage;
using Xunit;

namespace MacDrive.Tests.Storage
{
    public class StorageProviderTests
    {
        [Fact]
        public void StartsOverTheLocalDevicesAndListsNoDisksOrVolumes()
        {
            using (var devices = new LocalDeviceProvider())
            using (var storage = new StorageProvider(devices))
            {
                devices.Start();
                storage.Start();
                storage.Refresh();

                Assert.Empty(storage.Disks);
                Assert.Empty(storage.Volumes);
            }
        }

        [Fact]
        public void FollowsVolumeArrivalChangeAndDeparture()
        {
            using (var devices = new Devices())
            using (var storage = new StorageProvider(devices))
            {
                var seen = new List<string>();
                storage.VolumeArrived += (s, e) => seen.Add("arrived " + e.Volume.Path);
                storage.VolumeMountPointsChanged += (s, e) => seen.Add("mount points " + e.Volume.Path);
                storage.VolumeDeparted += (s, e) => seen.Add("departed " + e.Volume.Path);
                storage.Start();
                Assert.Empty(storage.Volumes);
                // The source exists only once Start has asked for it, so this read must come after
                // Start.
                var volumes = devices.Sources[DeviceInterfaceClasses.GUID_DEVINTERFACE_VOLUME];

                volumes.Raise(true, @"\\?\STORAGE#Volume#1");
                // Paths compare without regard to case: the second arrival adds nothing, and the
                // first spelling is kept.
                volumes.Raise(true, @"\\?\storage#volume#1");
                Assert.Equal(new[] { @"\\?\STORAGE#Volume#1" }, storage.Volumes.Select(v => v.Path));

                // Of the three events recorded, only the name change shows, as a mount point
                // change.
                devices.Instance.Custom(CustomEvents.GUID_IO_VOLUME_NAME_CHANGE);
                devices.Instance.Custom(CustomEvents.GUID_IO_DISK_LAYOUT_CHANGE);
                // A departure in other casing still removes the volume and is reported with the
                // arrival's spelling.
                volumes.Raise(false, @"\\?\STORAGE#VOLUME#1");

                Assert.Empty(storage.Volumes);
                Assert.Equal(new[] { @"arrived \\?\STORAGE#Volume#1", @"mount points \\?\STORAGE#Volume#1", @"departed \\?\STORAGE#Volume#1" }, seen);
                // The volume's own events source is disposed when the volume departs.
                Assert.True(devices.Instance.Disposed);
            }
        }

        /// <summary>
        /// The local devices (none here), with events sources the test raises.
        /// </summary>
        class Devices : LocalDeviceProvider, IDeviceProvider
        {
            /// <summary>
            /// Keyed by interface class. A later request for a class replaces its source.
            /// </summary>
            public readonly Dictionary<Guid, Source> Sources = new Dictionary<Guid, Source>();
            public Source Instance;

            /// <summary>
            /// Reimplemented so the provider gets sources the test can raise instead of real ones.
            /// </summary>
            IDeviceInterfaceEventsSource IDeviceProvider.CreateDeviceInterfaceEventsSource(Guid deviceInterfaceClass) =>
                Sources[deviceInterfaceClass] = new Source();

            IDeviceInterfaceInstanceEventsSource IDeviceProvider.CreateDeviceInterfaceInstanceEventsSource(IDeviceInterface deviceInterface) =>
                Instance = new Source();
        }

        class Source : IDeviceInterfaceEventsSource, IDeviceInterfaceInstanceEventsSource
        {
            public bool Disposed;
            public event EventHandler<DeviceInterfaceEventArgs> DeviceInterfaceArrived;
            public event EventHandler<DeviceInterfaceEventArgs> DeviceInterfaceDeparted;
            public event EventHandler<DeviceCustomEventArgs> DeviceCustomEvent;
            public event EventHandler<DeviceQueryRemoveEventArgs> DeviceQueryRemove { add { } remove { } }
            public event EventHandler DeviceQueryRemoveFailed { add { } remove { } }
            public event EventHandler DeviceRemoveComplete { add { } remove { } }
            public event EventHandler DeviceRemovePending { add { } remove { } }

            public void Start() { }
            public void Dispose() => Disposed = true;

            public void Raise(bool arrived, string path) =>
                (arrived ? DeviceInterfaceArrived : DeviceInterfaceDeparted)?.Invoke(this, new DeviceInterfaceEventArgs(new Interface(path)));

            public void Custom(Guid eventGuid) => DeviceCustomEvent?.Invoke(this, new DeviceCustomEventArgs(eventGuid, null));
        }

        class Interface : DeviceInterfaceBase
        {
            public Interface(string path) { InstanceID = path; }
            public override string InstanceID { get; }
            public override IDevice Device => null;
            public override IDeviceInterfaceClass Class => null;
            public override IProperties Properties => null;
        }
    }
}
