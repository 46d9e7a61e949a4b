/*
 * Registers job handlers for protobuf payload types in a dependency-injection container. Each
 * public method picks a lifetime and a handler form (a factory, a function wrapped in
 * DelegateHandler, or an implementation class). It builds a descriptor for IJobHandler<TPayload>
 * and passes it to one core method. That method adds the descriptor, adds a matching
 * JobInvoker<TPayload> keyed by payload type, and records the payload's proto file in a shared
 * FileDescriptorCollection singleton, creating that singleton on first use.
 */
using System.Diagnostics.CodeAnalysis;
using Google.Protobuf;
using Google.Protobuf.Reflection;

using Microsoft.Extensions.DependencyInjection;
using ServiceDescriptor = Microsoft.Extensions.DependencyInjection.ServiceDescriptor;

namespace IXDEFEN.Jobs.Worker;

/// <summary>
/// Adapts a plain function to IJobHandler&lt;TPayload&gt;, so function registrations resolve under
/// the same service type as class handlers.
/// </summary>
public class DelegateHandler<TPayload>(Func<TPayload, IJobContext, Task<IMessage>> handlerFunc)
    : IJobHandler<TPayload>
    where TPayload : IMessage
{
    /// <summary>
    /// A null function is rejected here, which for function registrations means when the handler is
    /// first resolved, not when it is registered.
    /// </summary>
    private readonly Func<TPayload, IJobContext, Task<IMessage>> _handlerFunc =
        handlerFunc ?? throw new ArgumentNullException(nameof(handlerFunc));

    public Task<IMessage> HandleAsync(TPayload payload, IJobContext context)
    {
        return _handlerFunc(payload, context);
    }
}

public static class IServiceCollectionJobInvokerExtensions
{
    /// <summary>
    /// Core step shared by every public method: the descriptor must name
    /// IJobHandler&lt;TPayload&gt; as its service type, since the invoker added here resolves
    /// exactly that type.
    /// </summary>
    private static IServiceCollection AddJobHandler<TPayload>(
        IServiceCollection services,
        ServiceDescriptor descriptor)
        where TPayload : IMessage, new()
    {
        services.Add(descriptor);
        // The key depends only on the payload type, so two handlers for one payload add two
        // invokers under one key, and a single keyed lookup then returns the last one added.
        var key = JobInvoker.GetKeyForMessageType(typeof(TPayload));
        // The invoker takes the handler's lifetime and keeps only descriptor.ServiceKey: a handler
        // added under key "a" is looked up under "a", an unkeyed one without a key.
        switch (descriptor.Lifetime)
        {
            case ServiceLifetime.Singleton:
                services.AddKeyedSingleton<JobInvoker>(
                    key,
                    (serviceProvider, key) => new JobInvoker<TPayload>(descriptor.ServiceKey));
                break;
            case ServiceLifetime.Scoped:
                services.AddKeyedScoped<JobInvoker>(
                    key,
                    (serviceProvider, key) => new JobInvoker<TPayload>(descriptor.ServiceKey));
                break;
            case ServiceLifetime.Transient:
                services.AddKeyedTransient<JobInvoker>(
                    key,
                    (serviceProvider, key) => new JobInvoker<TPayload>(descriptor.ServiceKey));
                break;
        }

        // Get the file descriptor of the message and add it to the collection if possible.
        var fdc = services.Where(
            sd =>
                sd.ImplementationType == typeof(FileDescriptorCollection)
                || sd.ServiceType == typeof(FileDescriptorCollection)).Select(
            sd => sd.ImplementationInstance).OfType<FileDescriptorCollection>().FirstOrDefault();

        // The search above sees only collections registered as instances; if none is found, a new
        // one becomes a singleton that later calls find and reuse, so all payload types share one
        // set.
        if (fdc == null)
        {
            fdc = new FileDescriptorCollection();
            services.AddSingleton(fdc);
        }

        // A throwaway message is built only to reach its descriptor, which is why every method
        // requires a parameterless constructor on TPayload.
        var msg = new TPayload();
        var descr = msg.Descriptor ?? throw new InvalidOperationException(
            $"The type {typeof(TPayload).FullName} does not have a valid Descriptor property.");
        // The set ignores a repeat of the same descriptor object, so several message types
        // declared in one proto file normally add a single entry.
        fdc.Add(descr.File);

        return services;
    }
    
    /// <summary>
    /// Factory form: the container calls the factory whenever it creates a handler, and the
    /// descriptor is unkeyed, so the invoker resolves the handler without a key.
    /// </summary>
    private static IServiceCollection AddJobHandler<TPayload>(
        this IServiceCollection services,
        Func<IServiceProvider, IJobHandler<TPayload>> handlerFactory,
        ServiceLifetime lifetime)
        where TPayload : IMessage, new()
    {
        var descriptor =
            ServiceDescriptor.Describe(typeof(IJobHandler<TPayload>), handlerFactory, lifetime);
        return AddJobHandler<TPayload>(services, descriptor);
    }

    /// <summary>
    /// The factory form offers singleton and transient variants only; scoped handlers go through
    /// the class form.
    /// </summary>
    public static IServiceCollection AddSingletonJobHandler<TPayload>(
        this IServiceCollection services,
        Func<IServiceProvider, IJobHandler<TPayload>> handlerFactory)
        where TPayload : IMessage, new()
    {
        return AddJobHandler<TPayload>(services, handlerFactory, ServiceLifetime.Singleton);
    }

    public static IServiceCollection AddTransientJobHandler<TPayload>(
        this IServiceCollection services,
        Func<IServiceProvider, IJobHandler<TPayload>> handlerFactory)
        where TPayload : IMessage, new()
    {
        return AddJobHandler<TPayload>(services, handlerFactory, ServiceLifetime.Transient);
    }

    /// <summary>
    /// Function form, unkeyed like the factory form: every DelegateHandler the container creates
    /// wraps the same function instance.
    /// </summary>
    private static IServiceCollection AddJobHandler<TPayload>(
        this IServiceCollection services,
        Func<TPayload, IJobContext, Task<IMessage>> handlerFunc,
        ServiceLifetime lifetime)
        where TPayload : IMessage, new()
    {
        var descriptor = ServiceDescriptor.Describe(
            typeof(IJobHandler<TPayload>),
            _ => new DelegateHandler<TPayload>(handlerFunc),
            lifetime);
        return AddJobHandler<TPayload>(services, descriptor);
    }

    public static IServiceCollection AddSingletonJobHandler<TPayload>(
        this IServiceCollection services,
        Func<TPayload, IJobContext, Task<IMessage>> handlerFunc)
        where TPayload : IMessage, new()
    {
        return AddJobHandler<TPayload>(services, handlerFunc, ServiceLifetime.Singleton);
    }

    public static IServiceCollection AddTransientJobHandler<TPayload>(
        this IServiceCollection services,
        Func<TPayload, IJobContext, Task<IMessage>> handlerFunc)
        where TPayload : IMessage, new()
    {
        return AddJobHandler<TPayload>(services, handlerFunc, ServiceLifetime.Transient);
    }
    
    /// <summary>
    /// Class form. With a null key this is an ordinary unkeyed registration; the invoker looks a
    /// keyed one up under its key.
    /// </summary>
    private static IServiceCollection AddJobHandler<TPayload, [DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicConstructors)] TImplementation>(
        this IServiceCollection services,
        ServiceLifetime lifetime,
        object? key = null)
        where TPayload : IMessage, new()
        where TImplementation : class, IJobHandler<TPayload>
    {
        // Any key given here reaches the invoker through the descriptor's ServiceKey.
        var descriptor =
            ServiceDescriptor.DescribeKeyed(
                typeof(IJobHandler<TPayload>),
                key,
                typeof(TImplementation),
                lifetime);
        return AddJobHandler<TPayload>(services, descriptor);
    }
    
    /// <summary>
    /// Unkeyed singleton class handler, built once by the container through a public constructor.
    /// </summary>
    public static IServiceCollection AddSingletonJobHandler<TPayload, [DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicConstructors)] TImplementation>(
        this IServiceCollection services)
        where TPayload : IMessage, new()
        where TImplementation : class, IJobHandler<TPayload>
    {
        return AddJobHandler<TPayload, TImplementation>(services, ServiceLifetime.Singleton);
    }

    /// <summary>
    /// The key separates only this handler's registration; the invoker key still comes from the
    /// payload type alone.
    /// </summary>
    public static IServiceCollection AddKeyedSingletonJobHandler<TPayload, [DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicConstructors)] TImplementation>(
        this IServiceCollection services, object key)
        where TPayload : IMessage, new() where TImplementation : class, IJobHandler<TPayload>
    {
        return AddJobHandler<TPayload, TImplementation>(services, ServiceLifetime.Singleton, key);
    }
    
    /// <summary>
    /// Keyed class handler with transient lifetime.
    /// </summary>
    public static IServiceCollection AddKeyedJobHandler<TPayload, [DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicConstructors)] TImplementation>(
        this IServiceCollection services, object key)
        where TPayload : IMessage, new() where TImplementation : class, IJobHandler<TPayload>
    {
        return AddJobHandler<TPayload, TImplementation>(services, ServiceLifetime.Transient, key);
    }
    
    /// <summary>
    /// Scoped class handler; its invoker is registered as scoped as well.
    /// </summary>
    public static IServiceCollection AddScopedJobHandler<TPayload, [DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicConstructors)] TImplementation>(
        this IServiceCollection services)
        where TPayload : IMessage, new()
        where TImplementation : class, IJobHandler<TPayload>
    {
        return AddJobHandler<TPayload, TImplementation>(services, ServiceLifetime.Scoped);
    }
    
    /// <summary>
    /// Transient class handler: a new instance each time IJobHandler&lt;TPayload&gt; is resolved.
    /// </summary>
    public static IServiceCollection AddTransientJobHandler<TPayload, [DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicConstructors)] TImplementation>(
        this IServiceCollection services)
        where TPayload : IMessage, new()
        where TImplementation : class, IJobHandler<TPayload>
    {
        return AddJobHandler<TPayload, TImplementation>(services, ServiceLifetime.Transient);
    }
}
