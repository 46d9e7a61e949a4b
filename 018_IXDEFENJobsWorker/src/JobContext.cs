/*
 * Gives a running job its ID, request payload, progress tracker and a cancellation token, and
 * forwards its status updates, continuation requests and nested requests to the owning
 * WorkerPipeline, adding this job's ID where the pipeline needs it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;

namespace IXDEFEN.Jobs.Worker;

internal class JobContext : IJobContext, IDisposable
{
    private readonly WorkerPipeline _pipeline;
    private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

    internal Progress Progress { get; } = new Progress();

    public JobContext(WorkerPipeline pipeline, Guid jobID, IMessage requestPayload)
    {
        _pipeline = pipeline;
        JobID = jobID;
        RequestPayload = requestPayload;
    }

    public Guid JobID { get; }
    public IMessage RequestPayload { get; }
    IProgress IJobContext.Progress => Progress;

    public IPipeline Pipeline
    {
        get => _pipeline;
    }

    /// <summary>
    /// Signalled by Cancel when a cancel frame names this job; reading it after Dispose throws
    /// ObjectDisposedException.
    /// </summary>
    public CancellationToken CancellationToken { get => _cancellationTokenSource.Token; }

    public void Dispose()
    {
        _cancellationTokenSource.Dispose();
    }

    internal void Cancel()
    {
        _cancellationTokenSource.Cancel();
    }

    public Task<IMessage> SendInternalRequestAsync(IMessage payload)
    {
        // Runs a nested job in-process under a fresh job ID; it is not linked to this job's ID or
        // token.
        return _pipeline.RequestAsync(payload);
    }

    public Task SendStatusUpdateAsync(IMessage payload)
    {
        return _pipeline.SendStatusUpdateAsync(JobID, payload);
    }

    public Task<IMessage> RequestContinuationAsync(IMessage payload)
    {
        return _pipeline.RequestContinuationAsync(JobID, payload);
    }
}
