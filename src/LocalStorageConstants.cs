// PlayerPrefs keys.
public static class LocalStorageConstants
{
	/// <summary>
	/// Each value is the stored key itself, so changing a string leaves data saved under the old
	/// key unread.
	/// </summary>
	public const string FPS_COUNTER = "FPSCounter";
	public const string RATINGS_HAS_RATED_POSITIVE = "RatingsHasRatedPositive";
	public const string RATINGS_IMPRESSION_COUNT = "RatingsImpressionCount";
	public const string RATINGS_LASTSEEN_TIMESTAMP = "RatingsLastSeenTimestamp";
}
