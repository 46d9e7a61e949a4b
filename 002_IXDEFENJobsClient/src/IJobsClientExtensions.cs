using System.Threading;
using Google.Protobuf;

namespace IXDEFEN.Jobs.Client
{
    public static class IJobsClientExtensions
    {
        /// <summary>
        /// Passes CancellationToken.None, so the built job cannot be cancelled through a token.
        /// </summary>
        public static IJobBuilder Job(this IJobsClient jobsClient, IMessage payload)
        {
            return jobsClient.Job(payload, CancellationToken.None);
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
