/*
 * Declares the public contract of the telemetry library. It covers the ITelemetryService
 * operations for sending events, exceptions, page views and traces and for flushing, the severity
 * and connection-target enums, the IProperties and IMetrics dictionaries that callers fill through
 * callbacks, and ITelemetryData, which supplies device details to the initializer.
 */
using Google.Protobuf;
namespace IXDEFEN.Telemetry
{
	public interface ITelemetryService : System.IDisposable
	{
		/// <summary>
		/// In TelemetryService, reading this re-queries the registry when one is configured, and
		/// setting it writes the value back there.
		/// </summary>
		bool Enabled { get; set; }

		void FlushWithDelay (int seconds);

		System.Threading.Tasks.Task<bool> FlushAsync (System.Threading.CancellationToken token);

		System.Threading.Tasks.Task SendEventAsync (string name);

		/// <summary>
		/// Callbacks receive an empty collection to fill before the item is sent.
		/// </summary>
		System.Threading.Tasks.Task SendEventAsync (string name, System.Action<IProperties> propertiesCallback);

		System.Threading.Tasks.Task SendEventAsync (string name, System.Action<IMetrics> metricsCallback);

		System.Threading.Tasks.Task SendEventAsync (string name, System.Action<IProperties> propertiesCallback, System.Action<IMetrics> metricsCallback);

		System.Threading.Tasks.Task SendExceptionAsync (string name);

		System.Threading.Tasks.Task SendExceptionAsync (string name, System.Action<IProperties> propertiesCallback);

		System.Threading.Tasks.Task SendExceptionAsync (string name, System.Action<IMetrics> metricsCallback);

		System.Threading.Tasks.Task SendExceptionAsync (System.Exception exception, System.Action<IProperties> propertiesCallback, System.Action<IMetrics> metricsCallback);

		System.Threading.Tasks.Task SendPageViewAsync (string name);

		System.Threading.Tasks.Task SendTraceAsync (string message);

		System.Threading.Tasks.Task SendTraceAsync (string message, SeverityLevel severityLevel);

		System.Threading.Tasks.Task SendTraceAsync (string message, System.Action<IProperties> propertiesCallback);

		System.Threading.Tasks.Task SendTraceAsync (string message, SeverityLevel severityLevel, System.Action<IProperties> propertiesCallback);
	}

	/// <summary>
	/// TelemetryService casts these values directly to the Application Insights severity enum, so
	/// the member order must keep matching it.
	/// </summary>
	public enum SeverityLevel
	{
		Verbose,
		Information,
		Warning,
		Error,
		Critical
	}

	/// <summary>
	/// Each member selects a stored encoded connection string in
	/// TelemetryService.CreateTelemetryService.
	/// </summary>
	public enum ConnectionStrings
	{
		TestApplicationInsights,
		TestSoftRAID,
		TestInnergize,
		SoftRAID,
		MacDrive,
		Innergize
	}

	public interface IProperties : System.Collections.Generic.IDictionary<string, string>, System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<string, string>>, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>>, System.Collections.IEnumerable
	{
		/// <summary>
		/// Hides the string indexer with an object-typed one, so values of any type can be
		/// assigned.
		/// </summary>
		new object this[string key] { get; set; }

		new IProperties Add (string key, string value);

		/// <summary>
		/// Returns the collection so calls can be chained.
		/// </summary>
		IProperties Add (string key, object value);
	}

	public interface IMetrics : System.Collections.Generic.IDictionary<string, double>, System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<string, double>>, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, double>>, System.Collections.IEnumerable
	{
		new double this[string key] { get; set; }

		new IMetrics Add (string key, double value);
	}

	public interface ITelemetryData
	{
		string Model { get; }

		string OS { get; }

		/// <summary>
		/// Entries are copied into each telemetry item's global properties.
		/// </summary>
		System.Collections.Generic.Dictionary<string, string> AdditionalProperties { get; }
	}
}
