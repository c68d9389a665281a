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
				case JsonToken.Undefined:
					return null;
				case JsonToken.Integer:
					if (reader.Value is System.Numerics.BigInteger)
					{
						return new BigInteger((System.Numerics.BigInteger)reader.Value);
					}
					return new BigInteger(Convert.ToInt64(reader.Value, CultureInfo.InvariantCulture));
				case JsonToken.Float:
					return new BigInteger(new System.Numerics.BigInteger(Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture)));
				case JsonToken.String:
					string text = (string)reader.Value;
					double number;
					if (text.IndexOfAny(new char[] { '.', 'e', 'E' }) >= 0 && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
					{
						return new BigInteger(new System.Numerics.BigInteger(number));
					}
					return new BigInteger(text);
				default:
					throw new JsonSerializationException("Unexpected token " + reader.TokenType + " for a BigInteger.");
			}
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (value == null)
			{
				writer.WriteNull();
				return;
			}
			writer.WriteValue(value.ToString());
		}
	}
}
