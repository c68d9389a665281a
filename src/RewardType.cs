/// <summary>
/// Kinds of reward RewardHelper applies; config files name them as text.
/// </summary>
public enum RewardType
{
	Item,
	Resource,
	BankedPrestige,
	TimeWarp
}
