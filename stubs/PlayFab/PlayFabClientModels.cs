// Stand-in for the PlayFab client SDK's request and result models (PlayFab.ClientModels), one file as in the SDK; only the members the game uses.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
	public class LoginWithCustomIDRequest
	{
		public string TitleId;
		public string CustomId;
		public bool? CreateAccount;
	}

	public class LoginWithKongregateRequest
	{
		public string TitleId;
		public string KongregateId;
		public string AuthTicket;
		public bool? CreateAccount;
	}

	public class LoginResult
	{
		public string PlayFabId;
		public bool NewlyCreated;
	}

	public class LinkKongregateAccountRequest
	{
		public string KongregateId;
		public string AuthTicket;
	}

	public class LinkKongregateAccountResult
	{
	}

	public class UnlinkCustomIDRequest
	{
		public string CustomId;
	}

	public class UnlinkCustomIDResult
	{
	}

	/// <summary>
	/// With no Keys list, this request matches the PlayFab SDK request sent with Keys left null,
	/// which asks the server for every title data key.
	/// </summary>
	public class GetTitleDataRequest
	{
	}

	public class GetTitleDataResult
	{
		public Dictionary<string, string> Data;
	}

	public class GetCloudScriptUrlRequest
	{
	}

	public class GetCloudScriptUrlResult
	{
		public string Url;
	}

	public class RunCloudScriptRequest
	{
		public string ActionId;
		public object Params;
	}

	public class RunCloudScriptResult
	{
		public string ResultsEncoded;
	}

	public class UserDataRecord
	{
		public string Value;
	}

	public class GetUserDataRequest
	{
	}

	public class GetUserDataResult
	{
		public Dictionary<string, UserDataRecord> Data;
		public uint DataVersion;
	}

	public class UpdateUserDataRequest
	{
		public Dictionary<string, string> Data;
	}

	public class UpdateUserDataResult
	{
		public uint DataVersion;
	}

	public class ValidateGooglePlayPurchaseRequest
	{
		public string CurrencyCode;
		public uint? PurchasePrice;
		public string ReceiptJson;
		public string Signature;
	}

	public class ValidateGooglePlayPurchaseResult
	{
	}
}
