/*
 * Typed overloads of AddProperty that turn a value into a string and store it through the
 * interface's string AddProperty. Each overload returns the same event, so calls can be chained.
 * Number formats follow the current culture.
 */
namespace IXDEFEN.Telemetry.Client
{
    public static class ITelemetryEventPropertyExtensions
    {
        /// <summary>
        /// A null builder throws when ToString is called on it, before anything is stored.
        /// </summary>
        public static ITelemetryEvent AddProperty(this ITelemetryEvent telemetryEvent, string key, System.Text.StringBuilder value)
        {
            telemetryEvent.AddProperty(key, value.ToString());

            return telemetryEvent;
        }

        /// <summary>
        /// The value is stored as "True" or "False".
        /// </summary>
        public static ITelemetryEvent AddProperty(this ITelemetryEvent telemetryEvent, string key, bool value)
        {
            telemetryEvent.AddProperty(key, value.ToString());

            return telemetryEvent;
        }

        /// <summary>
        /// The "N" format adds group separators and the culture's default decimal digits, so 1234.5
        /// becomes "1,234.50" under en-US.
        /// </summary>
        public static ITelemetryEvent AddProperty(this ITelemetryEvent telemetryEvent, string key, double value)
        {
            telemetryEvent.AddProperty(key, value.ToString("N"));

            return telemetryEvent;
        }

        /// <summary>
        /// Whole numbers also use "N" here and in the short, int and long overloads, so 1234
        /// becomes "1,234.00" under en-US.
        /// </summary>
        public static ITelemetryEvent AddProperty(this ITelemetryEvent telemetryEvent, string key, byte value)
        {
            telemetryEvent.AddProperty(key, value.ToString("N"));

            return telemetryEvent;
        }

        public static ITelemetryEvent AddProperty(this ITelemetryEvent telemetryEvent, string key, short value)
        {
            telemetryEvent.AddProperty(key, value.ToString("N"));

            return telemetryEvent;
        }

        public static ITelemetryEvent AddProperty(this ITelemetryEvent telemetryEvent, string key, int value)
        {
            telemetryEvent.AddProperty(key, value.ToString("N"));

            return telemetryEvent;
        }

        public static ITelemetryEvent AddProperty(this ITelemetryEvent telemetryEvent, string key, long value)
        {
            telemetryEvent.AddProperty(key, value.ToString("N"));

            return telemetryEvent;
        }

        /// <summary>
        /// "O" gives the ISO 8601 round-trip form with fractional seconds and, where the kind is
        /// known, the offset or "Z".
        /// </summary>
        public static ITelemetryEvent AddProperty(this ITelemetryEvent telemetryEvent, string key, System.DateTime value)
        {
            telemetryEvent.AddProperty(key, value.ToString("O"));

            return telemetryEvent;
        }

        /// <summary>
        /// Fractions of a second are not in either format, so 00:00:01.9 is stored as 00:00:01.
        /// </summary>
        public static ITelemetryEvent AddProperty(this ITelemetryEvent telemetryEvent, string key, System.TimeSpan value)
        {
            // See custom formats for TimeSpan here:
            // https://learn.microsoft.com/en-
            // us/dotnet/standard/base-types/custom-timespan-format-strings#the-ss-specifier
            // A span of a day or more keeps its days in front, e.g. 1.02:00:00.
            telemetryEvent.AddProperty(key, value.ToString(value.Days != 0 ? @"d\.hh\:mm\:ss" : @"hh\:mm\:ss"));

            return telemetryEvent;
        }

        public static ITelemetryEvent AddProperty<TEnum>(this ITelemetryEvent telemetryEvent, string key, TEnum value)
            where TEnum : System.Enum
        {
            // The enum goes through the int overload, so a value of 2 is stored as "2.00" under
            // en-US. An underlying value outside the int range makes Convert.ToInt32 throw
            // OverflowException.
            telemetryEvent.AddProperty(key, System.Convert.ToInt32(value));

            return telemetryEvent;
        }
    }
}
