// Stand-in for the SimpleJSON library's JSONNode (a loosely typed JSON value), handing on to Newtonsoft's JToken.
using System;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
	public class JSONNode
	{
		// null for a key that is not there: such a node compares equal to null and reads as empty.
		private readonly JToken m_token;

		private JSONNode(JToken token)
		{
			m_token = token;
		}

		public static JSONNode Parse(string json)
		{
			return new JSONNode(JToken.Parse(json));
		}

		private bool isMissing
		{
			get { return m_token == null || m_token.Type == JTokenType.Null || m_token.Type == JTokenType.Undefined; }
		}

		public JSONNode this[string key]
		{
			get
			{
				JObject obj = m_token as JObject;
				return new JSONNode(obj != null ? obj[key] : null);
			}
		}

		private string Value
		{
			get
			{
				if (isMissing)
				{
					return null;
				}
				JValue value = m_token as JValue;
				if (value != null)
				{
					return Convert.ToString(value.Value, CultureInfo.InvariantCulture);
				}
				return m_token.ToString(Newtonsoft.Json.Formatting.None);
			}
		}

		public bool AsBool
		{
			get
			{
				string text = Value;
				bool result;
				if (bool.TryParse(text, out result))
				{
					return result;
				}
				// In this stub a number 0 or the text "0" reads as false, whereas SimpleJSON's
				// AsBool gives true for any non-empty text that is not "true" or "false".
				return !string.IsNullOrEmpty(text) && text != "0";
			}
		}

		public int AsInt
		{
			get { return (int)AsDouble; }
		}

		public float AsFloat
		{
			get { return (float)AsDouble; }
		}

		private double AsDouble
		{
			get
			{
				double result;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0.0;
			}
		}

		public override string ToString()
		{
			return Value;
		}

		public static implicit operator string(JSONNode node)
		{
			return ReferenceEquals(node, null) ? null : node.Value;
		}

		public static bool operator ==(JSONNode a, object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.isMissing;
			if (b == null)
			{
				return aNull;
			}
			JSONNode other = b as JSONNode;
			if (other != null && other.isMissing)
			{
				return aNull;
			}
			return !aNull && ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == obj;
		}

		public override int GetHashCode()
		{
			return m_token == null ? 0 : m_token.GetHashCode();
		}
	}
}
