using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using IXDEFEN.Devices;
using IXDEFEN.Devices.Serialization;
using Xunit;

namespace MacDrive.Tests.Devices
{
    /// <summary>
    /// A saved device tree (written in the invariant culture, as the writer does) read on a
    /// German-culture machine: a PCI controller with a SoftRAID disk and an AppleRAID disk below.
    /// </summary>
    public class DeviceTreeTests : IDisposable
    {
        /// <summary>
        /// The key goes into the XML through its ToString form, the same text the reader must parse
        /// back.
        /// </summary>
        static string P(PropertyKey key, string type, string value) =>
            $"<Property Key='{key}' Type='{type}'>{value}</Property>";

        static string HardwareIds(params string[] ids) =>
            $"<Property Key='{PropertyKeys.DEVPKEY_Device_HardwareIds}' Type='String[]'>" + string.Concat(ids.Select(id => $"<Value>{id}</Value>")) + "</Property>";

        static readonly Guid DiskClass = DeviceClasses.GUID_DEVCLASS_DISKDRIVE;

        /// <summary>
        /// Values are written in invariant form; under de-DE "1.5" would read as a different number
        /// if the reader used the current culture, which is what this tree checks. "&amp;amp;" is
        /// XML escaping and reads back as "&amp;".
        /// </summary>
        static readonly string Tree =
            "<Devices xmlns='http://schemas.zenvatra.io/deviceexplorer/2021-04-04' Version='2021-03-18'><Classes>" +
            $"<Class ClassGuid='{DiskClass:B}'><Properties>{P(PropertyKeys.DEVPKEY_NAME, "String", "Disk drives")}</Properties></Class>" +
            "</Classes><Devices><Device><Properties>" + P(PropertyKeys.DEVPKEY_Device_InstanceId, "String", @"HTREE\ROOT\0") + "</Properties><Devices>" +
            "<Device><Properties>" +
                P(PropertyKeys.DEVPKEY_Device_InstanceId, "String", @"PCI\VEN_8086&amp;DEV_1C02\3&amp;11583659&amp;0&amp;FA") +
                HardwareIds(@"PCI\VEN_8086&amp;DEV_1C02&amp;SUBSYS_00008086&amp;REV_05", @"PCI\VEN_8086&amp;DEV_1C02") +
                P(PropertyKeys.DEVPKEY_Device_DeviceDesc, "String", "SATA AHCI Controller") +
            "</Properties><Devices>" +
                "<Device><Properties>" +
                    P(PropertyKeys.DEVPKEY_Device_InstanceId, "String", @"SCSI\DISK&amp;VEN_SOFTRAID\1") +
                    HardwareIds(@"SCSI\DiskSoftRAIDVolume_________0001") +
                    P(PropertyKeys.DEVPKEY_Device_ClassGuid, "Guid", DiskClass.ToString("B")) +
                    P(PropertyKeys.DEVPKEY_Device_FriendlyName, "String", "SoftRAID Volume") +
                    P(PropertyKeys.DEVPKEY_Device_DeviceDesc, "String", "Disk drive") +
                    P(PropertyKeys.DEVPKEY_Device_RemovalPolicy, "UInt32", "3") +
                    P(PropertyKeys.DEVPKEY_Device_Address, "Int64", "-12") +
                    P(PropertyKeys.DEVPKEY_Device_InstallDate, "DateTime", "2021-04-04T10:30:00.0000000Z") +
                    P(PropertyKeys.DEVPKEY_Device_IsPresent, "Boolean", "True") +
                    P(PropertyKeys.DEVPKEY_IXDEFEN_DiskPerformance_ManualPerformanceSetting, "Double", "1.5") +
                    P(PropertyKeys.DEVPKEY_Device_Parent, "String", @"PCI\VEN_8086&amp;DEV_1C02\3&amp;11583659&amp;0&amp;FA") +
                "</Properties></Device>" +
                "<Device><Properties>" +
                    P(PropertyKeys.DEVPKEY_Device_InstanceId, "String", @"USB\VID_05AC&amp;PID_8406\2") +
                    HardwareIds(@"USB\VID_05AC&amp;PID_8406&amp;REV_0820", @"SCSI\DiskApplRAID") +
                    P(PropertyKeys.DEVPKEY_Device_ClassGuid, "Guid", DiskClass.ToString("B")) +
                "</Properties></Device>" +
            "</Devices></Device></Devices></Device></Devices></Devices>";

        /// <summary>
        /// The previous culture is kept so Dispose can restore it on this thread.
        /// </summary>
        readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;
        readonly List<string> _files = new List<string>();

        public DeviceTreeTests()
        {
            // German uses a comma as decimal separator and dot for grouping, so culture-sensitive
            // parsing would fail or misread the values.
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = _culture;
            _files.ForEach(File.Delete);
        }

        string NewFile()
        {
            var path = Path.GetTempFileName();
            _files.Add(path);
            return path;
        }

        /// <summary>
        /// The provider reads a gzip-compressed file, so the tree is compressed before it is
        /// opened.
        /// </summary>
        FileDeviceProvider Open()
        {
            var path = NewFile();
            // The streams are closed before the provider opens the file, so the gzip trailer is
            // already written.
            using (var file = File.Create(path))
            using (var zip = new GZipStream(file, CompressionMode.Compress))
            {
                var bytes = Encoding.UTF8.GetBytes(Tree);
                zip.Write(bytes, 0, bytes.Length);
            }
            return new FileDeviceProvider(path);
        }

        static IDevice Disk(IDeviceProvider provider, Func<IDevice, bool> predicate) =>
            provider.Devices.GetMembersOfClass(DiskClass).Single(predicate);

        [Fact]
        public void SavedTreeReadsBackWithItsTypedProperties()
        {
            var path = NewFile();
            // The tree is written out and read back, so the checks cover the writer as well as the
            // reader.
            using (var original = Open())
                FileDeviceWriter.Write(original, path);

            using (var copy = new FileDeviceProvider(path))
            {
                var raid = Disk(copy, d => d.IsSoftRAIDVirtualDisk());
                var p = raid.Properties;
                Assert.Equal("SoftRAID Volume", raid.FriendlyName);
                Assert.Equal(new[] { @"SCSI\DiskSoftRAIDVolume_________0001" }, raid.HardwareIDs);
                Assert.Equal(DiskClass, raid.Class.ClassGuid);
                Assert.Equal("Disk drives", raid.Class.FriendlyName);
                // Each value must come back with the type written in its Type attribute, not as
                // text.
                Assert.Equal(3u, p.GetValue<uint>(PropertyKeys.DEVPKEY_Device_RemovalPolicy));
                Assert.Equal(-12L, p.GetValue<long>(PropertyKeys.DEVPKEY_Device_Address));
                Assert.Equal(new DateTime(2021, 4, 4, 10, 30, 0, DateTimeKind.Utc), p.GetValue<DateTime>(PropertyKeys.DEVPKEY_Device_InstallDate));
                Assert.True(raid.IsPresent);
                Assert.Equal(1.5, p.GetValue<double>(PropertyKeys.DEVPKEY_IXDEFEN_DiskPerformance_ManualPerformanceSetting));
                // Device links are not saved.
                Assert.False(p.ContainsKey(PropertyKeys.DEVPKEY_Device_Parent));
                // The parent link is rebuilt from the nesting, not from the dropped Parent
                // property.
                Assert.Equal(@"PCI\VEN_8086&DEV_1C02\3&11583659&0&FA", raid.Parent.InstanceID);
                // The controller still holds both disks after the round trip.
                Assert.Equal(2, copy.Devices.RootDevice.Descendent(d => d.InstanceID == raid.Parent.InstanceID).Children.Count());
            }
        }

        [Fact]
        public void HardwareIDsGiveVendorProductSubsystemAndRevision()
        {
            using (var provider = Open())
            {
                var controller = provider.Devices.RootDevice.Children.Single();
                // The parts come from the longest PCI hardware ID; vendor, product, subsystem and
                // revision are returned as written, without a prefix.
                Assert.Equal(new[] { "8086", "1C02", "00008086", "05" },
                    new[] { controller.VendorID, controller.ProductID, controller.SubsystemID, controller.RevisionID });
                Assert.Equal("SATA AHCI Controller", controller.FriendlyName);

                var apple = Disk(provider, d => d.IsAppleRAIDVirtualDisk());
                // This USB ID carries no subsystem part, so SubsystemID is null while the other
                // parts are read.
                Assert.Equal(new[] { "05AC", "8406", null, "0820" },
                    new[] { apple.VendorID, apple.ProductID, apple.SubsystemID, apple.RevisionID });
                Assert.False(apple.IsSoftRAIDVirtualDisk());

                var raid = Disk(provider, d => d.IsSoftRAIDVirtualDisk());
                // The SCSI ID of this disk has no vendor part, so VendorID is null.
                Assert.Null(raid.VendorID);
                Assert.False(raid.IsAppleRAIDVirtualDisk());
                Assert.True(controller.IsAncestorOf(raid));
                Assert.True(raid.IsDescendentOf(provider.Devices.RootDevice));
                Assert.False(raid.IsAncestorOf(controller));
            }
        }

        [Fact]
        public void TypedGettersConvertEnumsAndRefuseOtherTypes()
        {
            using (var provider = Open())
            {
                var p = Disk(provider, d => d.IsSoftRAIDVirtualDisk()).Properties;
                // A UInt32 value converts to an enum of the same underlying type: 3 is
                // ExpectSurpriseRemoval.
                Assert.Equal(DeviceRemovalPolicy.ExpectSurpriseRemoval, p.GetValue<DeviceRemovalPolicy>(PropertyKeys.DEVPKEY_Device_RemovalPolicy));
                // Only the stored type is accepted: a UInt32 is not returned as int, even though 3
                // fits.
                Assert.Throws<InvalidCastException>(() => p.GetValue<int>(PropertyKeys.DEVPKEY_Device_RemovalPolicy));
                // A missing key throws from GetValue, returns the given default from the
                // two-argument overload, and gives false from TryGetValue.
                Assert.Throws<KeyNotFoundException>(() => p.GetValue<string>(PropertyKeys.DEVPKEY_Device_Manufacturer));
                Assert.Equal("none", p.GetValue(PropertyKeys.DEVPKEY_Device_Manufacturer, "none"));
                Assert.False(p.TryGetValue(PropertyKeys.DEVPKEY_Device_Manufacturer, out string _));
            }
        }
    }
}
