/*
 * Formats a TimeSpan for display, either as a clock-style string or as a comma-separated list of
 * named units. Both drop milliseconds and read the span's component properties; only the clock
 * form folds days into the hours.
 */
using System;
using System.Text;


namespace Alvotor.Utilities.Extensions
{
    public static class TimeSpanExtension
    {
        /// <summary>
        /// Convert TimeSpan into a displayable string
        /// </summary>
        /// <param name="source">The TimeSpan to convert</param>
        /// <returns>Easy to read text of the time</returns>
        public static string ToEasyString(this TimeSpan source)
        {
            // TotalHours is truncated, so days fold into the hour count: 1 day, 2 hours, 3 minutes
            // and 4 seconds gives "26:03:04".
            int hours   = (int)source.TotalHours;
            int minutes = source.Minutes;
            int seconds = source.Seconds;

            StringBuilder builder = new StringBuilder();

            if (hours > 0)
            {
                builder.Append(hours);
                builder.Append(":");
                builder.Append(string.Format("{0:00}", minutes));
                builder.Append(":");
                builder.Append(string.Format("{0:00}", seconds));
            }
            else if (minutes > 0)
            {
                // Under an hour the leading unit is unpadded minutes, so 90 seconds gives "1:30".
                builder.Append(minutes);
                builder.Append(":");
                builder.Append(string.Format("{0:00}", seconds));
            }
            else
            {
                // Under a minute a zero minute field is forced, so 45 seconds gives "0:45".
                builder.Append("0:");
                builder.Append(string.Format("{0:00}", seconds));
            }

            return builder.ToString();
        }


        /// <summary>
        /// Turn a timespan into a prettified string
        /// </summary>
        /// <param name="source">The TimeSpan to convert</param>
        /// <param name="accuracy">The max number of units to display, 0 for all</param>
        /// <returns>A "pretty" string</returns>
        public static string ToPrettyString(this TimeSpan source, int accuracy = 0)
        {
            int days      = source.Days;
            int hours   = source.Hours;
            int minutes = source.Minutes;
            int seconds = source.Seconds;
            
            // loop counts the units already written and accuracy caps it. Only non-zero units are
            // written and counted, so a zero unit never uses up a slot.
            int loop = 0;

            StringBuilder builder = new StringBuilder();

            if (days > 0)
            {
                // Units are taken largest first, so accuracy 2 on 1 day, 0 hours, 5 minutes and 7
                // seconds gives "1 day, 5 minutes" and drops the seconds.
                if ((accuracy <= 0) || (accuracy > loop))
                {
                    loop++;

                    builder.Append(days);

                    // The singular form is used only for exactly 1; every other count takes the
                    // plural.
                    if (days == 1)
                        builder.Append(" day");
                    else
                        builder.Append(" days");
                }
            }

            if (hours > 0)
            {
                if ((accuracy <= 0) || (accuracy > loop))
                {
                    loop++;

                    if (builder.Length > 0)
                        builder.Append(", ");

                    builder.Append(hours);

                    if (hours == 1)
                        builder.Append(" hour");
                    else
                        builder.Append(" hours");
                }
            }

            if (minutes > 0)
            {
                if ((accuracy <= 0) || (accuracy > loop))
                {
                    loop++;

                    if (builder.Length > 0)
                        builder.Append(", ");

                    builder.Append(minutes);

                    if (minutes == 1)
                        builder.Append(" minute");
                    else
                        builder.Append(" minutes");
                }
            }

            if (seconds > 0)
            {
                if ((accuracy <= 0) || (accuracy > loop))
                {
                    loop++;

                    if (builder.Length > 0)
                        builder.Append(", ");

                    builder.Append(seconds);

                    if (seconds == 1)
                        builder.Append(" second");
                    else
                        builder.Append(" seconds");
                }
            }

            // A span with no non-zero whole unit, such as zero or anything under one second,
            // yields an empty string.
            return builder.ToString();
        }
    }
}
