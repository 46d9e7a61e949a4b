using Microsoft.ApplicationInsights.Extensibility;

namespace IXDEFEN.Telemetry.Processors
{
	/// <summary>
	/// Clears the role instance, which Application Insights fills with the machine name, so the
	/// name leaves only as CustomTelemetryInitializer's hash.
	/// </summary>
	public class RemoveRoleInstanceProcessor : ITelemetryProcessor
	{
		private readonly ITelemetryProcessor _next;

		public RemoveRoleInstanceProcessor(ITelemetryProcessor next)
		{
			_next = next;
		}

		public void Process(Microsoft.ApplicationInsights.Channel.ITelemetry item)
		{
			item.Context.Cloud.RoleInstance = null;
			_next.Process(item);
		}
	}
}
