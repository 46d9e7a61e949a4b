namespace IXDEFEN.Jobs.Client;

/// <summary>
/// Typed wrappers over IJobBuilder callbacks: each registers TPayload for decoding, then checks the
/// runtime payload type before calling the user callback.
/// </summary>
public static class IJobBuilderExtensions
{
    /// <summary>
    /// Registers a descriptor for <typeparamref name="TPayload"/> on the client's <see cref="Google.Protobuf.Reflection.TypeRegistry"/> so worker-initiated status/continuation messages of that type can be decoded. Does nothing if the builder isn't a client job builder.
    /// </summary>
    private static void EnsureRegistered<TPayload>(IJobBuilder builder) where TPayload : global::Google.Protobuf.IMessage, new()
    {
        if (builder is JobBuilder clientJobBuilder)
            clientJobBuilder.EnsureRegistered<TPayload>();
    }
    public static IJobBuilder OnContinuationRequested<TPayload>(this IJobBuilder builder, Func<TPayload?, Task<global::Google.Protobuf.IMessage?>> callback)
        where TPayload : global::Google.Protobuf.IMessage, new()
    {
        EnsureRegistered<TPayload>(builder);
        // A null or wrongly typed continuation payload throws, and the pipeline reports that to
        // the worker as a Failed continuation.
        builder.OnContinuationRequested(payload =>
        {
            if (payload is TPayload typedPayload)
            {
                return callback(typedPayload);
            }
            throw new InvalidOperationException($"Expected continuation payload of type {typeof(TPayload).FullName} but received payload of type {payload.GetType().FullName}.");
        });
        return builder;
    }
    public static IJobBuilder OnStatus<TPayload>(this IJobBuilder builder, Action<TPayload?> callback)
        where TPayload : global::Google.Protobuf.IMessage, new()
    {
        EnsureRegistered<TPayload>(builder);
        // A status without a payload reaches the callback as default.
        builder.OnStatus(payload =>
        {
            if (payload is TPayload typedPayload)
            {
                callback(typedPayload);
                return;
            }
            if (payload == null)
            {
                callback(default);
                return;
            }
            throw new InvalidOperationException($"Expected payload of type {typeof(TPayload).FullName} but received payload of type {payload.GetType().FullName}.");
        });
        return builder;
    }
    /// <param name="callback">First argument is the base Progress, the second argument is the payload if it was a valid type.</param>
    public static IJobBuilder OnProgress<TPayload>(this IJobBuilder builder, Action<IProgress, TPayload?> callback)
        where TPayload : global::Google.Protobuf.IMessage, new()
    {
        EnsureRegistered<TPayload>(builder);
        builder.OnProgress((progress, payload) =>
        {
            if (payload is TPayload typedPayload)
            {
                callback(progress, typedPayload);
                return;
            }
            else
            {
                // A progress frame may carry no payload; that case passes default rather than
                // throwing.
                if (payload == null)
                {
                    callback(progress, default);
                    return;
                }
                throw new InvalidOperationException($"Expected payload of type {typeof(TPayload).FullName} but received payload of type {payload.GetType().FullName}.");
            }

        });
        return builder;
    }

    /// <returns>The same instance of IJobBuilder for fluent usage.</returns>
    public static IJobBuilder OnProgress(this IJobBuilder builder, Action<IProgress> callback)
    {
        // Payload is ignored, so no type is registered.
        builder.OnProgress((progress, payload) =>
        {
            callback(progress);
        });
        return builder;
    }

    /// <returns>The same instance of IJobBuilder for fluent usage.</returns>
    public static IJobBuilder OnSucceeded<TPayload>(this IJobBuilder builder, Action<TPayload?> callback)
        where TPayload : global::Google.Protobuf.IMessage, new()
    {
        EnsureRegistered<TPayload>(builder);
        builder.OnSucceeded((payload) =>
        {
            if (payload is TPayload typedPayload)
            {
                callback(typedPayload);
                return;
            }
            // A success without a result payload is valid and reaches the callback as default.
            if (payload == null)
            {
                callback(default);
                return;
            }
            throw new InvalidOperationException($"Expected payload of type {typeof(TPayload).FullName} but received payload of type {payload.GetType().FullName}.");
        });
        return builder;
    }

    /// <returns>The same instance of IJobBuilder for fluent usage.</returns>
    public static IJobBuilder OnSucceeded(this IJobBuilder builder, Action callback)
    {
        builder.OnSucceeded(payload =>
        {
            callback();
        });
        return builder;
    }
}
