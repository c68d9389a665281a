/*
 * Sweeps a shimmer over a button at fixed intervals, except on low-end devices. Each enable
 * restarts Initialize, which after one second builds the shimmer object under this button and
 * matches its mask to the button's sprite. Update then watches whole seconds of real time and
 * calls Shimmer, which tweens the inner container across the button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Alvedex;

public class ButtonShimmer : MonoBehaviour 
{
	public Image buttonToShimmerImage;
	public RectTransform shimmerContainer;
	public Mask mask;
	public Image imageMask;
	public GameObject shimmerGO;
	private float m_lastShimmer = 0;
	private bool m_initialized = false;

	public float shimmerLength = 4;
	public float shimmerInterval = 8;
	public float shimmerTweenTime = 1;

	private IEnumerator Initialize()
	{
		// Reset on each enable, so the interval counts afresh even when the shimmer is already
		// built.
		m_lastShimmer = Mathf.Floor(Time.realtimeSinceStartup);
		if (m_initialized == true)
			yield break;

		if (!QualitySettingsHelper.IsLowEndDevice())
		{
			yield return new WaitForSeconds (1f);

			shimmerGO = AssetBundleManager.Instantiate ("intro/Shimmer");

			UIUtil.AttachChild (gameObject, shimmerGO, false);

			shimmerContainer = shimmerGO.transform.Find ("ShContainer").transform as RectTransform;

			Button buttonToShimmer = GetComponent<Button>();
			if (buttonToShimmer != null)
			{
				buttonToShimmerImage = buttonToShimmer.image;
			}
			else {
				buttonToShimmerImage = GetComponentInChildren<Image>();
			}
			mask = shimmerGO.GetComponent<Mask> ();
			imageMask = shimmerGO.GetComponent<Image> ();
			// Copying the sprite and its type makes the mask clip the sweep to the button's shape.
			imageMask.sprite = buttonToShimmerImage.sprite;
			imageMask.type = buttonToShimmerImage.type;

			shimmerGO.SetActive (false);

			m_initialized = true;
		}
		else {
			Destroy (this);
		}
	}

	public void OnEnable()
	{
		StopCoroutine ("Initialize");
		StartCoroutine ("Initialize");
	}

	public void Update()
	{		
		if (!m_initialized)
			return;

		float currentSecond = Mathf.FloorToInt(Time.realtimeSinceStartup);
		if (currentSecond != m_lastShimmer)
		{
			// Example: last shimmer at second 100 with interval 8. Second 108 gives remainder 0
			// and fires. The check above skips second 100 itself, where a difference of 0 would
			// also match.
			if ((Mathf.Floor(Time.realtimeSinceStartup) - m_lastShimmer) % shimmerInterval == 0)
				Shimmer();
		}
	}

	private void Shimmer()
	{	
		shimmerGO.SetActive (true);

		shimmerContainer.anchoredPosition = Vector2.zero;
		LeanTween.move (shimmerContainer, new Vector2 (buttonToShimmerImage.rectTransform.rect.width * shimmerLength, 0), shimmerTweenTime).setRepeat (2).setLoopClamp ();

		m_lastShimmer = Mathf.Floor(Time.realtimeSinceStartup);
	}
}
