using System;
using System.Collections.Generic;
using System.IO;
using IXDEFEN.Devices;
using IXDEFEN.Devices.Storage;
using MacDrive;
using Xunit;

namespace MacDrive.Tests.MacVolumes
{
    public class MacVolumeTests
    {
        [Fact]
        public void RecognisesHfsAndApfsAndChoosesTheirReader()
        {
            // Each of these five names maps to the HFS reader.
            foreach (var name in new[] { "HFS", "HFS+", "HFSJ", "HFSX", "HFSXJ" })
                Assert.IsAssignableFrom<IHFSVolume>(new Volume(name).AsMacVolume());
            Assert.IsAssignableFrom<IAPFSVolume>(new Volume("APFS").AsMacVolume());

            Assert.Null(new Volume("NTFS").AsMacVolume());
            // Names are matched by case: "apfs" in lower case is not recognised.
            Assert.Null(new Volume("apfs").AsAPFSVolume());
            // The typed views don't cross, so an APFS volume yields no HFS view.
            Assert.Null(new Volume("APFS").AsHFSVolume());
            // A null name only answers "not Mac" here, but FromVolumeInfo rejects it with
            // ArgumentNullException and any non-Mac name with ArgumentException.
            Assert.False(new Volume(null).IsMacVolume());
            Assert.Throws<ArgumentNullException>(() => MacVolume.FromVolumeInfo(new Volume(null)));
            Assert.Throws<ArgumentException>(() => MacVolume.FromVolumeInfo(new Volume("exFAT")));
        }

        /// <summary>
        /// No MacDrive driver answers for these volumes here, so both readers fall back to zero
        /// counts.
        /// </summary>
        [Fact]
        public void CountsAreZeroWhenTheDriverCannotBeAsked()
        {
            foreach (var name in new[] { "APFS", "HFS+" })
            {
                var volume = MacVolume.FromVolumeInfo(new Volume(name));
                Assert.Equal(0, volume.FileCount);
                Assert.Equal(0, volume.FolderCount);
                // Readers made from equal volume infos compare equal, and this Volume's equality
                // rests on FileSystemName alone.
                Assert.Equal(volume, MacVolume.FromVolumeInfo(new Volume(name)));
            }
        }

        /// <summary>
        /// Test volume whose only varying fact is its file system name. The hash code is constant,
        /// so equal instances always hash alike.
        /// </summary>
        class Volume : IVolume
        {
            public Volume(string fileSystemName) { FileSystemName = fileSystemName; }
            public string FileSystemName { get; }
            /// <summary>
            /// A new interface object on each read.
            /// </summary>
            public IDeviceInterface DeviceInterface => new Interface();
            public string GuidPath => @"\\?\Volume{6e3f2f6a-0000-0000-0000-100000000000}\";
            public IEnumerable<IDisk> RelatedDisks => new IDisk[0];
            public IEnumerable<string> MountPoints => new[] { @"M:\" };
            public bool ContainsSystemResources => false;
            public string FriendlyName => "Mac";
            public string Path => DeviceInterface.FilePath;
            public DriveType DriveType => DriveType.Fixed;
            public bool IsReady => true;
            public string Label => "Mac";
            public string Name => @"M:\";
            public long AvailableCapacity => 0;
            public long TotalCapacity => 0;
            public override bool Equals(object obj) => obj is Volume other && other.FileSystemName == FileSystemName;
            public override int GetHashCode() => 0;
        }

        class Interface : DeviceInterfaceBase
        {
            public override string InstanceID => @"\\?\STORAGE#Volume#{6e3f2f6a}#{53f5630d-b6bf-11d0-94f2-00a0c91efb8b}";
            public override IDevice Device => null;
            public override IDeviceInterfaceClass Class => null;
            public override IProperties Properties => null;
        }
    }
}
