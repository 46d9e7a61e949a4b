/*
 * Signals a missing job, naming its ID in the message.
 */
using System;

namespace IXDEFEN.Jobs.Client
{
    public class JobNotFoundException : Exception
    {
        public JobNotFoundException(Guid jobID) : base($"Job {jobID} not found.")
        {
        }
    }
}
