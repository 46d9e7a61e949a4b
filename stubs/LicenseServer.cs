// Stands in for the licence server that IXDEFEN.Licenses asks to activate, deactivate and refresh a
// licence. That server can't be had here, so every request is refused, as by a server that refuses
// the connection: no serial number, activation ID or licence gets past it.
using System.Net;

namespace IXDEFEN.Licenses
{
    internal static class LicenseServer
    {
        public static void Activate(string serialNumber, string computerID)
        {
            throw Refused();
        }

        public static void Activate(string serialNumber, string computerID, string activationID)
        {
            throw Refused();
        }

        public static void Deactivate(string serialNumber, string computerID)
        {
            throw Refused();
        }

        public static LicenseState Refresh(string serialNumber)
        {
            throw Refused();
        }

        private static WebException Refused()
        {
            return new WebException("The licence server refused the request.", WebExceptionStatus.ConnectFailure);
        }
    }
}
