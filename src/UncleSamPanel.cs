using UnityEngine;

/// <summary>
/// The mascot beside announcements and fancy dialogs; each state is an animator trigger of the same name.
/// </summary>
public class UncleSamPanel : MonoBehaviour
{
	[SerializeField] private Animator m_animator;

	public void ShowUncleSam(UncleSamState newState)
	{
		gameObject.SetActive(true);
		if (m_animator != null)
		{
			m_animator.SetTrigger(newState.ToString());
		}
	}
}
