using System;

using IXDEFEN.Strings;

#nullable disable

namespace IXDEFEN.Estimates
{
    /// <summary>
    /// There are two styles. The short style ("t") shows exact whole-number totals. The long style
    /// ("T") shows rounded, reassuring wording built from the TimeSpan components.
    /// </summary>
    internal static class RemainingTimeEstimateFormatter
    {
        /// <summary>
        /// Converts remaining time into a well formatted user readable string
        /// </summary>
        /// <param name="timeRemaining"></param>
        public static string ToString(TimeSpan? timeRemaining)
        {
            return ToString(timeRemaining, "T", System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Converts remaining time into a well formatted user readable string
        /// </summary>
        /// <param name="timeRemaining"></param>
        public static string ToString(TimeSpan? timeRemaining, string format, System.Globalization.CultureInfo culture)
        {
            // A null format is treated as "T", the long form.
            if (format == null) { return ToString(timeRemaining, "T", culture); }

            // Only "T" and "t" are recognized. Any other format goes through ToString(null), which
            // always returns null, so an unknown format yields null rather than an exception.
            return (format == "T") ? ToLongString(timeRemaining, culture) :
                   (format == "t") ? ToShortString(timeRemaining, culture) :
                   ToString(null);
        }


        /// <summary>
        /// E.g. 3 days 4 hours
        /// E.g. 4 hours 5 mins
        /// E.g. 55 mins 33 seconds 
        /// E.g. 32 seconds
        /// Does not display lower resolution if it's zero
        /// E.g. 5 days 0 hours 0 mins
        /// will return 5 days only
        /// </summary>
        public static string ToShortString(TimeSpan? timeRemaining, System.Globalization.CultureInfo culture)
        {
            // A null estimate gives null in both styles, so callers must handle a missing result.
            if (!timeRemaining.HasValue) { return null; }

            //If remaining time greater than or equal to 1 day
            if (timeRemaining.Value.TotalDays >= 1)
            {
                // The casts truncate instead of rounding. For 3.9 days, TotalDays gives 3 and
                // TotalHours (93.6) gives 93, so 93 % 24 shows 21 hours.
                var days = (int)timeRemaining.Value.TotalDays;
                var hours = (int)timeRemaining.Value.TotalHours % 24;

                if (hours > 0) { return string.Format(Localized.Default.Get("TimeSpan_NumberOfDaysHours", culture), days, hours); }
                return string.Format(Localized.Default.Get("TimeSpan_NumberOfDays", culture), days);
            }

            //If remaining time greater than or equal to 1 hour            
            if (timeRemaining.Value.TotalHours >= 1)
            {
                // This is reached only when TotalDays is under 1, so hours stays between 1 and 23.
                var hours = (int)timeRemaining.Value.TotalHours;
                var minutes = (int)timeRemaining.Value.TotalMinutes % 60;

                //Hours minutes
                if (minutes > 0) { return string.Format(Localized.Default.Get("TimeSpan_NumberOfHoursMin", culture), hours, minutes); }

                //Only hours show
                return string.Format(Localized.Default.Get("TimeSpan_NumberOfHours", culture), hours);
            }

            //if remaining time is greater than 1 min
            if (timeRemaining.Value.TotalMinutes >= 1)
            {
                // This is reached only when TotalHours is under 1, so minutes stays between 1 and
                // 59.
                var minutes = (int)timeRemaining.Value.TotalMinutes;

                //calcualte seconds minus the whole minutes
                var seconds = ((int)timeRemaining.Value.TotalSeconds % 60);

                //show mins and remaining seconds
                if (seconds > 0) { return string.Format(Localized.Default.Get("TimeSpan_NumberOfMinSec", culture), minutes, seconds); }

                //show mins only
                return string.Format(Localized.Default.Get("TimeSpan_NumberOfMinutes", culture), minutes);
            }

            //Only seconds to show
            var sec = (int)timeRemaining.Value.TotalSeconds;
            // Negative spans and spans under a minute, including zero, end up here. A span of -90
            // seconds prints -90.
            return string.Format(Localized.Default.Get("TimeSpan_NumberOfSeconds", culture), sec);
        }

        /// <summary>
        /// Returns the text for remaining time for a single day
        /// </summary>
        private static string GetRemainingTimeTextForSingleDay(TimeSpan remainingTime, System.Globalization.CultureInfo culture)
        {
            // Hours here is the 0–23 component left over after the whole day.
            if (remainingTime.Hours == 0) { return Localized.Default.Get("TimeSpan_OneDay", culture); }

            var hoursText = string.Format(Localized.Default.Get("TimeSpan_OneDayAndHours", culture), remainingTime.Hours);
            return hoursText;
        }

        /// <summary>
        /// Returns the text for remaining time for multiples of a days (2 or more)
        /// </summary>
        private static string GetRemainingTimeTextForMultipleDays(TimeSpan remainingTime, System.Globalization.CultureInfo culture)
        {
            return string.Format(Localized.Default.Get("TimeSpan_Days", culture), remainingTime.Days);
        }

        /// <summary>
        /// Returns the Text for remaining time in seconds
        /// </summary>
        private static string GetRemainingTimeTextForSeconds(TimeSpan remainingTime, System.Globalization.CultureInfo culture)
        {
            return string.Format(Localized.Default.Get("TimeSpan_Seconds", culture), remainingTime.Seconds);
        }

        /// <summary>
        /// Returns the Text for remaining time in multiples of minutes
        /// </summary>
        private static string GetRemainingTimeTextForMultipleMinutes(TimeSpan remainingTime, System.Globalization.CultureInfo culture)
        {
            return string.Format(Localized.Default.Get("TimeSpan_Minutes", culture), remainingTime.Minutes);
        }

        /// <summary>
        /// Returns the Text for remaining time for a single minute
        /// </summary>
        private static string GetRemainingTimeTextForSingleMinute(TimeSpan remainingTime, System.Globalization.CultureInfo culture)
        {
            // This follows the same rule as the single hour: 5 seconds or less is dropped, so one
            // minute and 5 seconds shows as one minute.
            if (remainingTime.Seconds <= 5) { return Localized.Default.Get("TimeSpan_OneMinute", culture); }

            var secondsText = string.Format(Localized.Default.Get("TimeSpan_OneMinuteAndSeconds", culture), remainingTime.Seconds);
            return secondsText;
        }

        /// <summary>
        /// Returns the remaining time text by hours
        /// </summary>
        private static string GetRemainingTimeTextForMultipleHours(TimeSpan remainingTime, System.Globalization.CultureInfo culture)
        {
            return string.Format(Localized.Default.Get("TimeSpan_Hours", culture), remainingTime.Hours);
        }

        /// <summary>
        /// Returns the remaining time text by hours
        /// </summary>
        private static string GetRemainingTimeTextForSingleHour(TimeSpan remainingTime, System.Globalization.CultureInfo culture)
        {
            // A leftover of 5 minutes or less is dropped. One hour and 5 minutes shows as one
            // hour, while one hour and 6 minutes shows the minutes.
            if (remainingTime.Minutes <= 5) { return Localized.Default.Get("TimeSpan_OneHour", culture); }

            var hourText = string.Format(Localized.Default.Get("TimeSpan_OneHourAndMinutes", culture), remainingTime.Minutes);
            return hourText;
        }

        /// <summary>
        /// Converts remaining time into a nice, clear and well formatted estimate ignoring resolution detail
        /// </summary>
        /// <remarks>
        /// Good for estimates in the future that need clarity and reassurance
        /// e.g 2 days
        /// e.g 1 day and 3 hours
        /// e.g 2 hours
        /// e.g 4 minutes
        /// e.g 55 seconds
        /// </remarks>
        public static string ToLongString(TimeSpan? timeRemaining, System.Globalization.CultureInfo culture)
        {
            if (!timeRemaining.HasValue) { return null; }

            //Great than 1 day                        
            var remainingTime = timeRemaining.Value;
            // This tests the Days component, not the total. A span of 1 day 23 hours takes the
            // single-day text and adds 23 hours. Spans of 2 or more days drop hours entirely.
            if (remainingTime.Days == 1) { return GetRemainingTimeTextForSingleDay(remainingTime, culture); }
            if (remainingTime.Days >= 2) { return GetRemainingTimeTextForMultipleDays(remainingTime, culture); }


            //Great than 1 hour
            if (remainingTime.Hours == 1) { return GetRemainingTimeTextForSingleHour(remainingTime, culture); }
            // Because the day checks come first, Hours is only tested when Days is 0. Reordering
            // these checks would let the hour text hide whole days.
            if (remainingTime.Hours >= 2) { return GetRemainingTimeTextForMultipleHours(remainingTime, culture); }

            //Great than 1 minute
            if (remainingTime.Minutes == 1) { return GetRemainingTimeTextForSingleMinute(remainingTime, culture); }
            if (remainingTime.Minutes >= 2) { return GetRemainingTimeTextForMultipleMinutes(remainingTime, culture); }


            // Zero falls through to here and prints 0 seconds. A negative span has negative
            // components, skips every check above, and prints a negative seconds value.
            return GetRemainingTimeTextForSeconds(remainingTime, culture);
        }
    }
}
