using System.IO;
using Caliburn.Micro;
using IXDEFEN.Devices;
using IXDEFEN.Devices.Storage;
using MainApp.Library;
using Xunit;

namespace MacDrive.Tests.DesktopApp
{
    public class VolumeDiscoveryTests
    {
        /// <summary>
        /// A disk-image record that no mounter holds open is stale: it is deleted and no volume
        /// appears (the cfgmgr32 stand-in reports no disks either).
        /// </summary>
        [Fact]
        public void AStaleDiskImageRecordIsDroppedAndNoVolumeAppears()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ixdefen.macdrive.disk-images");
            string record = Path.Combine(folder, "mounted-stale.xml");
            Directory.CreateDirectory(folder);
            File.WriteAllText(record, "<Mount MountPoint='/' Source='/images/stale.dmg' ProcessID='1' />");

            var devices = new LocalDeviceProvider();
            devices.Start();
            using (var volumes = new VolumeInfosService(new EventAggregator(), new StorageProvider(devices)))
            {
                volumes.Start();

                Assert.Empty(volumes.SupportedVolumes);
                Assert.False(File.Exists(record));
            }
            devices.Dispose();
        }
    }
}
