/*
 * Builds the worker's service provider from command-line arguments, wires a WorkerPipeline to the
 * configured transport and installs any configured trace listener globally. Dispose undoes this
 * setup: pipeline, then listener, then provider.
 */
using System;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;
using IXDEFEN.Core;
using Google.Protobuf.Reflection;
using IXDEFEN.Jobs.Core;
    
namespace IXDEFEN.Jobs.Worker;
using System.Diagnostics;

/// <summary>
/// Hosts the pipeline; Run blocks the calling thread until the transport stops the pipeline.
/// </summary>
public class JobsWorker : Disposable
{
    private readonly MessageDescriptorCollection _messageDescriptors;
    private readonly WorkerPipeline _pipeline;

    public JobsWorker(string[] args, IServiceCollection serviceCollection, MessageDescriptorCollection messageDescriptors = null)
    {
        _messageDescriptors = messageDescriptors ?? new MessageDescriptorCollection();
        // The Ping descriptor is always added, so the pipeline's built-in Ping reply can unpack
        // that request.
        _messageDescriptors.Add(WellKnown.Ping.Descriptor.File);
         
        JobServiceProvider.AddServicesFromArgs(serviceCollection, args, _messageDescriptors);

        // Arguments are parsed first because the provider's registrations are fixed once it is
        // built.
        ServiceProvider = serviceCollection.BuildServiceProvider();
            
        // Include custom message types.
        if (ServiceProvider.GetService<FileDescriptorCollection>() is { } fileDescriptors)
        {
            _messageDescriptors.Add(fileDescriptors);
        }

        // Needs an ITransport: without a "transport" or "execute" section, the pipeline
        // constructor's GetRequiredService throws.
        _pipeline = new WorkerPipeline(ServiceProvider, _messageDescriptors);

        if (ServiceProvider.GetService<TraceListener>() is { } traceListener)
        {
            
            // Added only after parsing, so Trace output written during argument parsing goes to
            // whatever listeners already existed.
            Trace.Listeners.Add(traceListener);
            Trace.AutoFlush = true; 
        }
    }

    public IServiceProvider ServiceProvider { get; }

    public void Run()
    {
        using (EventWaitHandle exitEvent = new ManualResetEvent(false))
        {
            // Subscribing before Start means a stop raised during Start is not missed; the
            // manual-reset event stays set once signalled.
            _pipeline.Stopped += (sender, e) => exitEvent.Set();
            _pipeline.Start();
            exitEvent.WaitOne();
        }
    }

    protected override void Dispose(bool disposing)
    {
        _pipeline.Dispose();
        if (ServiceProvider.GetService<TraceListener>() is { } traceListener)
            Trace.Listeners.Remove(traceListener);
        (ServiceProvider as IDisposable)?.Dispose();
    }
}
