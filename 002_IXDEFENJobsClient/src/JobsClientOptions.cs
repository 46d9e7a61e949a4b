using System;

namespace IXDEFEN.Jobs.Client
{
    public class JobsClientOptions
    {
        /// <summary>
        /// One shared instance, so setting a property on it changes it for every user of Default.
        /// </summary>
        public static readonly JobsClientOptions Default = new JobsClientOptions();

        /// <summary>
        /// Gets or sets the shutdown delay used when the client has no more running jobs.
        /// Null to prevent shutdown.
        /// </summary>
        public TimeSpan? IdleShutdownDelay { get; set; } = TimeSpan.FromMinutes(2);
    }
}
