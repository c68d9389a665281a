using Alvedex;

/// <summary>
/// A change to a gameplay stat: an additive adds value; a multiplier multiplies by
/// value / GameManager.GetDefaultGameStatDenominator().
/// </summary>
public class GameplayStatModifier
{
	public string id;
	public BigInteger value;

	public GameplayStatModifier(string id, BigInteger value)
	{
		this.id = id;
		this.value = value;
	}
}
