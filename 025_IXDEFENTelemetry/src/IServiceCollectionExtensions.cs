/*
 * Registers telemetry with dependency injection: one ITelemetryService singleton, built on first
 * resolution from the connection strings and optional staging directory, plus a transient handler
 * for SendEvent jobs.
 */
using Microsoft.Extensions.DependencyInjection;
using IXDEFEN.Jobs.Worker;
using IXDEFEN.Telemetry.Messages;
namespace IXDEFEN.Telemetry
{
    public static class IServiceCollectionExtensions
    {
        public static IServiceCollection AddTelemetryServices(this IServiceCollection services, ConnectionStrings connectionString,string stagingDir=null)
        {
            return services.AddSingleton<ITelemetryService>((s) => TelemetryService.CreateTelemetryService(connectionString,StagingDir: stagingDir))
                .AddTransientJobHandler<SendEvent,SendEventHandler>();
        }
    }
}
