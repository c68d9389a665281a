using System;
using System.Text;

// Device clock and duration text.
public static class TimeUtil
{
	private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	// The Unix epoch (1970-01-01 00:00:00 UTC).
	public static DateTime GetUnixDateTime()
	{
		return UNIX_EPOCH;
	}

	private static double s_deviceTimeAtStartup = -1;
	private static float s_lastRealtimeSinceStartup;

	// The device clock in Unix seconds: the clock read when the player started, advanced by the
	// player's own clock (Time.realtimeSinceStartup), so it moves with the frames the player runs.
	public static int GetDeviceTime()
	{
		float realtime = UnityEngine.Time.realtimeSinceStartup;
		if (s_deviceTimeAtStartup < 0 || realtime < s_lastRealtimeSinceStartup)
		{
			s_deviceTimeAtStartup = (DateTime.UtcNow - UNIX_EPOCH).TotalSeconds - realtime;
		}
		s_lastRealtimeSinceStartup = realtime;
		return (int)(s_deviceTimeAtStartup + realtime);
	}

	// Duration text. Clock form: "5:07", "1:05:07", "2d 1:05:07". Short form: the largest
	// maxUnits non-empty units of days, hours, minutes, seconds, e.g. "1h 5m" for maxUnits 2.
	public static string FormatTime(int seconds, int maxUnits = 4, bool shortForm = false)
	{
		if (seconds < 0)
		{
			seconds = 0;
		}
		int days = seconds / 86400;
		int hours = seconds / 3600 % 24;
		int minutes = seconds / 60 % 60;
		int secs = seconds % 60;

		if (!shortForm)
		{
			string clock = hours > 0 || days > 0 ? hours + ":" + minutes.ToString("00") + ":" + secs.ToString("00") : minutes + ":" + secs.ToString("00");
			return days > 0 ? days + "d " + clock : clock;
		}

		int[] values = { days, hours, minutes, secs };
		string[] units = { "d", "h", "m", "s" };
		StringBuilder text = new StringBuilder();
		int shown = 0;
		for (int i = 0; i < values.Length && shown < maxUnits; i++)
		{
			// Start at the first non-zero unit; after that, count every unit but skip zeros.
			if (shown == 0 && values[i] == 0)
			{
				continue;
			}
			shown++;
			if (values[i] == 0)
			{
				continue;
			}
			if (text.Length > 0)
			{
				text.Append(' ');
			}
			text.Append(values[i]).Append(units[i]);
		}
		return text.Length > 0 ? text.ToString() : "0s";
	}
}
