// Stand-in for the PlayFab SDK's test helper PlayFab.UUnit.UUnitAssert.
using System;

namespace PlayFab.UUnit
{
	public static class UUnitAssert
	{
		public static void NotNull(object value, string message)
		{
			if (value == null)
			{
				throw new Exception(message ?? "Expected a value, got null.");
			}
		}
	}
}
