public class KongregateConfig
{
	public string loginBonusItemName;
	/// <summary>
	/// Seconds after the user's createdAt before the login bonus red dot shows; 0 or less disables it.
	/// </summary>
	public int loginBonusRedDotPostCreatedAtPeriod;
}
