using System;

namespace IXDEFEN.Telemetry
{
    /// <summary>
    /// Helps keep sensitive values from appearing too exact.
    /// </summary>
    public static class ValueHelper
    {
        private const long _oneGB = 1_073_741_824;

        /// <summary>
        /// Rounds a size in bytes to a coarse number of GB. This greatly
        /// increases the number of reports that are considered alike.
        /// </summary>
        public static string ApproximateSizeInGB(long size)
        {
            // Floors log2 of (GB + 1) and raises 2 to it. For 10 GB: 10 + 1 = 11, log2 = 3.46,
            // floor 3, 2^3 = "8 GB". Anything under 3 GB gives "2 GB".
            var sizeInGB = (long)Math.Pow(
                2, Math.Floor(Math.Log(Math.Max(size / _oneGB, 1) + 1, 2)));

            return string.Format("{0:N0} GB", sizeInGB);
        }

        /// <summary>
        /// Expresses a value in the largest unit that divides it exactly.
        /// This avoids values losing their context.
        /// </summary>
        public static string ExactSizeInWholeUnits(long value)
        {
            var units = new[] { null,  "KB",  "MB",  "GB",  "TB",  "PB",  "EB" };

            var unitIndex = 0;

            // Divides while the value is an exact multiple of 1024 from 1024 up. 2048 gives "2 KB",
            // 1048576 gives "1 MB", and 1024 gives "1 KB".
            while ((unitIndex + 1) < units.Length && value >= 1024 && (value % 1024) == 0) {
                unitIndex++;
                value /= 1024;
            }

            // Index 0 has no unit, so values not divisible this way print as a bare number.
            if (units[unitIndex] != null)
                return string.Format("{0:N0} {1}", value, units[unitIndex]);

            return string.Format("{0:N0}", value);
        }

        /// <summary>
        /// Formats <paramref name="value"/> as an approximate percentage of
        /// <paramref name="total"/>.
        /// </summary>
        public static string ApproximatePercent(long value, long total)
        {
            var percent = (int)((double)value * 100 / total);

            // Rounds up to the next multiple of 5 between 5 and 95.
            if (percent > 5 && percent < 95)
                percent = ((percent + 4) / 5) * 5;

            return (percent / 100.0).ToString("P0");
        }
    }
}
