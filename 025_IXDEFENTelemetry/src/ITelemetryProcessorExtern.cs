/*
 * Declares a contract for passing any telemetry object to a processor.
 */
namespace IXDEFEN.Telemetry
{
    public interface ITelemetryProcessorExtern
    {
        void Process(object item);
    }
}
