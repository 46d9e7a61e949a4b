/*
 * Turns the worker's command-line arguments into service registrations by reading one section name
 * at a time and handing the shared ArgsReader to the log or transport parser, which consumes that
 * section's own tokens before the loop reads the next name.
 */
namespace IXDEFEN.Jobs.Worker;

using System;
using System.Diagnostics;
using IXDEFEN.Jobs.Core;
using IXDEFEN.Jobs.Worker.Transports;
using Microsoft.Extensions.DependencyInjection;
using Google.Protobuf.Reflection;

internal static class JobServiceProvider
{
    public static IServiceCollection AddServicesFromArgs(this IServiceCollection serviceCollection, string[] args, MessageDescriptorCollection messageDescriptors)
    {
        var argsReader = new ArgsReader(args);
            
        while (!argsReader.IsEmpty)
        {
            var name = argsReader.ReadNextName();

            if (name.ToLower() == "log")
            {                   
                Trace.WriteLine("Parsing log arguments.");
                    
                // Each section may appear once; a second "log" or "transport" section is rejected
                // when a registration of that service type is already found.
                if (serviceCollection.ContainsService<TraceListener>())
                {
                    throw new ArgumentException("Log already configured.");
                }
                    
                LogProvider.RegisterServices(serviceCollection, argsReader);
            }
            else if (name.ToLower() == "transport")
            {
                Trace.WriteLine("Parsing transport arguments.");

                if (serviceCollection.ContainsService<ITransport>())
                {
                    throw new ArgumentException("Transport already configured.");
                }

                TransportProvider.RegisterServices(serviceCollection, messageDescriptors, argsReader);
            }
            else if (name.ToLower() == "execute")
            {
                // Shorthand: "execute Foo -x 1" becomes "transport console Foo -x 1", parsed on
                // the next loop pass, so it also counts as the transport section.
                argsReader.Insert("transport", "console");
            }
            else
            {
                throw new ArgumentException($"Unknown command: {name}");
            }
        }
            
        return serviceCollection;
    }
}
