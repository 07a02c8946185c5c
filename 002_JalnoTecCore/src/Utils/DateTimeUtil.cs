/*
 * Checks whether a date lies within DayThreshold whole days of the local current time, in either
 * direction.
 */
using System;

namespace JalnoTec.Core.Utils
{
    public class DateTimeUtil
    {
        /// <summary>
        /// Static and mutable, so changing it affects every later check.
        /// </summary>
        public static int DayThreshold = 180;

        public static bool IsWithinDateThreshold(DateTime dateToCheck)
        {
            TimeSpan ts = DateTime.Now - dateToCheck;
            // Abs lets past and future dates pass alike; Days counts whole days only, so 180 days
            // and 23 hours still counts as 180 and passes.
            int daysBetween = Math.Abs(ts.Days);
            return daysBetween <= DayThreshold;
        }

        public static bool IsWithinDateThreshold(long timestamp)
        {
            // The long is read as DateTime ticks (100 ns units since year 1), not as Unix seconds
            // or milliseconds.
            return IsWithinDateThreshold(new DateTime(timestamp));
        }
    }
}
