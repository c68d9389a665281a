// Stand-in for the game's PlayFab server: accounts (by custom id or Kongregate id), user data with a data version, title data, the server clock and the cloud scripts the game runs, kept in JSON files under GAME_SERVER_PATH (default <persistentDataPath>/server).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using PlayFab.ClientModels;

namespace PlayFab
{
	public static class PlayFabServer
	{
		public class Refusal : Exception
		{
			public readonly PlayFabError error;

			public Refusal(PlayFabErrorCode code, string message) : base(message)
			{
				bool unauthorized = code == PlayFabErrorCode.NotAuthenticated;
				error = new PlayFabError { Error = code, ErrorMessage = message, HttpCode = unauthorized ? 401 : 400, HttpStatus = unauthorized ? "Unauthorized" : "BadRequest" };
			}
		}

		private class Account
		{
			public List<string> customIds = new List<string>();
			public string kongregateId;
			public uint dataVersion;
			public Dictionary<string, UserDataRecord> data = new Dictionary<string, UserDataRecord>();
		}

		// Seconds the server clock runs ahead of its own clock; a test may set it.
		public static int clockOffsetSeconds = 0;

		// The server's own clock at the player's realtimeSinceStartup 0 (below 0: not yet read this session), and its file.
		private static double s_clockAtStartup = -1;
		private static string s_clockFile;

		// False: every call fails with ConnectionError, as when the server cannot be reached; a test may set it.
		public static bool reachable = true;

		// Store product identifiers a test has paid for; each pays for one provision. Nothing else pays.
		public static readonly List<string> paidProductIds = new List<string>();

		public static int serverTime
		{
			get { return (int)Clock() + clockOffsetSeconds; }
		}

		// A session's clock starts (at realtimeSinceStartup 0) from the later of the real UTC clock, taken back to the
		// session's start, and the time the last session ended on (clock.json, with its fraction); it then runs with the
		// player's simulated clock, so it never runs back across starts.
		private static double Clock()
		{
			if (s_clockAtStartup < 0)
			{
				s_clockFile = Path.Combine(path, "clock.json");
				s_clockAtStartup = Math.Max(Read("clock.json", 0.0), DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0 - Time.realtimeSinceStartup);
			}
			return s_clockAtStartup + Time.realtimeSinceStartup;
		}

		// The player's session ends: the clock keeps the time it reached for the next start.
		internal static void EndSession()
		{
			double now = Clock();
			File.WriteAllText(s_clockFile, JsonConvert.SerializeObject(now));
			s_clockAtStartup = -1;
		}

		public static string path
		{
			get
			{
				string folder = Environment.GetEnvironmentVariable("GAME_SERVER_PATH");
				folder = Path.GetFullPath(string.IsNullOrEmpty(folder) ? Path.Combine(Application.persistentDataPath, "server") : folder);
				Directory.CreateDirectory(folder);
				return folder;
			}
		}

		// <path>/<name>, else the server's shipped state data/server/<name> (the Kreds catalog), else the fallback
		private static T Read<T>(string name, T fallback)
		{
			string file = Path.Combine(path, name);
			file = File.Exists(file) ? file : Path.Combine(DataFolder.path, "server", name);
			return File.Exists(file) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(file)) : fallback;
		}

		private static void Write(string name, object value)
		{
			File.WriteAllText(Path.Combine(path, name), JsonConvert.SerializeObject(value, Formatting.Indented));
		}

		private static LoginResult Login(Func<Account, bool> match, bool createAccount, Action<Account> setUp)
		{
			Dictionary<string, Account> accounts = Read("accounts.json", new Dictionary<string, Account>());
			foreach (KeyValuePair<string, Account> account in accounts)
			{
				if (match(account.Value))
				{
					return new LoginResult { PlayFabId = account.Key, NewlyCreated = false };
				}
			}
			if (!createAccount)
			{
				throw new Refusal(PlayFabErrorCode.AccountNotFound, "User not found");
			}
			Account created = new Account();
			setUp(created);
			string playFabId = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
			accounts[playFabId] = created;
			Write("accounts.json", accounts);
			return new LoginResult { PlayFabId = playFabId, NewlyCreated = true };
		}

		public static LoginResult LoginWithCustomId(string customId, bool createAccount)
		{
			if (string.IsNullOrEmpty(customId))
			{
				throw new Refusal(PlayFabErrorCode.InvalidParams, "CustomId is required");
			}
			return Login(account => account.customIds.Contains(customId), createAccount, account => account.customIds.Add(customId));
		}

		public static LoginResult LoginWithKongregate(string kongregateId, string authTicket, bool createAccount)
		{
			if (string.IsNullOrEmpty(kongregateId) || string.IsNullOrEmpty(authTicket))
			{
				throw new Refusal(PlayFabErrorCode.InvalidParams, "KongregateId and AuthTicket are required");
			}
			return Login(account => account.kongregateId == kongregateId, createAccount, account => account.kongregateId = kongregateId);
		}

		private static Account Find(Dictionary<string, Account> accounts, string playFabId)
		{
			Account account;
			if (!accounts.TryGetValue(playFabId, out account))
			{
				throw new Refusal(PlayFabErrorCode.AccountNotFound, "User not found");
			}
			return account;
		}

		private static void Change(string playFabId, Action<Dictionary<string, Account>, Account> change)
		{
			Dictionary<string, Account> accounts = Read("accounts.json", new Dictionary<string, Account>());
			change(accounts, Find(accounts, playFabId));
			Write("accounts.json", accounts);
		}

		public static void LinkKongregate(string playFabId, string kongregateId, string authTicket)
		{
			if (string.IsNullOrEmpty(kongregateId) || string.IsNullOrEmpty(authTicket))
			{
				throw new Refusal(PlayFabErrorCode.InvalidParams, "KongregateId and AuthTicket are required");
			}
			Change(playFabId, (accounts, account) =>
			{
				foreach (KeyValuePair<string, Account> other in accounts)
				{
					if (other.Key != playFabId && other.Value.kongregateId == kongregateId)
					{
						throw new Refusal(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "This Kongregate account is linked to another player");
					}
				}
				if (account.kongregateId != null && account.kongregateId != kongregateId)
				{
					throw new Refusal(PlayFabErrorCode.AccountAlreadyLinked, "This player is linked to another Kongregate account");
				}
				account.kongregateId = kongregateId;
			});
		}

		public static void UnlinkCustomId(string playFabId, string customId)
		{
			Change(playFabId, (accounts, account) => account.customIds.Remove(customId));
		}

		public static GetUserDataResult GetUserData(string playFabId)
		{
			Account account = Find(Read("accounts.json", new Dictionary<string, Account>()), playFabId);
			return new GetUserDataResult { Data = account.data, DataVersion = account.dataVersion };
		}

		// A null value removes its key.
		public static UpdateUserDataResult UpdateUserData(string playFabId, Dictionary<string, string> data)
		{
			UpdateUserDataResult result = null;
			Change(playFabId, (accounts, account) =>
			{
				foreach (KeyValuePair<string, string> entry in data ?? new Dictionary<string, string>())
				{
					if (entry.Value == null)
					{
						account.data.Remove(entry.Key);
					}
					else
					{
						account.data[entry.Key] = new UserDataRecord { Value = entry.Value };
					}
				}
				account.dataVersion++;
				result = new UpdateUserDataResult { DataVersion = account.dataVersion };
			});
			return result;
		}

		public static Dictionary<string, string> GetTitleData()
		{
			return Read("title_data.json", new Dictionary<string, string>());
		}

		// Returns the script's answer as JSON.
		public static string RunCloudScript(string actionId, object parameters)
		{
			Dictionary<string, object> values = parameters as Dictionary<string, object> ?? new Dictionary<string, object>();
			switch (actionId)
			{
				case "getServerTime":
					return JsonConvert.SerializeObject(new Dictionary<string, object> { { "serverTime", serverTime } });
				case "getWebProducts":
				case "getUnusedWebProducts":
					// Unused products are the paid ones not yet provisioned.
					JArray items = new JArray();
					foreach (JObject product in Read("web_products.json", new JArray()))
					{
						if (actionId == "getWebProducts" || paidProductIds.Contains((string)product["identifier"]))
						{
							items.Add(product);
						}
					}
					return new JObject { { "items", items } }.ToString();
				case "provisionRewards":
					foreach (object value in values.Values)
					{
						if (value != null && paidProductIds.Remove(value.ToString()))
						{
							return "{}";
						}
					}
					throw new Refusal(PlayFabErrorCode.InvalidReceipt, "UNPAID");
				default:
					throw new Refusal(PlayFabErrorCode.CloudScriptNotFound, "No cloud script " + actionId);
			}
		}

		public static void ValidateGooglePlayPurchase(string receiptJson)
		{
			string productId = null;
			try
			{
				productId = (string)JObject.Parse(receiptJson ?? "{}")["productId"];
			}
			catch (JsonException)
			{
			}
			if (productId == null || !paidProductIds.Remove(productId))
			{
				throw new Refusal(PlayFabErrorCode.InvalidReceipt, "UNPAID");
			}
		}
	}
}
