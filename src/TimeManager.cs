/*
 * Keeps per-frame copies of Unity's frame timing in a singleton and tracks an estimated server
 * time. The server time is stored together with the device time at which it was set. Reading it
 * adds the device time elapsed since then.
 */
using UnityEngine;
using Alvedex;

public class TimeManager : MonoBehaviourSingleton<TimeManager>
{
	public long startTime
	{
		get;
		private set;
	}

	public int frameCount
	{
		get;
		private set;
	}

	public float realtimeSinceStartup
	{
		get;
		private set;
	}

	public float deltaTime
	{
		get;
		private set;
	}

	private int m_deviceTimeWhenServerTimeWasSet;
	private int m_serverTime;
	public int serverTime
	{
		get
		{
			int time = 0;
			// A stored value of zero or less counts as unset, so the getter returns 0. For
			// example, setting 1000 at device time 50 and reading at device time 60 gives 1010.
			if ( m_serverTime > 0 )
			{
				int deviceTimeSinceServerTimeWasSet = TimeUtil.GetDeviceTime() - m_deviceTimeWhenServerTimeWasSet;
				time = m_serverTime + deviceTimeSinceServerTimeWasSet;
			}
			else
			{
				Debug.LogError("Server time has not been set yet.");
			}
			
			return time;
		}
		set
		{
			m_serverTime = value;
			m_deviceTimeWhenServerTimeWasSet = TimeUtil.GetDeviceTime();

			if ( !PlatformUtil.isEditor )
			{
				Debug.Log( "serverTime.set " + value );
			}
		}
	}

	void Awake()
	{
		// These are milliseconds since DateTime's year-1 epoch, not the Unix epoch.
		startTime = System.DateTime.UtcNow.Ticks / System.TimeSpan.TicksPerMillisecond;
	}

	void Update()
	{
		frameCount = Time.frameCount;
		deltaTime = Time.deltaTime;
		realtimeSinceStartup = Time.realtimeSinceStartup;
	}

	public void SetDirty(){}
}
