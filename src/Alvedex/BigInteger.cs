/*
 * Wraps System.Numerics.BigInteger in an immutable reference type: every operator builds a new
 * instance and never changes an operand. Arithmetic and ordering go through Of, so a null operand
 * counts as zero there, while == and Equals keep null apart from zero. The JsonConverter attribute
 * makes Newtonsoft.Json use BigIntegerJsonConverter wherever this type appears, so fields of this
 * type need no setup of their own.
 */
using System.Globalization;
using Newtonsoft.Json;

namespace Alvedex
{
	// A whole number of any size. A reference type: null means "no value" to the callers.
	// Loads from JSON as a number or a string and saves as a string.
	[JsonConverter(typeof(BigIntegerJsonConverter))]
	public class BigInteger
	{
		private readonly System.Numerics.BigInteger m_value;

		public BigInteger()
		{
			m_value = System.Numerics.BigInteger.Zero;
		}

		public BigInteger(int value)
		{
			m_value = value;
		}

		public BigInteger(long value)
		{
			m_value = value;
		}

		public BigInteger(string value)
		{
			// Null or empty text gives zero. Other text is trimmed and may hold only an optional
			// leading sign and digits in the invariant culture, so "1,000", "1e3" or "12.5" throw
			// a FormatException.
			m_value = string.IsNullOrEmpty(value) ? System.Numerics.BigInteger.Zero : System.Numerics.BigInteger.Parse(value.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
		}

		public BigInteger(System.Numerics.BigInteger value)
		{
			m_value = value;
		}

		public System.Numerics.BigInteger value
		{
			get { return m_value; }
		}

		public bool IsZero
		{
			get { return m_value.IsZero; }
		}

		public bool IsNegative
		{
			get { return m_value.Sign < 0; }
		}

		public BigInteger Clone()
		{
			return new BigInteger(m_value);
		}

		public static int ToInt32(BigInteger value)
		{
			// The explicit cast throws an OverflowException outside the int range, and a null
			// argument gives 0.
			return (int)Of(value);
		}

		public override string ToString()
		{
			return m_value.ToString(CultureInfo.InvariantCulture);
		}

		// null counts as zero in arithmetic and ordering.
		private static System.Numerics.BigInteger Of(BigInteger value)
		{
			return ReferenceEquals(value, null) ? System.Numerics.BigInteger.Zero : value.m_value;
		}

		public static implicit operator BigInteger(int value)
		{
			return new BigInteger(value);
		}

		public static BigInteger operator +(BigInteger a, BigInteger b)
		{
			return new BigInteger(Of(a) + Of(b));
		}

		public static BigInteger operator -(BigInteger a, BigInteger b)
		{
			return new BigInteger(Of(a) - Of(b));
		}

		public static BigInteger operator *(BigInteger a, BigInteger b)
		{
			return new BigInteger(Of(a) * Of(b));
		}

		public static BigInteger operator /(BigInteger a, BigInteger b)
		{
			// Division truncates toward zero, so -7 / 2 gives -3. A zero or null divisor throws a
			// DivideByZeroException.
			return new BigInteger(Of(a) / Of(b));
		}

		public static BigInteger operator -(BigInteger a)
		{
			return new BigInteger(-Of(a));
		}

		public static bool operator ==(BigInteger a, BigInteger b)
		{
			// Equality does not map null to zero the way the arithmetic does: null == 0 is false,
			// yet null < 1 and null >= 0 are both true.
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
			{
				return ReferenceEquals(a, null) && ReferenceEquals(b, null);
			}
			return a.m_value == b.m_value;
		}

		public static bool operator !=(BigInteger a, BigInteger b)
		{
			return !(a == b);
		}

		public static bool operator >(BigInteger a, BigInteger b)
		{
			return Of(a) > Of(b);
		}

		public static bool operator >=(BigInteger a, BigInteger b)
		{
			return Of(a) >= Of(b);
		}

		public static bool operator <(BigInteger a, BigInteger b)
		{
			return Of(a) < Of(b);
		}

		public static bool operator <=(BigInteger a, BigInteger b)
		{
			return Of(a) <= Of(b);
		}

		public override bool Equals(object obj)
		{
			return this == (obj as BigInteger);
		}

		public override int GetHashCode()
		{
			return m_value.GetHashCode();
		}
	}
}
