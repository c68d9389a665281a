using System;
using Alvedex;

// Powers and roots for BigInteger.
public static class MathBigInteger
{
	// baseValue^exponent, computed in floating point and truncated to a whole number.
	public static BigInteger Pow(float baseValue, int exponent)
	{
		return new BigInteger(new System.Numerics.BigInteger(Math.Pow(baseValue, exponent)));
	}

	public static BigInteger Pow(BigInteger value, int exponent)
	{
		return new BigInteger(System.Numerics.BigInteger.Pow(value.value, exponent));
	}

	// Floor of the square root (0 for zero or negative values).
	public static BigInteger Sqrt(BigInteger value)
	{
		System.Numerics.BigInteger n = value.value;
		if (n.Sign <= 0)
		{
			return new BigInteger(0);
		}
		// Newton's method from a guess above the root falls to the floor of the root.
		System.Numerics.BigInteger x = System.Numerics.BigInteger.One << (int)((n.GetBitLength() + 1) / 2);
		while (true)
		{
			System.Numerics.BigInteger next = (x + n / x) >> 1;
			if (next >= x)
			{
				break;
			}
			x = next;
		}
		return new BigInteger(x);
	}
}
