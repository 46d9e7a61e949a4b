namespace IXDEFEN.Jobs.Worker;

using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;

/// <summary>
/// Syntax: "log [-format value] console" or "log [-format value] file -path value".
/// </summary>
internal static class LogProvider
{
    public static void RegisterServices(IServiceCollection serviceCollection, ArgsReader reader)
    {
        var logOptions = reader.ReadKeysAndValues();
            
        // Currently this isn't used because we don't do anything other than standard text logging.
        // We define the syntax though, so that we can use options like this in the future.
        if (logOptions.Count == 1 && logOptions.Keys.First().ToLower() == "format")
        {
            // Validates only: an unknown format throws, and a valid one is ignored.
            Enum.Parse(typeof(LogFormat), logOptions.Values.First(), true);                
        }
        else if (logOptions.Count > 0)
        {
            throw new ArgumentException("Unknown log options.");
        }
            
        var logType = reader.ReadNextName();

        if (logType.ToLower() == "console")
        {
            serviceCollection.AddSingleton<TraceListener>(serviceProvider => new TextWriterTraceListener(Console.Out));                
        }
        else if (logType.ToLower() == "file")
        {
            var filePath = reader.ReadValue("path");
                
            // The file is opened when the listener is first resolved, not while arguments are
            // parsed.
            serviceCollection.AddSingleton<TraceListener>(serviceProvider => new TextWriterTraceListener(filePath));            
        }
        else
        {
            throw new ArgumentException($"Unknown log type: {logType}");
        }
    }
}
