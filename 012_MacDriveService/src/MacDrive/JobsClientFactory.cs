/*
 * Builds a jobs client whose transport runs the worker executable found beside the running
 * assembly, passing null for the client's other two constructor arguments.
 */
using System.IO;
using System.Reflection;
using IXDEFEN.Jobs.Client;
using IXDEFEN.Jobs.Client.Transports;

namespace MacDrive
{
    public static class JobsClientFactory
    {
        public static IJobsClient CreateJobsClient()
        {
            string workerFileName = "MacDrive.Worker.exe";
            string directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            return new JobsClient(new DedicatedProcessTransport(Path.Combine(directory, workerFileName)), null, null);
        }
    }
}
