/*
 * Sends job requests over a transport and routes each incoming frame to the job it belongs to.
 * Submit adds a job to a table keyed by JobID under a shared lock, then sends its request frame
 * without waiting. Result, status, progress, started and continuation frames look up their job by
 * ID and forward to it; a result also removes the job from the table. When the table empties, a
 * one-shot timer is armed, and if the table is still empty when it fires, the transport is told it
 * may go idle; the next submission tells it to leave idle. A transport stop, or an unhandled frame
 * type, fails every tracked job.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using IXDEFEN.Core;
using IXDEFEN.Jobs.Core;
using IXDEFEN.Jobs.Framework;

namespace IXDEFEN.Jobs.Client;


internal class ClientPipeline : Disposable, IStartable
{
    private readonly ITransport _transport;
    /// <summary>
    /// Null when the transport does not implement ITransportIdle; idle handling is then skipped,
    /// because StartIdleTimer returns early and both idle notifications are null-conditional.
    /// </summary>
    private readonly ITransportIdle? _transportIdle;
    private readonly MessageDescriptorCollection _messageDescriptors;
    private readonly ILoggerFactory _loggerFactory;
    /// <summary>
    /// Defaults to two minutes when null is passed; TimeSpan.MaxValue disables the idle timer
    /// altogether.
    /// </summary>
    private readonly TimeSpan _idleDelay;
    private readonly ILogger _logger;
    /// <summary>
    /// Guards _jobsByID and _idleTimer, which are touched both from transport event handlers and
    /// from callers of Submit.
    /// </summary>
    private readonly object _lock = new object();

    /// <summary>
    /// Non-null only while an idle countdown is pending; StartIdleTimer never replaces an existing
    /// timer.
    /// </summary>
    private System.Threading.Timer? _idleTimer;

    public ClientPipeline(
        ITransport transport,
        MessageDescriptorCollection messageDescriptors,
        TimeSpan? idleDelay,
        ILoggerFactory? loggerFactory
    )
    {
        _transport = transport;
        // Subscribing here lets frames be handled as soon as Start runs the transport; Dispose
        // removes both handlers.
        _transport.ReceivedFrame += OnReceivedFrame;
        _transport.Stopped += OnTransportStopped;
        _transportIdle = transport as ITransportIdle;
        _messageDescriptors = messageDescriptors;
        _idleDelay = idleDelay ?? TimeSpan.FromMinutes(2);
        _loggerFactory = loggerFactory ?? NullLoggerFactory.Instance;
        _logger = _loggerFactory.CreateLogger<ClientPipeline>();
        JobLogger = _loggerFactory.CreateLogger<JobBase>();
    }


    internal ITransport Transport => _transport;

    /// <summary>
    /// Logger with category <see cref="JobBase"/>, shared by all jobs (all jobs logging to the same category — the natural grouping by job type).
    /// </summary>
    internal ILogger JobLogger { get; }

    protected override void Dispose(bool disposing)
    {
        _transport.ReceivedFrame -= OnReceivedFrame;
        _transport.Stopped -= OnTransportStopped;
        lock (_lock)
        {
            // CancelIdleTimer takes no lock itself, so every caller must already hold _lock, as
            // here.
            CancelIdleTimer();
        }
    }

    /// <summary>
    /// Starts the transport driving this pipeline; after this returns the pipeline is live and frames can flow.
    /// </summary>
    public void Start()
    {
        _transport.Start();
    }

    private void OnTransportStopped(object? sender, EventArgs e)
    {
        OnTransportStopped();
    }

    /// <summary>
    /// The transport stopped. (Pending ReceivedFrame may or may not be fired before this event.)
    /// All jobs that are still tracked are failed with a <see cref="TransportTerminatedException"/>.
    /// </summary>
    private void OnTransportStopped()
    {
        IEnumerable<JobBase> jobs;
        lock (_lock)
        {
            // Snapshot and clear under the lock, then fail the jobs outside it. A later
            // ResultMessage for one of these IDs finds nothing and is only logged, so no job is
            // completed twice.
            jobs = _jobsByID.Values.ToArray();
            _jobsByID.Clear();
        }
        foreach (var job in jobs)
        {
            // A fresh exception is created per job, so no two jobs share one exception instance.
            var exception = new TransportTerminatedException();
            try
            {
                job.SetFailed(exception);
            }
            catch (Exception e)
            {
                _logger.LogWarning(e, "Exception in OnFailed callback.");
            }
        }
    }

    private void OnReceivedFrame(object? sender, FrameEventArgs e)
    {
        var frame = e.Frame;
        switch (frame.MessageCase)
        {
            case Frame.MessageOneofCase.Result:
                Handle(frame.Result);
                break;
            case Frame.MessageOneofCase.Status:
                Handle(frame.Status);
                break;
            case Frame.MessageOneofCase.Progress:
                Handle(frame.Progress);
                break;
            case Frame.MessageOneofCase.JobStarted:
                Handle(frame.JobStarted);
                break;
            case Frame.MessageOneofCase.ContinuationRequest:
                // The returned task is not awaited; HandleAsync itself turns failures of the job's
                // callback into a response frame for the worker.
                HandleAsync(frame.ContinuationRequest); // Fire and forget; the continuation handler is responsible for sending the response back to the worker.
                break;
            default:
                _logger.LogWarning("Unexpected Frame.MessageCase {MessageCase}; treating as transport error.", frame.MessageCase);
                // Any other case, including an empty frame, fails all tracked jobs in the same way
                // as a transport stop.
                OnTransportStopped();
                break;
        }
    }

    internal void EnsureRegistered<TPayload>()
        where TPayload : global::Google.Protobuf.IMessage, new()
    {
        // A default-constructed instance is handed to the descriptor collection, whose
        // TypeRegistry is what later unpacks Any payloads in incoming frames.
        _messageDescriptors.EnsureRegistered(new TPayload());
    }

    /// <summary>
    /// Holds jobs awaiting a result. Submit adds entries, and a result or a transport stop removes
    /// them; the count moving between 0 and 1 drives idle tracking.
    /// </summary>
    private readonly Dictionary<Guid, JobBase> _jobsByID = new Dictionary<Guid, JobBase>();

    // When a failure happens - always answer back with a ContinuationResponseMessage with the Failed case set.
    private async Task HandleAsync(ContinuationRequestMessage continuationRequestMessage)
    {
        var jobID = continuationRequestMessage.JobID.ToGuid();
        JobBase? job;
        lock (_lock)
        {
            if (!_jobsByID.TryGetValue(jobID, out job))
            {
                _logger.LogWarning("Unexpected {MessageType} for unknown jobID {JobID}; this indicates a wire-protocol bug.", nameof(ContinuationRequestMessage), jobID);
                // For an unknown job ID no response frame is sent back at all.
                return;
            }
        }
        var continuationID = continuationRequestMessage.RequestID.ToGuid();
        // A request without a payload hands null to the job's callback.
        var payload = continuationRequestMessage.Payload?.Unpack(_messageDescriptors.TypeRegistry);

        try
        {
            // If the job has no continuation callback, this throws InvalidOperationException,
            // which the general catch turns into a Failed response. OperationCanceledException is
            // caught first, so a cancelling callback yields a Canceled outcome instead.
            var responsePayload = await job.OnContinuationRequested(payload);
            await SendContinuationSucceededAsync(continuationID, responsePayload);
        }
        catch (OperationCanceledException)
        {
            await SendContinuationCanceledAsync(continuationID);
            return;
        }
        catch (Exception e)
        {
            await SendContinuationFailedAsync(continuationID, e);
            return;
        }
    }

    private async Task SendContinuationSucceededAsync(Guid requestID, global::Google.Protobuf.IMessage? payload)
    {
        // The response carries the request's RequestID rather than the JobID; that ID is what ties
        // it to the worker's request.
        var continuationResponseMessage = new ContinuationResponseMessage
        {
            RequestID = requestID.ToByteString(),
            Outcome = new Outcome
            {
                Succeeded = new Outcome.Types.Succeeded
                {
                    Payload = payload == null ? null : Google.Protobuf.WellKnownTypes.Any.Pack(payload)
                }
            }
        };
        await _transport.SendFrameAsync(new Frame { ContinuationResponse = continuationResponseMessage });
    }

    private async Task SendContinuationFailedAsync(Guid requestID, Exception exception)
    {
        var continuationResponseMessage = new ContinuationResponseMessage
        {
            RequestID = requestID.ToByteString(),
            Outcome = new Outcome
            {
                Failed = new Outcome.Types.Failed
                {
                    Error = exception.ToError()
                }
            }
        };
        await _transport.SendFrameAsync(new Frame { ContinuationResponse = continuationResponseMessage });
    }

    private async Task SendContinuationCanceledAsync(Guid requestID)
    {
        var continuationResponseMessage = new ContinuationResponseMessage
        {
            RequestID = requestID.ToByteString(),
            Outcome = new Outcome
            {
                Canceled = new Outcome.Types.Canceled()
            }
        };
        await _transport.SendFrameAsync(new Frame { ContinuationResponse = continuationResponseMessage });
    }

    private void Handle(ProgressMessage progressMessage)
    {
        var jobID = progressMessage.JobID.ToGuid();
        JobBase? job;
        lock (_lock)
        {
            if (!_jobsByID.TryGetValue(jobID, out job))
            {
                _logger.LogWarning("Unexpected {MessageType} for unknown jobID {JobID}; this indicates a wire-protocol bug.", nameof(ProgressMessage), jobID);
                return;
            }
        }

        var payload = progressMessage.Payload?.Unpack(_messageDescriptors.TypeRegistry);
        var progress = new Progress
        {
            State = progressMessage.State,
            NormalizedPercent = progressMessage.NormalizedPercent,
            CompletedWork = progressMessage.CompletedWork,
            TotalWork = progressMessage.TotalWork,
            ElapsedTime = progressMessage.ElapsedTime.ToTimeSpan(),
            EstimatedTimeRemaining = progressMessage.EstimatedTimeRemaining?.ToTimeSpan()
        };
        try
        {
            // JobBase.OnProgress only queues the user callback on the job's chain, so this catch
            // covers the enqueueing, not the callback's own run.
            job.OnProgress(progress, payload);
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "Exception in OnProgress callback.");
        }
    }

    private void Handle(StatusMessage status)
    {
        var jobID = status.JobID.ToGuid();
        JobBase? job;
        lock (_lock)
        {
            if (!_jobsByID.TryGetValue(jobID, out job))
            {
                _logger.LogWarning("Unexpected {MessageType} for unknown jobID {JobID}; this indicates a wire-protocol bug.", nameof(StatusMessage), jobID);
                return;
            }
        }
        var payload = status.Payload?.Unpack(_messageDescriptors.TypeRegistry);
        try
        {
            job.OnStatus(payload);
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "Exception in OnStatus callback.");
        }
    }

    private void Handle(ResultMessage resultMessage)
    {
        var jobID = resultMessage.JobID.ToGuid();
        JobBase? job;
        lock (_lock)
        {
            if (!_jobsByID.TryGetValue(jobID, out job))
            {
                // If not found, could be a wire-protocol bug or a duplicate result (after a retry perhaps, though retries shouldn't happen in this protocol design).
                _logger.LogWarning("Unexpected {MessageType} for unknown jobID {JobID}; this indicates a wire-protocol bug.", nameof(ResultMessage), jobID);
                return;
            }
            // Removal happens under the same lock as the lookup. Of two results for one ID, only
            // the first completes the job; the second finds nothing and is only logged.
            _jobsByID.Remove(jobID);
            // The job has completed, so we remove it from the active set and may go idle
            if (_jobsByID.Count == 0)
            {
                // Example: with two jobs tracked, the first result leaves a count of 1 and no
                // timer is armed; the second leaves 0 and arms a timer for _idleDelay.
                // StartIdleTimer takes _lock again, which works because Monitor locks are
                // reentrant.
                StartIdleTimer();
            }
        }

        // Completion runs outside the lock; the job is already out of the table here.
        switch (resultMessage.Outcome.OutcomeCase)
        {
            case Outcome.OutcomeOneofCase.Succeeded:
                var payload = resultMessage.Outcome.Succeeded.Payload?.Unpack(_messageDescriptors.TypeRegistry);
                try
                {
                    job.SetSucceeded(payload);
                }
                catch (Exception e)
                {
                    _logger.LogWarning(e, "Exception in OnSucceeded callback.");
                }
                break;
            case Outcome.OutcomeOneofCase.Failed:
                // The worker's Error is wrapped in JobException, which becomes the fault of the
                // job's task after the OnFailed and OnCompleted callbacks.
                var exception = new JobException(resultMessage.Outcome.Failed.Error);
                try
                {
                    job.SetFailed(exception);
                }
                catch (Exception e)
                {
                    _logger.LogWarning(e, "Exception in OnFailed callback.");
                }
                break;
            case Outcome.OutcomeOneofCase.Canceled:
                try
                {
                    job.SetCancelled();
                }
                catch (Exception e)
                {
                    _logger.LogWarning(e, "Exception in OnCanceled callback.");
                }
                break;
            // A result with no outcome set, or an unrecognized one, fails the job rather than
            // leaving its task pending forever.
            default:
                var exception2 = new InvalidOperationException($"Unknown job outcome: {resultMessage.Outcome.OutcomeCase}.");
                try
                {
                    job.SetFailed(exception2);
                }
                catch (Exception e)
                {
                    _logger.LogWarning(e, "Exception in OnFailed callback.");
                }
                break;
        }

    }

    private void Handle(JobStartedMessage jobStartedMessage)
    {
        var jobID = jobStartedMessage.JobID.ToGuid();
        JobBase? job;
        lock (_lock)
        {
            if (!_jobsByID.TryGetValue(jobID, out job))
            {
                _logger.LogWarning("Unexpected {MessageType} for unknown jobID {JobID}; this indicates a wire-protocol bug.", nameof(JobStartedMessage), jobID);
                return;
            }
        }
        try
        {
            job.OnStarted();
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "Exception in OnStarted callback.");
        }
    }

    internal void Submit(JobBase job)
    {
        var requestMessage = new RequestMessage
        {
            ProtocolVersion = 1,
            JobID = job.JobID.ToByteString(),
            Payload = Google.Protobuf.WellKnownTypes.Any.Pack(job.Payload),
        };
        // The job is registered before the frame is sent, so a reply that arrives at once still
        // finds it.
        lock (_lock)
        {
            _jobsByID[job.JobID] = job;
            // A count of 1 right after adding means the table was empty: the transport is told to
            // leave idle, and any pending idle countdown is dropped.
            if (_jobsByID.Count == 1)
            {
                _transportIdle?.OnExitIdle();
                CancelIdleTimer();
            }
        }
        // Fire and forget; the job will be completed or timed out regardless of whether the frame is delivered or not.
        TrySendRequestAsync(job, requestMessage);
    }

    private async Task TrySendRequestAsync(JobBase job, RequestMessage requestMessage)
    {
        try
        {
            var frame = new Frame
            {
                Request = requestMessage
            };
            await _transport.SendFrameAsync(frame);
        }
        catch (Exception e)
        {
            // A send failure goes through the same path as a Failed result from the worker. The
            // job leaves the table, which may arm the idle timer, and its task faults with a
            // JobException built from the send exception.
            Handle(new ResultMessage
            {
                JobID = job.JobID.ToByteString(),
                Outcome = new Outcome
                {
                    Failed = new Outcome.Types.Failed
                    {
                        Error = e.ToError()
                    }
                }
            });
        }
    }

    private void StartIdleTimer()
    {
        // No timer is armed when the transport has no idle support or the delay is
        // TimeSpan.MaxValue.
        if (_transportIdle is null || _idleDelay == TimeSpan.MaxValue)
            return;

        lock (_lock)
        {
            // The infinite period makes the timer fire exactly once, after _idleDelay.
            if (_idleTimer == null)
                _idleTimer = new System.Threading.Timer(_ => OnIdleTimerTick(), null, _idleDelay, System.Threading.Timeout.InfiniteTimeSpan);
        }
    }

    private void OnIdleTimerTick()
    {
        lock (_lock)
        {
            // Disposing a timer does not stop a tick that is already running. A Submit that
            // cancelled the timer can therefore still meet a tick that was waiting on the lock,
            // and this check keeps that tick from going idle.
            if (_jobsByID.Count > 0)
            {
                _logger.LogWarning("Idle shutdown timer fired with {ActiveJobCount} active job(s); skipping shutdown.", _jobsByID.Count);
                return;
            }
            // The fired timer is disposed and cleared before signalling, so the next time the
            // table empties a new countdown can be armed.
            CancelIdleTimer();
            _transportIdle?.OnEnterIdle();
        }
    }

    private void CancelIdleTimer()
    {
        if (_idleTimer != null)
        {
            _idleTimer.Dispose();
            // Setting the field to null is what lets StartIdleTimer create a new timer later.
            _idleTimer = null;
        }
    }
}
