/*
 * Runs jobs for frames arriving from the transport and reports each job back as frames. A request
 * frame starts HandleAsync, which registers a JobContext, sends a started frame, runs the
 * Ping/Echo reply or the keyed JobInvoker, and ends with a succeeded, canceled or failed result
 * frame. Cancel frames find the running context by job ID; continuation-response frames complete
 * the task a job is awaiting after sending a continuation request. The two concurrent dictionaries
 * are the state shared between the transport's receive callback and running jobs.
 */
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Microsoft.Extensions.DependencyInjection;
using IXDEFEN.Core;
using IXDEFEN.Jobs.Core;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using IXDEFEN.Jobs.Framework;

namespace IXDEFEN.Jobs.Worker;
    
internal class WorkerPipeline : Disposable, IStartable, IPipeline
{
    private readonly IServiceProvider _serviceProvider;
    private readonly MessageDescriptorCollection _messageDescriptors;
    private readonly ITransport _transport;
    /// <summary>
    /// Holds a job's context only while its HandleAsync runs; cancel frames look jobs up here. Jobs
    /// started through RequestAsync are never added.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, JobContext> _jobContextsByJobID = new ConcurrentDictionary<Guid, JobContext>();
    /// <summary>
    /// Pending continuation requests, removed when their response arrives or when the owning job
    /// ends.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, ContinuationRequestContext> _continuationRequestContextsByRequestID = new ConcurrentDictionary<Guid, ContinuationRequestContext>();

    public WorkerPipeline(IServiceProvider serviceProvider, MessageDescriptorCollection messageDescriptors)
    {
        _serviceProvider = serviceProvider;
        _messageDescriptors = messageDescriptors;

        // Throws when the arguments configured no transport.
        _transport = serviceProvider.GetRequiredService<ITransport>();
        _transport.ReceivedFrame += Transport_ReceivedFrame;
        // The pipeline raises Stopped when the transport stops.
        _transport.Stopped += (sender, e) => Stopped?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler Stopped;

    public void Start()
    {
        _transport.Start();
    }

    protected override void Dispose(bool disposing)
    {
    }

    internal async Task<IMessage> RequestContinuationAsync(Guid jobID, IMessage payload)
    {
        var requestID = Guid.NewGuid();
            
        var continuationRequestMessage = new ContinuationRequestMessage()
        {
            RequestID = requestID.ToByteString(),
            JobID = jobID.ToByteString(),
            Payload = Google.Protobuf.WellKnownTypes.Any.Pack(payload)
        };

        var continuationRequestContext = new ContinuationRequestContext(requestID, jobID);

        // Registered before the frame is sent, so a response that arrives immediately is still
        // matched.
        _continuationRequestContextsByRequestID[requestID] = continuationRequestContext;
            
        await SendMessageAsync(new Frame { ContinuationRequest = continuationRequestMessage });

        // Completed by Handle(ContinuationResponseMessage); the source runs continuations
        // asynchronously, so the job does not resume inside the transport's receive call.
        return await continuationRequestContext.TaskCompletionSource.Task;
    }

    internal async Task SendStatusUpdateAsync(Guid jobID, IMessage payload)
    {
        // A null payload sends a status frame with no Any payload.
        var statusUpdateMessage = new StatusMessage()
        {
            JobID = jobID.ToByteString(),
            Payload = payload == null ? null : Google.Protobuf.WellKnownTypes.Any.Pack(payload),
        };

        await SendMessageAsync(new Frame { Status = statusUpdateMessage });
    }

    private void Transport_ReceivedFrame(object sender, FrameEventArgs e)
    {
        OnReceivedMessage(e.Frame);
    }

    public async Task<IMessage> RequestAsync(IMessage payload)
    {
        var jobID = Guid.NewGuid();
        // Runs the handler in-process with a fresh job ID, without started or result frames and
        // outside _jobContextsByJobID, so cancel frames cannot reach it; the context is disposed
        // once the handler completes.
        using var jobContext = new JobContext(this, jobID, payload);
        return await Invoke(payload, jobContext);
    }

    void OnReceivedMessage(Frame message)
    {
        if (message.Request is { } requestMessage)
        {
            // Not awaited, so the receive callback returns at once and several jobs can run
            // concurrently; job outcomes are sent by HandleAsync itself.
            _ = HandleAsync(requestMessage);                
        }
        else if (message.Cancel is { } cancelRequestMessage)
        {
            Handle(cancelRequestMessage);
        }
        else if (message.ContinuationResponse is { } continuationResponseMessage)
        {
            Handle(continuationResponseMessage);
        }
        else
        {
            // Any other frame case throws inside the transport's ReceivedFrame callback.
            throw new InvalidOperationException($"Unknown message type: {message.MessageCase}.");
        }
    }
        
    private void Handle(CancelMessage cancelMessage)
    {
        var jobID = cancelMessage.JobID.ToGuid();
            
        // A cancel for an unknown or already finished job is ignored.
        if (!_jobContextsByJobID.TryGetValue(jobID, out var context))
        {
            return;
        }
            
        // Only signals the job's token; the job ends as canceled if its handler then throws
        // OperationCanceledException.
        context.Cancel();
    }

    private void DiscardContinuationRequestContextsForJob(Guid jobID)
    {
        // ToArray snapshots the matching IDs before removing entries from the dictionary being
        // queried.
        foreach (var requestID in _continuationRequestContextsByRequestID.Values.Where(c => c.JobID == jobID).Select(c => c.RequestID).ToArray())
        {
            _continuationRequestContextsByRequestID.TryRemove(requestID, out _);
        }
    }

    private void Handle(ContinuationResponseMessage responseMessage)
    {
        var requestID = responseMessage.RequestID.ToGuid();
            
        // TryRemove lets each request complete at most once; responses for unknown or discarded
        // requests are dropped.
        if (!_continuationRequestContextsByRequestID.TryRemove(requestID, out var context))
        {
            return;
        }

        switch (responseMessage.Outcome.OutcomeCase)
        {
            case Outcome.OutcomeOneofCase.Succeeded:
                context.TaskCompletionSource.SetResult(responseMessage.Outcome.Succeeded.Payload.Unpack(_messageDescriptors.TypeRegistry));
                
                break;

            case Outcome.OutcomeOneofCase.Canceled:
                // The awaiting job sees a TaskCanceledException; if it lets that escape,
                // HandleAsync reports the job as canceled.
                context.TaskCompletionSource.SetCanceled();
                
                break;

            case Outcome.OutcomeOneofCase.Failed:
                // The remote error surfaces in the job as a JobException, which HandleAsync
                // reports as a failure unless the handler catches it.
                context.TaskCompletionSource.SetException(new JobException(responseMessage.Outcome.Failed.Error));
                
                break;
                
            default:
                context.TaskCompletionSource.SetException(new InvalidOperationException($"Unknown outcome: {responseMessage.Outcome.OutcomeCase}"));

                break;
        }            
    }

    private async Task HandleAsync(RequestMessage requestMessage)
    {
        var jobID = requestMessage.JobID.ToGuid();
        // Any.Unpack with a TypeRegistry returns null for a type URL not in the registry; that
        // case becomes a failed result below.
        var requestPayload = requestMessage.Payload.Unpack(_messageDescriptors.TypeRegistry);
        var context = new JobContext(this, jobID, requestPayload);

        try
        {
            // Registered before the first await, so a cancel frame arriving while the started
            // frame is sent already finds the job.
            _jobContextsByJobID[jobID] = context;
            
            try
            {
                if (requestPayload == null)
                {
                    throw new PayloadTypeNotFoundException($"Payload type not found: {requestMessage.Payload.TypeUrl}.");
                }

                // Each Updated event sends a progress frame; the returned task is not awaited.
                context.Progress.Updated += (sender, e) => SendJobProgressAsync(jobID, context.Progress);

                // Sent before the handler runs and before the result frame.
                await SendJobStartedAsync(jobID);
                
                // Ping and Echo are answered here without a handler lookup; Echo returns its Value
                // unchanged in an EchoResult.
                if (requestPayload is WellKnown.Ping)
                {
                    await SendJobSucceededAsync(jobID, requestPayload, null);
                }
                else if (requestPayload is WellKnown.Echo echoPayload)
                {
                    await SendJobSucceededAsync(jobID, requestPayload, new WellKnown.EchoResult() { Value = echoPayload.Value });
                }
                else
                {
                    var result = await Invoke(requestPayload, context);
                    
                    await SendJobSucceededAsync(jobID, requestPayload, result);
                }
            }
            catch (OperationCanceledException)
            {
                await SendJobCanceledAsync(jobID, requestPayload);
            }
            catch (Exception ex)
            {
                // Handle failure.
                await SendJobFailedAsync(jobID, requestPayload, ex);
            }
        }
        finally
        {
            // Unregister first so later cancel frames are ignored, then dispose the token source,
            // then drop this job's pending continuation requests.
            _jobContextsByJobID.TryRemove(jobID, out _);
            
            context.Dispose();

            DiscardContinuationRequestContextsForJob(jobID);
        }
    }

    private async Task<IMessage> Invoke(IMessage requestPayload, JobContext context)
    {
        // Handlers are keyed services, looked up by a key derived from the payload's CLR type.
        var key = JobInvoker.GetKeyForMessageType(requestPayload.GetType());
        var invoker = _serviceProvider.GetKeyedService<JobInvoker>(key);

        if (invoker == null)
        {
            // Inside HandleAsync this becomes a failed result frame; through RequestAsync it
            // propagates to the caller.
            throw new HandlerNotFoundException($"Job handler for {requestPayload.GetType().Name} not found. Job handlers must be registered with IServiceCollection.Add*JobHandler() extensions.");
        }

        return await invoker.InvokeAsync(_serviceProvider, requestPayload, context);            
    }

    private async Task SendJobCanceledAsync(Guid jobID, IMessage requestPayload)
    {
        var resultMessage = new ResultMessage()
        {
            JobID = jobID.ToByteString(),
            Outcome = new Outcome()
            {
                Canceled = new Outcome.Types.Canceled()
            }
        };

        await SendMessageAsync(new Frame { Result = resultMessage });
    }

    private async Task SendJobFailedAsync(Guid jobID, IMessage requestPayload, Exception exception)
    {
        var resultMessage = new ResultMessage()
        {
            JobID = jobID.ToByteString(),
            Outcome = new Outcome()
            {
                Failed = new Outcome.Types.Failed()
                {
                    Error = exception.ToError()
                }
            }
        };

        await SendMessageAsync(new Frame { Result = resultMessage });
    }

    private async Task SendJobProgressAsync(Guid jobID, Progress progress)
    {
        // Snapshots the progress at send time; a null remaining-time estimate or payload leaves
        // that field unset.
        var progressMessage = new ProgressMessage()
        {
            JobID = jobID.ToByteString(),
            State = progress.State,
            NormalizedPercent = progress.NormalizedPercent,
            CompletedWork = progress.CompletedWork,
            TotalWork = progress.TotalWork,
            ElapsedTime = progress.ElapsedTime.ToDuration(),
            EstimatedTimeRemaining = progress.EstimatedTimeRemaining?.ToDuration(),
            Payload = progress.Payload == null ? null : Google.Protobuf.WellKnownTypes.Any.Pack(progress.Payload),
        };

        await SendMessageAsync(new Frame { Progress = progressMessage });
    }

    private async Task SendJobStartedAsync(Guid jobID)
    {
        var jobStartedMessage = new JobStartedMessage()
        {
            JobID = jobID.ToByteString()
        };

        await SendMessageAsync(new Frame { JobStarted = jobStartedMessage });
    }

    private async Task SendJobSucceededAsync(Guid jobID, IMessage requestPayload, IMessage successPayload)
    {
        // A null result, as for Ping, gives a succeeded outcome with no payload.
        var resultMessage = new ResultMessage()
        {
            JobID = jobID.ToByteString(),
            Outcome = new Outcome()
            {
                Succeeded = new Outcome.Types.Succeeded()
                {
                    Payload = successPayload == null ? null : Google.Protobuf.WellKnownTypes.Any.Pack(successPayload),
                }
            }
        };

        await SendMessageAsync(new Frame { Result = resultMessage });
    }

    private async Task SendMessageAsync(Frame frame)
    {
        await _transport.SendFrameAsync(frame);
    }
}
