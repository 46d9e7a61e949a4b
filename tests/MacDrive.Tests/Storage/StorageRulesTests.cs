using System.Runtime.InteropServices;
using IXDEFEN.Devices.Storage;
using IXDEFEN.Devices.Storage.Native;
using Xunit;

namespace MacDrive.Tests.Storage
{
    public class StorageRulesTests
    {
        [Fact]
        public void MultiStringsAndMountPointsSplitAndEnd()
        {
            // Splitting ends at the first empty entry (two nulls in a row), so anything after it
            // is ignored.
            var chars = "C:\\\0D:\\Mount\\\0\0garbage".ToCharArray();
            Assert.Equal(new[] { "C:\\", "D:\\Mount\\" }, StringHelper.FromNullSeparated(chars, chars.Length));
            Assert.Empty(StringHelper.FromNullSeparated("\0".ToCharArray(), 1));
            // The six characters are "E:\", a null and "F:". The last entry has no closing null
            // and is dropped.
            Assert.Equal(new[] { "E:\\" }, StringHelper.FromNullSeparated("E:\\\0F:".ToCharArray(), 6));

            Assert.Equal("C:\\", "C:".EnsureTrailingBackslash());
            Assert.Equal("C:\\", "C:\\".EnsureTrailingBackslash());
            // Null passes through unchanged.
            Assert.Null(((string)null).EnsureTrailingBackslash());
        }

        /// <summary>
        /// Drive layout entries are read one after another: each common part is followed by one
        /// union part of the same size whatever the partition style.
        /// </summary>
        [Fact]
        public void DriveLayoutEntriesKeepTheirNativeSizes()
        {
            Assert.Equal(48, Marshal.SizeOf<DRIVE_LAYOUT_INFORMATION_EX>());
            // Every entry is 144 bytes, so a size error shifts every later entry.
            Assert.Equal(144, Marshal.SizeOf<PARTITION_INFORMATION_EX>() + Marshal.SizeOf<PARTITION_INFORMATION_GPT>());
            Assert.Equal(Marshal.SizeOf<PARTITION_INFORMATION_GPT>(), Marshal.SizeOf<PARTITION_INFORMATION_MBR>());
            Assert.Equal(8, (int)Marshal.OffsetOf<PARTITION_INFORMATION_MBR>(nameof(PARTITION_INFORMATION_MBR.PartitionId)));
        }
    }
}
