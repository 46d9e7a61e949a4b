/*
 * Picks the telemetry data source at runtime, creating a new instance on every call: a Windows
 * implementation on Windows, a macOS one on macOS, and on any other OS, including Linux, a
 * PlatformNotSupportedException.
 */
using IXDEFEN.Telemetry.Platforms.Windows;
using IXDEFEN.Telemetry.Platforms.macOS;

using System;
using System.Runtime.InteropServices;

namespace IXDEFEN.Telemetry
{
    internal static class TelemetryData
    {
        public static ITelemetryData GetTelemetryData()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                return new WindowsTelemetryData();
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                return new MacTelemetryData();
            }
            else
            {
                throw new PlatformNotSupportedException("Telemetry data collection is not supported on this platform.");
            }
        }
    }
}
