using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alvedex;

/// <summary>
/// Root of the UI prefab GameManager instantiates: the loading screen, the main DialogGrid with its
/// tabs and the candidate tap panel. instance is set in Awake, so it stays null until the prefab is
/// instantiated; only the first instance awake becomes it.
/// </summary>
public class UIManager : MonoBehaviour
{
	public static UIManager instance { get; private set; }

	[SerializeField] private GameObject m_loadingPanel;
	[SerializeField] private Text m_loadingText;

	public GameObject candidateTapPanel;

	public UIType uiType
	{
		get { return PlatformUtil.isWeb ? UIType.Web : UIType.Mobile; }
	}

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Debug.LogWarning("Multiple UIManager detected.");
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
		// the main screen is up, so the scene is ready: the loading screen of a bundle or level load goes away
		MonoBehaviourSingleton<UltraLoadManager>.instance.NotifySceneReady();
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
		UIScrollRectSnap snap = (DialogGrid.instance != null) ? DialogGrid.instance.GetScrollRectSnap() : null;
		return dialog != null && snap != null && snap.selectedDialog == dialog;
	}

	private IEnumerator PopulateDialogGrid()
	{
		if (DialogGrid.instance != null)
		{
			yield return StartCoroutine(DialogGrid.instance.Populate());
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
