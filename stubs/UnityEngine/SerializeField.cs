// Stand-in for Unity's SerializeField attribute (headless): marks a private field as serialized (wired by data/prefabs.json or given a placeholder).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
