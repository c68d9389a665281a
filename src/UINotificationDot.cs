using UnityEngine;

/// <summary>
/// A red dot re-evaluated once per interval while the game is ready, or at once by ForceProcess.
/// Subclasses say when it is lit; the dot object should be a child, so hiding it never stops this
/// component.
/// </summary>
public abstract class UINotificationDot : MonoBehaviour
{
	private const float PROCESS_INTERVAL = 1f;

	[SerializeField] private GameObject dot;

	private float m_processTimer = PROCESS_INTERVAL;

	private void Update()
	{
		if (GameManager.IsReady())
		{
			m_processTimer += Time.deltaTime;
			if (m_processTimer >= PROCESS_INTERVAL)
			{
				ForceProcess();
			}
		}
	}

	public void ForceProcess()
	{
		m_processTimer = 0f;
		if (dot != null)
		{
			dot.SetActive(IsLit());
		}
	}

	protected abstract bool IsLit();
}
