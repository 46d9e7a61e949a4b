/*
 * Reads the transport section of the arguments and registers one ITransport factory for it:
 * console, in JSON or key/value form, or stdio, with any other type rejected. The transport object
 * is created only when the provider first resolves ITransport.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using IXDEFEN.Jobs.Core;
using IXDEFEN.Jobs.Worker.Transports;

namespace IXDEFEN.Jobs.Worker;

internal static class TransportProvider
{
    public static void RegisterServices(IServiceCollection serviceCollection, MessageDescriptorCollection messageDescriptors, ArgsReader argsReader)
    {
        var transportType = argsReader.ReadNextName();

        if (transportType.ToLower() == "console")
        {
            // An optional "-format" must come right after "console"; any other dash token here
            // makes TryReadValue throw.
            if (argsReader.TryReadValue("format", out var format))
            {
                if (format.ToLower() == "json")
                {
                    // JSON form takes two positional tokens, as in "console -format json Foo
                    // {...}": the payload name, then the JSON text.
                    var payloadName = argsReader.ReadNextName();
                    var jsonData = argsReader.ReadNextName();
                        
                    serviceCollection.AddSingleton<ITransport>(serviceProvider => new JsonConsoleTransport(messageDescriptors, payloadName, jsonData));
                }
                else
                {
                    throw new ArgumentException($"Unknown console transport format: {format}");
                }
            }
            else
            {
                var payloadName = argsReader.ReadNextName();
                // Key/value form: "console Foo -x 1" gives payloadName Foo and parameters {x: 1}.
                var payloadParameters = argsReader.ReadKeysAndValues();

                serviceCollection.AddSingleton<ITransport>(serviceProvider => new ConsoleTransport(serviceCollection, messageDescriptors, payloadName, payloadParameters));
            }
        }
        else if (transportType.ToLower() == "stdio")
        {
            serviceCollection.AddSingleton<ITransport>(serviceProvider => new StdioTransport());            
        }
        else
        {
            throw new ArgumentException($"Unknown transport type: {transportType}");
        }
    }
}
