using System;

namespace Util
{
    public static class TimeTransfer
    {
        /// <summary>
        /// Seconds of play time as hours, minutes and seconds, e.g. 3725 gives 01:02:05.
        /// </summary>
        public static string TimeFormat(double seconds)
        {
            var time = TimeSpan.FromSeconds(seconds);
            return $"{(int)time.TotalHours:00}:{time.Minutes:00}:{time.Seconds:00}";
        }
    }
}
