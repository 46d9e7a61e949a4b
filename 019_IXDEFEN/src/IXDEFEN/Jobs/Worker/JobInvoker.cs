using Google.Protobuf;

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
    public override Task<IMessage> InvokeAsync(IServiceProvider serviceProvider, IMessage message, IJobContext context)
    {
        // Exact match only; a subclass of TPayload is rejected.
        if (message.GetType() != typeof(TPayload))
        {
            throw new InvalidOperationException($"Expected message of type {typeof(TPayload).FullName}, but got {message.GetType().FullName}.");
        }
        
        // Unkeyed lookup, so handlers registered under a key are not found here.
        var handler = (IJobHandler<TPayload>)serviceProvider.GetService(typeof(IJobHandler<TPayload>))
                      ?? throw new InvalidOperationException($"No IJobHandler<{typeof(TPayload).FullName}> registered.");
        
        return handler.HandleAsync((TPayload)message, context);
    }
}
