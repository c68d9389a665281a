/*
 * Lays out a fixed list of dialogs as pages of a snapping scroll grid. Populate clears the grid
 * and sizes the cells. It then adds one DialogGridItem per non-null dialog, waiting for each to
 * finish before starting the next, and finally snaps to defaultIndex. Page changes arrive through
 * OnScrollRectSnapIndexChanged, which plays a slide sound, hides the graphics of other pages on
 * web builds, and picks music for the page.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Alvedex;

public class DialogGrid : MonoBehaviour
{
	[SerializeField] private List<BaseDialog> dialogs;
	[SerializeField] private RectTransform sizeToTake;
	[SerializeField] private GridLayoutGroup gridLayoutGroup;
	[SerializeField] private DialogGridItem gridItemPrefab;
	[SerializeField] public UIScrollRectSnap scrollRectSnap;
	[SerializeField] private int defaultIndex;

	private int m_currentIndex;

	public static DialogGrid instance { get; private set; }

	private void Awake()
	{
		// The first grid to wake becomes the shared instance; later ones only log a warning and
		// leave the first in place.
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Debug.LogWarning("Multiple DialogGrid detected.");
		}

		if (scrollRectSnap)
		{
			scrollRectSnap.onIndexChangedCallbacks += OnScrollRectSnapIndexChanged;
		}
	}

	private void OnDestroy()
	{
		if (scrollRectSnap)
		{
			scrollRectSnap.onIndexChangedCallbacks -= OnScrollRectSnapIndexChanged;
		}
	}

	public IEnumerator Populate()
	{
		if (gridLayoutGroup)
		{
			UnPopulate();

			yield return null;

			// Each cell takes the full width and height of sizeToTake, so every dialog gets a cell
			// of that size.
			gridLayoutGroup.cellSize = new Vector2(sizeToTake.rect.width, sizeToTake.rect.height);

			yield return null;

			if (gridItemPrefab)
			{
				foreach (BaseDialog dialog in dialogs)
				{
					if (dialog == null)
					{
						continue;
					}

					GameObject gridItem = UIUtil.AddChild(gridLayoutGroup.gameObject, gridItemPrefab.gameObject, false);
					DialogGridItem dialogGridItem = gridItem.GetComponent<DialogGridItem>();

					yield return StartCoroutine(dialogGridItem.Populate(dialog));
				}
			}
			else
			{
				Debug.LogError("gridItemPrefab is null.");
			}
		}
		else
		{
			Debug.LogError("gridLayoutGroup is null.");
		}

		// Runs even when the grid could not be built, so the snap is still set to defaultIndex.
		if (scrollRectSnap)
		{
			scrollRectSnap.ForceIndex(defaultIndex, false);
		}
		else
		{
			Debug.LogError("scrollRectSnap is null, unable to force default index.");
		}
	}

	public void UnPopulate()
	{
		GameObjectUtil.DestroyChildren(gridLayoutGroup.gameObject);
	}

	public GameObject GetGridItemPrefab()
	{
		return gridItemPrefab != null ? gridItemPrefab.gameObject : null;
	}

	public UIScrollRectSnap GetScrollRectSnap()
	{
		return scrollRectSnap;
	}

	public void OnScrollRectSnapIndexChanged(int index)
	{
		m_currentIndex = index;
		AudioManager.instance.Play("screen_slide", false);

		if (PlatformUtil.isWeb)
		{
			DisableOffScreenDialogs(index);
		}
		RefreshMusic();
	}

	public void RefreshMusic()
	{
		// Out-of-range indices change nothing. A CandidateDialog page gets tap music, and every
		// other page gets idle music.
		if (dialogs != null && m_currentIndex >= 0 && m_currentIndex < dialogs.Count)
		{
			BaseDialog dialog = dialogs[m_currentIndex];

			if (dialog is CandidateDialog)
			{
				AudioManager.instance.PlayTapMusic();
			}
			else
			{
				AudioManager.instance.PlayIdleMusic();
			}
		}
	}

	public void DisableOffScreenDialogs(int index)
	{
		// Including inactive items keeps the counter i in step with page order. Only the item at
		// index keeps its graphics enabled: index 2 leaves the third item drawn and blanks the
		// rest, without deactivating any object.
		DialogGridItem[] dialogGridItems = gridLayoutGroup.gameObject.GetComponentsInChildren<DialogGridItem>(true);
		int i = 0;
		foreach (DialogGridItem dialogGridItem in dialogGridItems)
		{
			bool enabled = false;
			if (index == i++)
			{
				enabled = true;
			}

			Graphic[] graphics = dialogGridItem.GetComponentsInChildren<Graphic>();
			foreach (Graphic graphic in graphics)
			{
				graphic.enabled = enabled;
			}
		}
	}

	public void EnableOffScreenDialogs()
	{
		DialogGridItem[] dialogGridItems = gridLayoutGroup.gameObject.GetComponentsInChildren<DialogGridItem>(true);
		foreach (DialogGridItem dialogGridItem in dialogGridItems)
		{
			if (!dialogGridItem.gameObject.activeInHierarchy)
			{
				dialogGridItem.gameObject.SetActive(true);
			}

			// brings back the graphics DisableOffScreenDialogs turned off
			foreach (Graphic graphic in dialogGridItem.GetComponentsInChildren<Graphic>())
			{
				graphic.enabled = true;
			}
		}
	}
}
