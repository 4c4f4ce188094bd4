using System;

public static class DateTimeExtension
{
    public static DateTime Now
    {
        get { return DateTime.Now; }
    }

    /// <summary>
    /// Milliseconds since the Unix epoch.
    /// </summary>
    public static long HighAccuracyTimestamp(this DateTime time)
    {
        return new DateTimeOffset(time).ToUnixTimeMilliseconds();
    }

    /// <summary>
    /// Local time of a millisecond Unix timestamp.
    /// </summary>
    public static DateTime ConvertFromTimestamp(this long timestamp)
    {
        return DateTimeOffset.FromUnixTimeMilliseconds(timestamp).LocalDateTime;
    }
}
