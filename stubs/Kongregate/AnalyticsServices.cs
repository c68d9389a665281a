// Stand-in for the Kongregate SDK's Analytics services: events, purchases and user properties are recorded in static lists (since the last Player.Shutdown) that a run or test can read.
using System;
using System.Collections.Generic;

namespace Kongregate.Api.Analytics
{
	public class AnalyticsServices
	{
		// event name and fields, with the common props added as the SDK adds them
		public static readonly List<(string name, Dictionary<string, object> fields)> events = new List<(string, Dictionary<string, object>)>();
		// "start" with the product id, or "finish" with the result, and the fields
		public static readonly List<(string step, string value, Dictionary<string, object> fields)> purchases = new List<(string, string, Dictionary<string, object>)>();
		public static readonly Dictionary<string, object> userProperties = new Dictionary<string, object>();

		private Func<Dictionary<string, object>> m_commonPropsCallback;

		internal static void Clear()
		{
			events.Clear();
			purchases.Clear();
			userProperties.Clear();
		}

		public void AddEvent(string name, Dictionary<string, object> data)
		{
			Dictionary<string, object> fields = data != null ? new Dictionary<string, object>(data) : new Dictionary<string, object>();
			if (m_commonPropsCallback != null)
			{
				foreach (KeyValuePair<string, object> prop in m_commonPropsCallback())
				{
					if (!fields.ContainsKey(prop.Key))
					{
						fields.Add(prop.Key, prop.Value);
					}
				}
			}
			events.Add((name, fields));
		}

		public void StartPurchase(string productId, int quantity, Dictionary<string, object> data)
		{
			purchases.Add(("start", productId, data));
		}

		public void FinishPurchase(string result, string purchaseData, Dictionary<string, object> data, string signature = null)
		{
			purchases.Add(("finish", result, data));
		}

		public void SetCommonPropsCallback(Func<Dictionary<string, object>> callback)
		{
			m_commonPropsCallback = callback;
		}

		public void SetSwrveButtonListener(string objectName, string methodName)
		{
		}

		public void GameUserUpdate(Dictionary<string, object> props)
		{
			foreach (KeyValuePair<string, object> prop in props)
			{
				userProperties[prop.Key] = prop.Value;
			}
		}
	}
}
