/// <summary>
/// The player's settings, read from and written to UserModel.gameSettings; every change is saved
/// with the user.
/// </summary>
public class UserGameSettingsManager : MonoBehaviourSingleton<UserGameSettingsManager>
{
	// Until a user is loaded, settings are read from and written to these defaults.
	private GameSettingsModel m_defaultSettings = new GameSettingsModel();

	private GameSettingsModel settings
	{
		get
		{
			UserModel user = UserManager.instance.GetUser();
			return (user != null) ? user.gameSettings : m_defaultSettings;
		}
	}

	public int buyAmountIndex
	{
		get { return settings.buyAmountIndex; }
		set { settings.buyAmountIndex = value; SessionManager.instance.SaveUser(); }
	}

	public bool muteBGM
	{
		get { return settings.muteBGM; }
		set { settings.muteBGM = value; SessionManager.instance.SaveUser(); }
	}

	public bool muteSFX
	{
		get { return settings.muteSFX; }
		set { settings.muteSFX = value; SessionManager.instance.SaveUser(); }
	}

	public bool scientificNotation
	{
		get { return settings.scientificNotation; }
		set { settings.scientificNotation = value; SessionManager.instance.SaveUser(); }
	}
}
