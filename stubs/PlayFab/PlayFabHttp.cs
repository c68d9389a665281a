// Stand-in for the PlayFab client SDK's request pump (PlayFabHttp): answers reach their callbacks on a later frame of the player loop, as the SDK's do (through the shared NextFramePump).
namespace PlayFab
{
	public class PlayFabHttp : NextFramePump<PlayFabHttp>
	{
		// The player is shut down: the client's session ends with it, and the server's clock keeps the time it reached.
		protected override void Shutdown()
		{
			PlayFabClientAPI.LogOut();
			PlayFabServer.EndSession();
		}
	}
}
