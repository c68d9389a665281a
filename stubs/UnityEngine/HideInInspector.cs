// Stand-in for Unity's HideInInspector attribute (headless): no effect (the field stays serialized).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}
}
