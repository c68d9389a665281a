using UnityEngine;

/// <summary>
/// The bottom tab bar of the main screen; each toggle enables or disables one tab and its page.
/// </summary>
public class NavigationPanel : MonoBehaviour
{
	// in the order of the DialogGrid's pages: a tab's index is its sibling index
	[SerializeField] private NavigationGridItem m_candidateNav;
	[SerializeField] private NavigationGridItem m_lobbiesNav;
	[SerializeField] private NavigationGridItem m_upgradesNav;
	[SerializeField] private NavigationGridItem m_shopNav;
	[SerializeField] private NavigationGridItem m_moreNav;

	public static NavigationPanel instance { get; private set; }

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public void ToggleShopNav(bool interactable)
	{
		Toggle(m_shopNav, interactable);
	}

	public void ToggleLobbiesNav(bool interactable)
	{
		Toggle(m_lobbiesNav, interactable);
	}

	public void ToggleCandidateNav(bool interactable)
	{
		Toggle(m_candidateNav, interactable);
	}

	public void ToggleUpgradesNav(bool interactable)
	{
		Toggle(m_upgradesNav, interactable);
	}

	public void ToggleMoreNav(bool interactable)
	{
		Toggle(m_moreNav, interactable);
	}

	private void Toggle(NavigationGridItem item, bool interactable)
	{
		if (item != null)
		{
			item.ToggleInteractibility(interactable);
		}
		else
		{
			Debug.LogError("navigation item is null.", gameObject);
		}
	}
}
