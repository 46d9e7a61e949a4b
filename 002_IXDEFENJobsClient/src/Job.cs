using Microsoft.Extensions.Logging;
using IXDEFEN.Jobs.Core;
using IXDEFEN.Jobs.Framework;

namespace IXDEFEN.Jobs.Client;

/// <summary>
/// Client-side state of one job: queues user callbacks in order and completes the derived class's
/// task last.
/// </summary>
internal abstract class JobBase 
{
    private readonly JobCallbacks _callbacks;
    private readonly ClientPipeline _pipeline;

    /// <summary>
    /// An int rather than a bool because Interlocked.CompareExchange does not accept bool.
    /// </summary>
    private int _cancellationRequested; // 0 = false, 1 = true; used with Interlocked.CompareExchange to ensure that we only send one cancellation message even if multiple threads call Cancel simultaneously.

    public bool IsCancellationRequested => _cancellationRequested != 0;

    /// <summary>
    /// Request cancellation of the job as it is currently in progress.
    /// We send a cancel message to the worker; if the job can't or won't cancel for some reason, we won't know until the job completes or fails.
    /// </summary>
    public void Cancel()
    {
        // Atomically set _cancellationRequested from 0 to 1; if already 1, return immediately to ensure only one cancellation message is sent even with concurrent calls.
        if (Interlocked.CompareExchange(ref _cancellationRequested, 1, 0) != 0)
            return;
        // The local flag is set even if the send fails; a later Cancel call never retries.
        TrySendCancelAsync();
        // Fire and forget; the job will be completed or timed out regardless of whether the frame is delivered or not.
    }


    private async Task TrySendCancelAsync()
    {
        try
        {
            var cancelMessage = new CancelMessage
            {
                JobID = JobID.ToByteString(),
            };
            var frame = new Frame
            {
                Cancel = cancelMessage
            };
            await _pipeline.Transport.SendFrameAsync(frame);
        }
        catch (Exception e)
        {
            // Logging on the job's category.
            _pipeline.JobLogger.LogWarning(e, "Cancel send failed for jobID {JobID}.", JobID);
        }
    }

    protected abstract void SetTaskResult(global::Google.Protobuf.IMessage? result);
    protected abstract void SetTaskException(Exception exception);
    protected abstract void SetTaskCanceled();

    // Serialize every user-visible callback belonging to this job on a per-job basis, but chain them so the caller's thread doesn't wait for the entire chain to complete.
    private readonly object _callbackLock = new object();
    /// <summary>
    /// Each callback continues the previous one on the default scheduler, so callbacks of one job
    /// never overlap and always run in the order they were queued.
    /// </summary>
    private Task _callbackChain = Task.CompletedTask;

    private void EnqueueCallback(Action? callback)
    {
        if (callback == null)
            return;
        lock (_callbackLock)
        {
            // ContinueWith runs whether the previous step faulted or not, and the try/catch keeps
            // any step from faulting, so one bad callback never stops the rest of the chain.
            _callbackChain = _callbackChain.ContinueWith(_ =>
            {
                try
                {
                    callback();
                }
                catch (Exception e)
                {
                    // Exceptions in user callbacks should not cause the job task to fail; log them and move on.
                    // This does mean that an exception in a callback won't affect the chain, but we also won't necessarily let the user know that it happened; they'll just have to monitor logs or something.
                    _pipeline.JobLogger.LogWarning(e, "Callback exception in job {JobID}.", JobID);
                }
            }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
        }
    }

    protected JobBase(global::Google.Protobuf.IMessage payload, ClientPipeline pipeline, JobCallbacks callbacks)
    {
        Payload = payload;
        _pipeline = pipeline;
        _callbacks = callbacks;
        JobID = Guid.NewGuid();
    }
    public Guid JobID { get; }
    public global::Google.Protobuf.IMessage Payload { get; }

    internal void Submit()
    {
        // Queued first, so OnQueued is always ahead of any callback caused by worker frames.
        OnQueued();
        _pipeline.Submit(this);
    }

    /// <summary>
    /// Transport -> Consumer: Job started message received.
    /// Notify the consumer that the job has been started/attempted on the worker side.
    /// </summary>
    internal void OnStarted()
    {
        if (_callbacks.OnStarted is { } cb)
            EnqueueCallback(() => cb());


    }

    /// <summary>
    /// Notify the consumer that the job has been queued for submission.
    /// </summary>
    internal void OnQueued()
    {
        if (_callbacks.OnQueued is { } cb)
            EnqueueCallback(() => cb());
    }

    /// <summary>
    /// Transport -> Consumer: Progress message received.
    /// </summary>
    internal void OnProgress(IProgress progress, global::Google.Protobuf.IMessage? payload)
    {
        if (_callbacks.OnProgress is { } cb)
            EnqueueCallback(() => cb(progress, payload));
    }

    /// <summary>
    /// Transport -> Consumer: Status message received (not a progress update).
    /// </summary>
    internal void OnStatus(global::Google.Protobuf.IMessage payload)
    {
        if (_callbacks.OnStatus is { } cb)
            EnqueueCallback(() => cb(payload));
    }

    /// <summary>
    /// Transport -> Consumer: Continuation requested by worker-side code for interactive continuation / user interaction, supplying a payload.
    /// This method does no waiting, so it returns a task that the caller can await if needed.
    /// </summary>
    internal Task<global::Google.Protobuf.IMessage?> OnContinuationRequested(global::Google.Protobuf.IMessage? payload)
    {
        var onContinuationRequested = _callbacks.OnContinuationRequested;
        if (onContinuationRequested != null)
        {
            return onContinuationRequested(payload);
        }
        // Thrown synchronously instead of returning a faulted task; the caller's await sees the
        // same exception either way.
        throw new InvalidOperationException("Continuation requested but no callback provided.");
    }

    /// <summary>
    /// Transport -> Consumer: Result message received with success payload (or absence of). Callbacks are guaranteed to be executed in order, so the order is (OnSucceeded -> OnCompleted -> Task.SetResult (does not happen in same chain)). OnCanceled callbacks will not be executed if the job succeeded (possibly not before cancellation was attempted).
    /// </summary>
    internal void SetSucceeded(global::Google.Protobuf.IMessage? result)
    {
        var success = _callbacks.OnSucceeded;
        if (success != null)
            EnqueueCallback(() => success(result));

        EnqueueCallback(_callbacks.OnCompleted);
        // The task completes only after the user callbacks have run, so code awaiting it can rely
        // on them having finished.
        EnqueueCallback(() => SetTaskResult(result));
    }

    /// <summary>
    /// Transport -> Consumer: Result message received with failure payload (failures caused by an exception). Callbacks are guaranteed to be executed in order, so the order is (OnFailed -> OnCompleted -> Task.SetException (does not happen in same chain)). OnCanceled callbacks will not be executed if the job failed (possibly not before cancellation was attempted).
    /// </summary>
    internal void SetFailed(Exception exception)
    {
        var failed = _callbacks.OnFailed;
        if (failed != null)
            EnqueueCallback(() => failed(exception));
        EnqueueCallback(_callbacks.OnCompleted);
        EnqueueCallback(() => SetTaskException(exception));
    }

    /// <summary>
    /// Transport -> Consumer: Result message received with cancellation payload (or absence of). Callbacks are guaranteed to be executed in order, so the order is (OnCanceled -> OnCompleted -> Task.SetCanceled (does not happen in same chain)).
    /// </summary>
    internal void SetCancelled()
    {
        EnqueueCallback(_callbacks.OnCanceled);
        EnqueueCallback(_callbacks.OnCompleted);
        // SetTaskCanceled is called through the chain too, so the canceled state always follows
        // OnCanceled and OnCompleted.
        EnqueueCallback(SetTaskCanceled);
    }
}

internal sealed class Job : JobBase, IJob
{
    internal Job(global::Google.Protobuf.IMessage payload, ClientPipeline pipeline, JobCallbacks callbacks)
        : base(payload, pipeline, callbacks)
    {
    }
    // Implicit IJob interface
    private readonly TaskCompletionSource<object?> _taskCompletionSource = new TaskCompletionSource<object?>(TaskCreationOptions.RunContinuationsAsynchronously);
    public Task Task => _taskCompletionSource.Task;
    protected override void SetTaskResult(global::Google.Protobuf.IMessage? result)
    {
        // This job has no typed result, so any result payload is dropped.
        _taskCompletionSource.SetResult(null);
    }
    protected override void SetTaskException(Exception exception)
    {
        _taskCompletionSource.SetException(exception);
    }

    protected override void SetTaskCanceled()
    {
        _taskCompletionSource.SetCanceled();
    }
}
internal sealed class Job<TResult> : JobBase, IJob<TResult>
    where TResult : class, global::Google.Protobuf.IMessage
{
    internal Job(global::Google.Protobuf.IMessage payload, ClientPipeline pipeline, JobCallbacks callbacks)
        : base(payload, pipeline, callbacks)
    {
    }

    private readonly TaskCompletionSource<TResult?> _taskCompletionSource = new TaskCompletionSource<TResult?>(TaskCreationOptions.RunContinuationsAsynchronously);

    Task IJob.Task => _taskCompletionSource.Task;
    Task<TResult?> IJob<TResult>.Task => _taskCompletionSource.Task;
    protected override void SetTaskResult(global::Google.Protobuf.IMessage? result)
    {
        // A payload of another type becomes null instead of throwing.
        _taskCompletionSource.SetResult(result as TResult);
    }
    protected override void SetTaskException(Exception exception)
    {
        _taskCompletionSource.SetException(exception);
    }
    protected override void SetTaskCanceled()
    {
        _taskCompletionSource.SetCanceled();
    }
}
