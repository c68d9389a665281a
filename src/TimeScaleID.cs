// Ids of the game time scales set through TimeScaleManager.
public static class TimeScaleID
{
	public const string ANNOUNCEMENT_PAUSE = "AnnouncementPause";
}
