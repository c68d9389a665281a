// Stand-in for the PlayFab client SDK's PlayFabError: what a refused call reports.
namespace PlayFab
{
	public class PlayFabError
	{
		public PlayFabErrorCode Error;
		public string ErrorMessage;
		public int HttpCode;
		public string HttpStatus;
	}
}
