// Stand-in for the PlayFab client SDK's PlayFabErrorCode: the codes the server stand-in answers with.
namespace PlayFab
{
	public enum PlayFabErrorCode
	{
		ConnectionError = 2,
		InvalidParams = 1000,
		AccountNotFound = 1001,
		AccountAlreadyLinked = 1011,
		LinkedAccountAlreadyClaimed = 1012,
		InvalidReceipt = 1046,
		NotAuthenticated = 1074,
		ServiceUnavailable = 1123,
		CloudScriptNotFound = 1124,
	}
}
