/*
 * Pairs a pending continuation request's ID and owning job ID with the completion source that
 * WorkerPipeline completes when the matching response frame arrives.
 */
using System;
using System.Threading.Tasks;
using Google.Protobuf;

namespace IXDEFEN.Jobs.Worker;

internal class ContinuationRequestContext
{
    public ContinuationRequestContext(Guid requestID, Guid jobID)
    {
        RequestID = requestID;
        JobID = jobID;            
    }

    public TaskCompletionSource<IMessage> TaskCompletionSource { get; } = new TaskCompletionSource<IMessage>(TaskCreationOptions.RunContinuationsAsynchronously);

    public Guid RequestID { get; }
    public Guid JobID { get; }
}
