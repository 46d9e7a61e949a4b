using Microsoft.Extensions.DependencyInjection;
using IXDEFEN.Jobs.Worker;
using IXDEFEN.Telemetry;

var telemetryServices = new Microsoft.Extensions.DependencyInjection.ServiceCollection()
    .AddTelemetryServices(ConnectionStrings.MacDrive, stagingDir: null);

var worker = new JobsWorker(args, telemetryServices);

try
{
    // Get telemetry service for explicit flush during shutdown
    var telemetryService = worker.ServiceProvider.GetRequiredService<ITelemetryService>();
    
    // Run the worker
    worker.Run();
    
    // After worker completes, flush all buffered telemetry
    if (telemetryService != null)
    {
        // The token cancels after 30 seconds, putting a limit on how long shutdown waits for the
        // flush.
        var flushCts = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        await telemetryService.FlushAsync(flushCts.Token);
    }
}
finally
{
    // This runs even if Run or the flush throws, so the worker is always released.
    worker.Dispose();
}
