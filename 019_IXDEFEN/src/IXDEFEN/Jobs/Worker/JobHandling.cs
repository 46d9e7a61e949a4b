/*
 * Declares the handler contract: a handler gets a typed protobuf request plus a context with
 * progress reporting, a cancellation token, and calls that send protobuf messages as requests,
 * status updates or continuation requests.
 */
using System.Threading;
using Google.Protobuf;

namespace IXDEFEN.Jobs.Worker;

public interface IProgress
{
    void Start();

    void Complete();

    void Update(double completedWork, double totalWork, IMessage payload);
}

public interface IJobContext
{
    IProgress Progress { get; }

    CancellationToken CancellationToken { get; }

    Task<IMessage> SendInternalRequestAsync(IMessage payload);

    Task SendStatusUpdateAsync(IMessage payload);

    Task<IMessage> RequestContinuationAsync(IMessage payload);
}

public interface IJobHandler<TJob>
    where TJob : IMessage
{
    Task<IMessage> HandleAsync(TJob request, IJobContext context);
}
