using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alvedex;

/// <summary>
/// Root of the UI prefab GameManager instantiates: the loading screen, the main DialogGrid and the
/// candidate tap panel. instance stays null until that prefab exists, so nothing creates it on access.
/// </summary>
public class UIManager : MonoBehaviourSingleton<UIManager>
{
	[SerializeField] private GameObject m_loadingPanel;
	[SerializeField] private Text m_loadingText;
	[SerializeField] private DialogGrid m_dialogGrid;

	public GameObject candidateTapPanel;

	public static new UIManager instance { get; private set; }

	public UIType uiType { get; private set; }

	private void Awake()
	{
		instance = this;
		uiType = PlatformUtil.isWeb ? UIType.Web : UIType.Mobile;
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public IEnumerator PreInitialize()
	{
		SetLoadingPanelActive(true);
		yield return null;
	}

	public IEnumerator Initialize()
	{
		yield return StartCoroutine(PopulateDialogGrid());
		SetLoadingPanelActive(false);
	}

	/// <summary>
	/// Covers the screen while the managers reset.
	/// </summary>
	public IEnumerator PreReset()
	{
		SetLoadingPanelActive(true);
		yield return null;
	}

	/// <summary>
	/// Rebuilds the pages from the reset managers.
	/// </summary>
	public IEnumerator Reset()
	{
		yield return StartCoroutine(PopulateDialogGrid());
		SetLoadingPanelActive(false);
	}

	public void SetLoadingText(string key, Dictionary<string, string> replacements)
	{
		if (m_loadingText != null)
		{
			m_loadingText.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText(key, replacements);
		}
	}

	public bool IsDialogDisplayedInGrid(BaseDialog dialog)
	{
		UIScrollRectSnap snap = (m_dialogGrid != null) ? m_dialogGrid.GetScrollRectSnap() : null;
		return dialog != null && snap != null && snap.selectedDialog == dialog;
	}

	private IEnumerator PopulateDialogGrid()
	{
		if (m_dialogGrid != null)
		{
			yield return StartCoroutine(m_dialogGrid.Populate());
		}
		else
		{
			Debug.LogError("dialog grid is null.", gameObject);
		}
	}

	private void SetLoadingPanelActive(bool active)
	{
		if (m_loadingPanel != null)
		{
			m_loadingPanel.SetActive(active);
		}
	}
}
