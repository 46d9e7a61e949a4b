/*
 * Contracts for a toggleable telemetry source and for events that gather named properties before
 * submission.
 */
namespace IXDEFEN.Telemetry
{
    public interface ITelemetry
    {
        bool IsEnabled { get; set; }

        ITelemetryEvent CreateEvent(string name);
    }
    public interface ITelemetryEvent
    {
        ITelemetryEvent SetProperty(string name, object value);
        void Submit();
    }
}
