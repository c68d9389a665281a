using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The loading screen UltraLoadManager shows (the SceneLoader prefab, beside its ProgressBarBehaviour):
/// an indeterminate spinner and a panel that blocks the application with a message until the player
/// follows its action (open the url, else restart).
/// </summary>
public class SceneLoaderWidget : MonoBehaviour
{
	[SerializeField] private IndeterminateSpinner m_spinner;
	[SerializeField] private GameObject m_blockPanel;
	[SerializeField] private Text m_blockMessageText;
	[SerializeField] private GameObject m_actionButton;

	private string m_actionUrl;

	private void Awake()
	{
		m_blockPanel.SetActive(false);
		m_spinner.gameObject.SetActive(false);
	}

	private void OnDisable()
	{
		m_spinner.gameObject.SetActive(false);
	}

	public void SetIndeterminate(bool indeterminate)
	{
		m_spinner.gameObject.SetActive(indeterminate);
	}

	public void ShowBlockMessage(string message, string url, bool showActionButton)
	{
		m_actionUrl = url;
		m_blockMessageText.text = message;
		m_actionButton.SetActive(showActionButton);
		m_blockPanel.SetActive(true);
	}

	/// <summary>
	/// Hides the loading screen unless it is blocking the application.
	/// </summary>
	public void Hide()
	{
		if (!m_blockPanel.activeSelf)
		{
			gameObject.SetActive(false);
		}
	}

	public void OnActionButtonClick()
	{
		if (!string.IsNullOrEmpty(m_actionUrl))
		{
			Application.OpenURL(m_actionUrl);
		}
		else
		{
			MonoBehaviourSingleton<UltraLoadManager>.instance.DestroyLoaderWidget();
			GameManager.instance.StartCoroutine(GameManager.instance.HardRestart());
		}
	}
}
