using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Device quality per platform and device model; DeviceQuality values are the engine's quality level
/// indices (Fastest, Good, Fantastic).
/// </summary>
public class QualitySettingsConfig
{
	public enum DeviceQuality
	{
		Low = 0,
		Medium = 3,
		High = 5
	}

	public DeviceQuality defaultQuality = DeviceQuality.High;
	/// <summary>
	/// Keyed by RuntimePlatform name, e.g. "Android".
	/// </summary>
	public Dictionary<string, DeviceQuality> platforms;
	/// <summary>
	/// Keyed by SystemInfo.deviceModel; wins over the platform entry.
	/// </summary>
	public Dictionary<string, DeviceQuality> deviceModels;

	public DeviceQuality GetCurrentDeviceQuality()
	{
		DeviceQuality quality = defaultQuality;
		if (platforms != null && platforms.ContainsKey(Application.platform.ToString()))
		{
			quality = platforms[Application.platform.ToString()];
		}
		if (deviceModels != null && SystemInfo.deviceModel != null && deviceModels.ContainsKey(SystemInfo.deviceModel))
		{
			quality = deviceModels[SystemInfo.deviceModel];
		}
		return quality;
	}
}
