// Stand-in for Loom, the main-thread dispatcher script: one Loom on its own GameObject, made on first use.
using UnityEngine;

public class Loom : MonoBehaviour
{
	private static Loom m_current = null;

	public static Loom Current
	{
		get
		{
			if (m_current == null)
			{
				m_current = new GameObject("Loom").AddComponent<Loom>();
			}
			return m_current;
		}
	}
}
