/*
 * Turns byte sizes and ratios into rounded, readable strings.
 */
using IXDEFEN.Telemetry.Client;
using System;
using System.Linq;

namespace IXDEFEN.Telemetry.Client
{
    public static class ValueHelper
    {
        const long _oneGB = 1073741824;

        public static string ApproximatePercent(long value, long total)
        {
            // The ratio is truncated and then rounded up to a multiple of 5, except at or below 5
            // and at or above 95. For example, 37 of 100 gives 37, then 41 / 5 * 5 = 40.
            var ratio = (int)((double)value * 100 / total);
            if (ratio > 5 && ratio < 95)
            {
                ratio = (ratio + 4) / 5 * 5;
            }

            return (ratio / 100.0).ToString("P0");
        }

        public static string ApproximateSizeInGB(long size)
        {
            // Whole gigabytes, at least 1, plus one, rounded down to a power of two. For example,
            // 5 GB gives 6, log2 ≈ 2.58, 4 GB; under 1 GB gives 2 GB.
            var approx = (long)Math.Pow(2, Math.Floor(Math.Log(Math.Max(size / _oneGB, 1) + 1, 2)));
            return string.Format("{0:N0} GB", approx);
        }

        public static string ExactSizeInWholeUnits(long value)
        {
            var units = new[] { null, "KB", "MB", "GB", "TB", "PB", "EB" };
            var i = 0;
            // It divides only while the value is an exact multiple of 1024. So 3145728 gives "3
            // MB", while 1536 stays "1,536" with no unit.
            while (i + 1 < units.Length && value >= 1024 && value % 1024 == 0)
            {
                i += 1; value /= 1024;
            }

            if (units[i] != null)
            {
                return string.Format("{0:N0} {1}", value, units[i]);
            }

            return string.Format("{0:N0}", value);
        }
    }
}
