/// <summary>
/// The player's settings, saved with the user.
/// </summary>
public class GameSettingsModel
{
	public int buyAmountIndex;
	public bool muteBGM;
	public bool muteSFX;
	public bool scientificNotation;
}
