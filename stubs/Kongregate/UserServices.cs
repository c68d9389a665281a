// Stand-in for the Kongregate SDK's user Services: a guest until the Kongregate window signs in; the account is kept in <persistentDataPath>/kongregate_account.json like the SDK's own session.
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Kongregate.Api
{
	public class UserServices
	{
		// The account the Kongregate window signs in; a test may change it.
		public static long windowUserId = 1001;
		public static string windowUsername = "stand_in_player";

		private class Account
		{
			public long userId;
			public string username;
			public string authToken;
		}

		private Account m_account;

		private static string file
		{
			get { return Path.Combine(Application.persistentDataPath, "kongregate_account.json"); }
		}

		internal UserServices()
		{
			m_account = File.Exists(file) ? JsonConvert.DeserializeObject<Account>(File.ReadAllText(file)) : new Account();
		}

		internal void SignIn(long userId, string username)
		{
			m_account = new Account { userId = userId, username = username, authToken = "auth-" + userId };
			File.WriteAllText(file, JsonConvert.SerializeObject(m_account));
		}

		public bool IsGuest()
		{
			return m_account.userId == 0;
		}

		public long GetUserId()
		{
			return m_account.userId;
		}

		public string GetGameAuthToken()
		{
			return m_account.authToken ?? string.Empty;
		}

		public string GetUsername()
		{
			return IsGuest() ? "Guest" : m_account.username;
		}
	}
}
