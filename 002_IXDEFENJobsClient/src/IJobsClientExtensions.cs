using System.Threading;
using Google.Protobuf;

namespace IXDEFEN.Jobs.Client
{
    public static class IJobsClientExtensions
    {
        /// <summary>
        /// Same as the client's own Job; the built job is cancelled through IJob.Cancel.
        /// </summary>
        public static IJobBuilder Job(this IJobsClient jobsClient, IMessage payload)
        {
            return jobsClient.Job(payload);
        }

        /// <summary>
        /// Builds with no cancellation token and starts the job at once, returning the running job.
        /// </summary>
        public static IJob Start(this IJobsClient jobsClient, IMessage payload)
        {
            return jobsClient.Job(payload).Start();
        }
    }
}
