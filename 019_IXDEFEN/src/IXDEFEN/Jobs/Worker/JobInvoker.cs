using Google.Protobuf;
using Microsoft.Extensions.DependencyInjection;

namespace IXDEFEN.Jobs.Worker;

public abstract class JobInvoker
{
    public abstract Task<IMessage> InvokeAsync(IServiceProvider serviceProvider, IMessage message, IJobContext context);

    /// <summary>
    /// Example: message type Acme.Foo gives "IXDEFEN.Jobs.Worker.JobInvoker:Acme.Foo:" followed by
    /// that type's GUID. Full name and GUID together tell apart types that share a name.
    /// </summary>
    public static string GetKeyForMessageType(Type messageType)
    {
        return $"{typeof(JobInvoker).FullName}:{messageType.FullName}:{messageType.GUID}";
    }
}

public class JobInvoker<TPayload> : JobInvoker
    where TPayload : IMessage
{
    private readonly object? _serviceKey;

    public JobInvoker(object? serviceKey = null)
    {
        _serviceKey = serviceKey;
    }

    public override Task<IMessage> InvokeAsync(IServiceProvider serviceProvider, IMessage message, IJobContext context)
    {
        // Exact match only; a subclass of TPayload is rejected.
        if (message.GetType() != typeof(TPayload))
        {
            throw new InvalidOperationException($"Expected message of type {typeof(TPayload).FullName}, but got {message.GetType().FullName}.");
        }
        
        // A handler registered under a key is looked up under that key.
        var handler = (_serviceKey == null ? (IJobHandler<TPayload>)serviceProvider.GetService(typeof(IJobHandler<TPayload>)) : serviceProvider.GetKeyedService<IJobHandler<TPayload>>(_serviceKey))
                      ?? throw new InvalidOperationException($"No IJobHandler<{typeof(TPayload).FullName}> registered.");
        
        return handler.HandleAsync((TPayload)message, context);
    }
}
