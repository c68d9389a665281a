using UnityEngine;

/// <summary>
/// Base of the game's managers. instance is the live component of type T; when there is none it is created on a new
/// GameObject named after the type, kept across scene loads (DontDestroyOnLoad).
/// </summary>
public abstract class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T m_instance;

	public static T instance
	{
		get
		{
			if(m_instance == null)
			{
				m_instance = FindObjectOfType<T>();
				if(m_instance == null)
				{
					GameObject go = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(go);
					m_instance = go.AddComponent<T>();
				}
			}
			return m_instance;
		}
	}
}
