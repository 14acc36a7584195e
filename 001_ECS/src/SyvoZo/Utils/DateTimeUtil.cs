using System;

namespace SyvoZo
{
    public static class DateTimeUtil
    {
        /// <summary>
        /// Seconds since 1970-01-01 UTC.
        /// </summary>
        public static string GetSecondTimeStamp()
        {
            // Whole seconds with the fraction dropped, so calls within the same second return the
            // same text.
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
        }
    }
}
