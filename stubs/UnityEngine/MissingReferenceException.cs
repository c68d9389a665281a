// Stand-in for Unity's MissingReferenceException (headless): thrown when a destroyed object is used.
using System;

namespace UnityEngine
{
	public class MissingReferenceException : Exception
	{
		public MissingReferenceException()
		{
		}

		public MissingReferenceException(string message) : base(message)
		{
		}
	}
}
