namespace IXDEFEN.Telemetry
{
    /// <summary>
    /// Defines an interface for adding event properties. Although
    /// <see cref="ITelemetry.SendEventAsync(string, System.Action{IEventProperties})"/>
    /// receives an object that implements this interface, AppCenter only
    /// supports Dictionary&lt;string, string&gt;.
    /// </summary>
    /// <see cref="ITelemetry.SendEventAsync(string, System.Action{IEventProperties})"/>
    public interface IEventProperties
    {
        /// <summary>
        /// Adds a property to this instance. <paramref name="value"/> is
        /// assumed to be a primative type, string, or implement ToString.
        /// </summary>
        IEventProperties Add(string name, object value);
    }
}
