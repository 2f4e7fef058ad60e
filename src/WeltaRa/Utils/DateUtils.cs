using System;

namespace WeltaRa.Utils
{
    /// <summary>
    /// Java-style times: milliseconds since 1970-01-01 UTC, as the site stores them.
    /// </summary>
    public class DateUtils
    {
        private static readonly DateTime JavaEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long CurrentTimeMillis()
        {
            return (long)(DateTime.UtcNow - JavaEpoch).TotalMilliseconds;
        }

        /// <summary>
        /// Converts Java milliseconds to a local DateTime.
        /// </summary>
        public static DateTime GetDotNetDateTime(long javaMillis)
        {
            return JavaEpoch.AddMilliseconds(javaMillis).ToLocalTime();
        }

        /// <summary>
        /// The current local time as readable text, written beside the millisecond timestamps for
        /// debugging.
        /// </summary>
        public static string CurrentDateDebug4Java()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
        }
    }
}
