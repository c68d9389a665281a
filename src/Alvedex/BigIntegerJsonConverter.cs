/*
 * Converts Alvedex.BigInteger for Newtonsoft.Json. Reading accepts a null, integer or string token
 * and rebuilds the value from its invariant-culture text, and writing always emits the decimal
 * text as a JSON string.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace Alvedex
{
	// Reads a BigInteger from a JSON number or string, writes it as a string.
	public class BigIntegerJsonConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(BigInteger);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			switch (reader.TokenType)
			{
				case JsonToken.Null:
					return null;
				case JsonToken.Integer:
				case JsonToken.String:
					// An empty string token becomes zero through the string constructor. A float
					// token such as 1.5 falls to the default branch and throws.
					return new BigInteger(Convert.ToString(reader.Value, CultureInfo.InvariantCulture));
				default:
					throw new JsonSerializationException("Unexpected token " + reader.TokenType + " for a BigInteger.");
			}
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			writer.WriteValue(value.ToString());
		}
	}
}
