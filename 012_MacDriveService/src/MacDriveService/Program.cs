/*
 * Hands a single Service instance to the service control manager and blocks while it runs.
 */
using System.ServiceProcess;

namespace MacDriveService
{
    internal static class Program
    {
        private static void Main()
        {
            ServiceBase.Run(new ServiceBase[] { new Service() });
        }
    }
}
