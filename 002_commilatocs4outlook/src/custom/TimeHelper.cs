using System;
using System.Globalization;

namespace com.milato.cs4outlook.custom
{
    /// <summary>
    /// Unix time stamps (seconds since 1970-01-01 UTC, shown in local time) and the shift of a
    /// local date into the time zone of the server.
    /// </summary>
    public static class TimeHelper
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime UnixTimeToDateTime(long unixTime)
        {
            return UnixEpoch.AddSeconds(unixTime).ToLocalTime();
        }

        public static long ConvertToUnixTime(DateTime dateTime)
        {
            return (long)(dateTime.ToUniversalTime() - UnixEpoch).TotalSeconds;
        }

        /// <summary>
        /// Moves <paramref name="date"/> by the difference between the server's time and the local
        /// time at <paramref name="clientNow"/>. The server gives its zone as an offset from UTC
        /// ("+HH:mm" or "-HH:mm"); an empty or unreadable offset leaves the date as it is.
        /// </summary>
        public static DateTime CalculateTimeDifferenceOfServerAndClient(DateTime date, string serverTimeZone, DateTime clientNow)
        {
            if (string.IsNullOrWhiteSpace(serverTimeZone)) return date;
            var text = serverTimeZone.Trim();
            var negative = text.StartsWith("-");
            if (!TimeSpan.TryParseExact(text.TrimStart('+', '-'), @"hh\:mm", CultureInfo.InvariantCulture, out var serverOffset))
                return date;
            if (negative) serverOffset = serverOffset.Negate();
            var clientOffset = TimeZoneInfo.Local.GetUtcOffset(clientNow);
            return date + (serverOffset - clientOffset);
        }
    }
}
