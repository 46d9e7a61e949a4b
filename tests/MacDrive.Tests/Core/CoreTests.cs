using System;
using System.Globalization;
using System.Reflection;
using IXDEFEN.Estimates;
using IXDEFEN.NativeIO;
using IXDEFEN.Units;
using Xunit;

namespace MacDrive.Tests.Core
{
    public class ByteSizeTests
    {
        /// <summary>
        /// A fixed culture keeps the group and decimal separators stable: en-US gives "1,023.00"
        /// whatever culture the machine runs in.
        /// </summary>
        static readonly CultureInfo En = CultureInfo.GetCultureInfo("en-US");

        [Fact]
        public void FormatsInTheLargestUnitWithTwoDecimals()
        {
            // 1536 / 1024 = 1.5, so the default format uses the largest unit that keeps the value
            // at least 1 and shows two decimals.
            Assert.Equal("1.50 KB", ByteSize.ToString(1536, null, En));
            // 1023 is one short of a kilobyte, so it stays in bytes.
            Assert.Equal("1,023.00 bytes", ByteSize.ToString(1023, null, En));
            Assert.Equal("0.00 bytes", ByteSize.ToString(0, null, En));
        }

        [Fact]
        public void FormatChoosesUnitBasePrecisionAndRounding()
        {
            // "Dec" switches to a base of 1000 (1,500,000 / 1000² = 1.5), and the digit after the
            // unit sets the precision.
            Assert.Equal("1.5 MB", ByteSize.ToString(1_500_000, "Dec MB1", En));
            // 1263 / 1024 = 1.2334, which makes rounding up and rounding down differ in the second
            // decimal.
            Assert.Equal("1.24 KB", ByteSize.ToString(1263, "Up", En));
            Assert.Equal("1.23 KB", ByteSize.ToString(1263, "Down", En));
            // 1.5 GB at zero decimals rounds to 2, whether halves go to even or away from zero.
            Assert.Equal("2 GB", ByteSize.ToString(3 * ByteSize.OneGB / 2, "GB0", En));
            Assert.Throws<FormatException>(() => ByteSize.ToString(1, "zz", En));
        }
    }

    public class RemainingTimeEstimateTests
    {
        [Fact]
        public void StartsFromUnknownAndFormatsTheRemainingTime()
        {
            var estimate = new RemainingTimeEstimate();
            Assert.Equal(EstimateState.Unknown, estimate.State);
            estimate.Start();
            Assert.Equal(EstimateState.Active, estimate.State);
            // A second Start on an active estimate is refused rather than restarting it.
            Assert.Throws<InvalidOperationException>(() => estimate.Start());
            estimate.Update(1, 2);
            estimate.Complete();
            Assert.Equal(EstimateState.Completed, estimate.State);
        }

        [Fact]
        public void ShortAndLongTexts()
        {
            // The formatter is not public, so it is reached through reflection by its full type
            // name.
            var formatter = typeof(RemainingTimeEstimate).Assembly.GetType("IXDEFEN.Estimates.RemainingTimeEstimateFormatter");
            string Format(TimeSpan span, string format) => (string)formatter.GetMethod("ToString", new[] { typeof(TimeSpan?), typeof(string), typeof(CultureInfo) })
                .Invoke(null, new object[] { span, format, CultureInfo.InvariantCulture });

            // "t" keeps only the two largest non-zero units.
            Assert.Equal("3 d 4 h", Format(new TimeSpan(3, 4, 0, 0), "t"));
            Assert.Equal("2 min 5 s", Format(new TimeSpan(0, 2, 5), "t"));
            Assert.Equal("About 1 hour and 30 minutes remaining", Format(new TimeSpan(1, 30, 0), "T"));
            // The long form drops the seconds: 1 min 3 s reads as one minute.
            Assert.Equal("About 1 minute remaining", Format(new TimeSpan(0, 1, 3), "T"));
        }
    }

    public class IoctlTests
    {
        [Fact]
        public void ControlCodesFollowTheWinIoctlLayout()
        {
            Assert.Equal(0x2D1080, Ioctl.StorageGetDeviceNumber);
            Assert.Equal(0x2D1400, Ioctl.StorageQueryProperty);
            // CTL_CODE packs (device << 16) | (access << 14) | (function << 2) | method; the
            // unknown device type 0x22 gives 0x220000, and function 2118 shifted by 2 gives
            // 0x2118.
            Assert.Equal(0x222118, Ioctl.CTL_CODE(FILE_DEVICE.UNKNOWN, 2118, METHOD.BUFFERED, FILE.ANY_ACCESS));
            // A Win32 code becomes an HRESULT by setting the failure bit and facility 7 on the low
            // 16 bits; unchecked is needed because 0x8007006C is above int.MaxValue.
            Assert.Equal(unchecked((int)0x8007006C), HRESULT.FromWin32(ERROR.ERROR_DRIVE_LOCKED).Value);
        }
    }
}
