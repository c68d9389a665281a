/// <summary>
/// Called by UltraLoadManager.LaunchApplication once the launch is recorded and the language chosen.
/// </summary>
public delegate void UltraLoadManagerApplicationCallback();
