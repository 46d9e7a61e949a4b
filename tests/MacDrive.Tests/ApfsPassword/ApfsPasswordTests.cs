using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using ApfsPasswordLibrary.Library;
using ApfsPasswordLibrary.ViewModels;
using IXDEFEN.Devices;
using IXDEFEN.Devices.Storage;
using Xunit;

namespace MacDrive.Tests.ApfsPassword
{
    /// <summary>
    /// A settable IVolume whose defaults (ready, APFS, no mount points) make an APFS candidate
    /// unless a test changes them.
    /// </summary>
    class Volume : IVolume
    {
        public IEnumerable<IDisk> RelatedDisks { get; set; }
        public IEnumerable<string> MountPoints { get; set; } = new string[0];
        public string GuidPath { get; set; }
        public bool ContainsSystemResources { get; set; }
        public string FriendlyName { get; set; }
        public IDeviceInterface DeviceInterface { get; set; }
        public string Path { get; set; }
        public DriveType DriveType { get; set; }
        public bool IsReady { get; set; } = true;
        public string FileSystemName { get; set; } = "APFS";
        public string Label { get; set; }
        public string Name { get; set; }
        public long AvailableCapacity { get; set; }
        public long TotalCapacity { get; set; }
    }

    public class ApfsPasswordTests
    {
        [Fact]
        public void OnlyReadyApfsVolumesArePrompted()
        {
            // Lowercase "apfs" passes too, so the name's case doesn't matter.
            Assert.True(ApfsVolume.IsVolumeAPFS(new Volume { FileSystemName = "apfs" }));
            Assert.False(ApfsVolume.IsVolumeAPFS(new Volume { IsReady = false }));
            Assert.False(ApfsVolume.IsVolumeAPFS(new Volume { FileSystemName = "HFS+" }));
            // A null file system name gives false rather than throwing.
            Assert.False(ApfsVolume.IsVolumeAPFS(new Volume { FileSystemName = null }));
        }

        [Fact]
        public void AVolumeWithoutTheDriverReadsAsNotEncryptedAndRefusesAPassword()
        {
            var volume = new ApfsVolume(new Volume { GuidPath = @"\\?\Volume{00000000-0000-0000-0000-000000000001}\" });
            // The \\?\ prefix becomes \\.\ and the trailing backslash is dropped.
            Assert.Equal(@"\\.\Volume{00000000-0000-0000-0000-000000000001}", volume.DeviceFilePath);
            var state = volume.GetCryptoState();
            Assert.False(state.IsEncrypted || state.IsUnlocked || state.UsesHardwareEncryption);
            Assert.Equal(Guid.Empty, state.VolumeCryptoID);
            Assert.Equal(2, Assert.Throws<Win32Exception>(() => volume.Authenticate("secret")).NativeErrorCode);
        }

        [Fact]
        public void ThePasswordGoesToTheDriverAsLengthBytesAndTerminator()
        {
            // The APFS driver's own device stands in for a volume the driver serves.
            var log = DriverLog.Use();
            new ApfsVolume(new Volume { GuidPath = @"\\?\MacDriveApfsDriver" }).Authenticate("pw");
            Assert.Contains(File.ReadAllLines(log), line => line.StartsWith(@"\\.\MacDriveApfsDriver 0x00222494 0400707700"));
        }

        [Fact]
        public void UnlockNeedsAPasswordAndTheHintToggles()
        {
            var dialog = new PasswordRequestViewModel();
            Assert.Equal("'Volume Name' is encrypted with APFS. To mount the volume, type the password below and click Unlock.", dialog.Prompt);
            Assert.False(dialog.CanUnlock);
            // With no hint set, its button is disabled and the hint hidden.
            Assert.True(dialog.HintButtonEnabled == false && dialog.HintVisible == false);
            dialog.Hint = "first pet";
            dialog.ToggleHint();
            Assert.True(dialog.HintVisible);
            Assert.Equal("Hide info", dialog.HintButtonText);
            dialog.ToggleHint();
            Assert.Equal("Show info", dialog.HintButtonText);
        }
    }

    public class GateTests
    {
        [Fact]
        public void OneProcessHoldsTheGateAndAnotherThreadMayOpenIt()
        {
            var name = "test-" + Guid.NewGuid();
            var holder = new GlobalExecutionGate(name);
            var other = new GlobalExecutionGate(name);
            // The gate is held from a pool thread yet released by Dispose on this one, so it isn't
            // tied to the thread that locked it.
            System.Threading.Tasks.Task.Run(() => Assert.True(holder.LockGate())).Wait();
            // Same name in the same process: the second gate is refused while the first holds it.
            Assert.False(other.LockGate());
            holder.Dispose();
            Assert.True(other.LockGate());
            other.Dispose();
        }
    }

    /// <summary>Points the kernel32 stand-in at one log file for the test run.</summary>
    static class DriverLog
    {
        /// <summary>
        /// There is one file per test run, shared by every test that calls Use.
        /// </summary>
        static readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "macdrive-tests-" + Guid.NewGuid().ToString("N") + ".log");

        public static string Use()
        {
            // This is set for the whole process, so it also applies to tests that run alongside or
            // afterwards.
            Environment.SetEnvironmentVariable("MACDRIVE_DRIVER_LOG", Path);
            return Path;
        }
    }
}
