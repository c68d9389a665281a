using Alvedex;

/// <summary>
/// One saved stat in its scopes: all-time, this game (since the last retirement), this life
/// (since the last reincarnation) and the all-time maximum of a single game.
/// </summary>
public class SavedStatModel
{
	public BigInteger all = new BigInteger(0);
	public BigInteger game = new BigInteger(0);
	public BigInteger life = new BigInteger(0);
	public BigInteger allMax = new BigInteger(0);

	public void Modify(BigInteger delta)
	{
		all = all + delta;
		game = game + delta;
		life = life + delta;
		if (game > allMax)
		{
			allMax = game.Clone();
		}
	}

	/// <summary>
	/// Starts a new game: the game scope goes back to zero, the lifetime scopes stay.
	/// </summary>
	public void ResetGameStats()
	{
		game = new BigInteger(0);
	}
}
