/*
 * Groups named byte arrays as public static fields that are not readonly, so any code in the
 * process can read or replace them.
 */
using System.Net.Http;

namespace IXDEFEN.Telemetry
{
    public static class ObfuscatedConnectionStrings
    {
        public static byte[] TestApplicationInsights = new byte[] { };
        public static byte[] TestSoftRAID = new byte[] { };
        public static byte[] TestInnergize = new byte[] { };

        public static byte[] SoftRAID = new byte[] { };

        public static byte[] MacDrive = new byte[] { };

        public static byte[] Innergize = new byte[] { };
    }
}
