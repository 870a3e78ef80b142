/*
 * Turns a TimeSpan into text built from localized hour, minute and second units, and shows a zero
 * span as the do-not-refresh label.
 */
using System;
using System.Text;

namespace ValnoVo.Configuration
{
    class ElapsedTime
    {
        private TimeSpan duration;

        public ElapsedTime(TimeSpan span)
        {
            duration = span;
        }

        public TimeSpan GetDuration()
        {
            return duration;
        }

        private static string FormatUnit(int value, string unit, string existing)
        {
            // The space goes only between units, never before the first one.
            string separator = string.IsNullOrEmpty(existing) ? string.Empty : " ";

            if (value > 1)
            {
                // The plural is chosen by changing the resource key, so both the singular and
                // plural keys must exist. A value of exactly 1 keeps the singular.
                unit += "s";
            }

            return string.Format("{0}{1} {2}", separator, value,
                Resources.ResourceManager.GetString(unit));
        }

        public override string ToString()
        {
            if (duration == TimeSpan.Zero)
            {
                return Resources.DoNotRefresh;
            }

            string text = string.Empty;

            // Only hours, minutes and seconds are shown. Whole days are counted into the hours and
            // milliseconds are dropped, so 1 day 2 hours reads as 26 hours.
            if (duration.TotalHours >= 1)
            {
                text = FormatUnit((int)duration.TotalHours, "Hour", text);
            }

            // Example: 5,405 seconds gives TotalHours 1.5, Minutes 30 and Seconds 5, giving "1
            // Hour 30 Minutes 5 Seconds" in the localized units. A non-zero span under one second
            // matches no branch and returns an empty string.
            if (duration.Minutes > 0)
            {
                text += FormatUnit(duration.Minutes, "Minute", text);
            }

            if (duration.Seconds > 0)
            {
                text += FormatUnit(duration.Seconds, "Second", text);
            }

            return text;
        }
    }
}
