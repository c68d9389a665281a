// Stand-in for the PlayFab client SDK's PlayFabSettings: the title id the client talks to.
namespace PlayFab
{
	public static class PlayFabSettings
	{
		public static string TitleId;
	}
}
