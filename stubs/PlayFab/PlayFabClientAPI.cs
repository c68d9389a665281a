// Stand-in for the PlayFab client SDK's PlayFabClientAPI: each call is answered by the local server stand-in (PlayFabServer) on a later frame, through its result or error callback.
using System;
using PlayFab.ClientModels;

namespace PlayFab
{
	public static class PlayFabClientAPI
	{
		// the signed-in player; null when logged out
		private static string s_playFabId;

		public static bool IsClientLoggedIn()
		{
			return s_playFabId != null;
		}

		internal static void LogOut()
		{
			s_playFabId = null;
		}

		private static void Call<TResult>(Func<TResult> serverCall, Action<TResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp.Post(() =>
			{
				TResult result;
				try
				{
					if (!PlayFabServer.reachable)
					{
						throw new PlayFabServer.Refusal(PlayFabErrorCode.ConnectionError, "Cannot reach the server");
					}
					result = serverCall();
				}
				catch (PlayFabServer.Refusal refusal)
				{
					if (errorCallback != null)
					{
						errorCallback(refusal.error);
					}
					return;
				}
				if (resultCallback != null)
				{
					resultCallback(result);
				}
			});
		}

		private static string SignedInPlayer()
		{
			if (s_playFabId == null)
			{
				throw new PlayFabServer.Refusal(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
			}
			return s_playFabId;
		}

		private static LoginResult SignIn(LoginResult result)
		{
			s_playFabId = result.PlayFabId;
			return result;
		}

		public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Call(() => SignIn(PlayFabServer.LoginWithCustomId(request.CustomId, request.CreateAccount == true)), resultCallback, errorCallback);
		}

		public static void LoginWithKongregate(LoginWithKongregateRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Call(() => SignIn(PlayFabServer.LoginWithKongregate(request.KongregateId, request.AuthTicket, request.CreateAccount == true)), resultCallback, errorCallback);
		}

		public static void LinkKongregate(LinkKongregateAccountRequest request, Action<LinkKongregateAccountResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Call(() =>
			{
				PlayFabServer.LinkKongregate(SignedInPlayer(), request.KongregateId, request.AuthTicket);
				return new LinkKongregateAccountResult();
			}, resultCallback, errorCallback);
		}

		public static void UnlinkCustomID(UnlinkCustomIDRequest request, Action<UnlinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Call(() =>
			{
				PlayFabServer.UnlinkCustomId(SignedInPlayer(), request.CustomId);
				return new UnlinkCustomIDResult();
			}, resultCallback, errorCallback);
		}

		public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Call(() => new GetTitleDataResult { Data = PlayFabServer.GetTitleData() }, resultCallback, errorCallback);
		}

		public static void GetCloudScriptUrl(GetCloudScriptUrlRequest request, Action<GetCloudScriptUrlResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Call(() =>
			{
				SignedInPlayer();
				// This stub builds the URL from PlayFabServer.path, whereas the real API returns
				// the title's Cloud Script server address.
				return new GetCloudScriptUrlResult { Url = new Uri(PlayFabServer.path).AbsoluteUri };
			}, resultCallback, errorCallback);
		}

		public static void RunCloudScript(RunCloudScriptRequest request, Action<RunCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Call(() =>
			{
				SignedInPlayer();
				return new RunCloudScriptResult { ResultsEncoded = PlayFabServer.RunCloudScript(request.ActionId, request.Params) };
			}, resultCallback, errorCallback);
		}

		public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Call(() => PlayFabServer.GetUserData(SignedInPlayer()), resultCallback, errorCallback);
		}

		public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Call(() => PlayFabServer.UpdateUserData(SignedInPlayer(), request.Data), resultCallback, errorCallback);
		}

		public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Call(() =>
			{
				SignedInPlayer();
				// Only ReceiptJson is passed on, and Signature, CurrencyCode and PurchasePrice are
				// ignored, whereas the real service also checks the signature.
				PlayFabServer.ValidateGooglePlayPurchase(request.ReceiptJson);
				return new ValidateGooglePlayPurchaseResult();
			}, resultCallback, errorCallback);
		}
	}
}
