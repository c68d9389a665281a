/*
 * Converts TimeManager's server clock, an integer count of seconds, into dates and signed offsets.
 */
using System;

namespace Alvedex
{
    public class TimeHelper
    {
        public static DateTime GetServerDateTime()
        {
            DateTime serverDateTime = TimeUtil.GetUnixDateTime();
            serverDateTime = serverDateTime.AddSeconds(MonoBehaviourSingleton<TimeManager>.instance.serverTime);
            return serverDateTime;
        }

        public static int GetTimeElapsedSinceEvent(int eventTime)
        {
            // Positive after the event, negative while eventTime is still ahead.
            return MonoBehaviourSingleton<TimeManager>.instance.serverTime - eventTime;
        }

        public static int GetTimeRemainingUntilEvent(int eventTime)
        {
            return eventTime - MonoBehaviourSingleton<TimeManager>.instance.serverTime;
        }

        public static long GetTimeSinceGameStart()
        {
            long startTime = MonoBehaviourSingleton<TimeManager>.instance.startTime;
            // Dividing Ticks by TicksPerMillisecond (10,000) gives milliseconds on the DateTime
            // tick scale; startTime must be stored on that same scale.
            long elapsedTime = (DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond) - startTime;
            return elapsedTime;
        }
    }
}
