/*
 * Moves the scroll content so a chosen page is in view, either tweened with LeanTween or set at
 * once, and raises onIndexChangedCallbacks when the page changes. Pages are looked up fresh on
 * each call as the DialogGridItem children, inactive ones included. Page width comes from the
 * content's grid layout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Snaps the horizontal scroll view of the main DialogGrid to whole pages (its DialogGridItems, in
/// order), skipping blacklisted pages. index is -1 until the first page is forced.
/// </summary>
public class UIScrollRectSnap : MonoBehaviour
{
	private const float SNAP_TIME = 0.3f;

	private List<int> m_blacklist = new List<int>();

	public event Action<int> onIndexChangedCallbacks;

	public int index { get; private set; } = -1;

	/// <summary>
	/// The dialog on the current page, or null.
	/// </summary>
	public BaseDialog selectedDialog
	{
		get
		{
			Transform page = GetPage(index);
			return (page != null) ? page.GetComponentInChildren<BaseDialog>() : null;
		}
	}

	public void ForceIndex(int newIndex, bool smooth)
	{
		if (GetPage(newIndex) == null)
		{
			Debug.LogWarning("page " + newIndex + " does not exist.", gameObject);
			return;
		}
		if (m_blacklist.Contains(newIndex))
		{
			return;
		}

		RectTransform content = (RectTransform)GetPage(newIndex).parent;
		// Content x is minus the index times the page width. For example, page 2 with a 400 cell
		// and 20 spacing puts x at -840, and y is kept.
		Vector2 position = new Vector2(-newIndex * GetPageWidth(content), content.anchoredPosition.y);
		// Cancelling first stops an earlier tween from dragging the content away from this page.
		LeanTween.cancel(content.gameObject);
		if (smooth)
		{
			LeanTween.move(content, position, SNAP_TIME).setEase(LeanTweenType.easeOutExpo);
		}
		else
		{
			content.anchoredPosition = position;
		}

		// Forcing the current page again only re-snaps it, without notifying listeners.
		if (newIndex != index)
		{
			index = newIndex;
			if (onIndexChangedCallbacks != null)
			{
				onIndexChangedCallbacks(index);
			}
		}
	}

	public void BlacklistIndex(int blacklistedIndex)
	{
		if (!m_blacklist.Contains(blacklistedIndex))
		{
			m_blacklist.Add(blacklistedIndex);
		}
	}

	public void UnblacklistIndex(int blacklistedIndex)
	{
		m_blacklist.Remove(blacklistedIndex);
	}

	private Transform GetPage(int pageIndex)
	{
		DialogGridItem[] pages = GetComponentsInChildren<DialogGridItem>(true);
		return (pageIndex >= 0 && pageIndex < pages.Length) ? pages[pageIndex].transform : null;
	}

	private float GetPageWidth(RectTransform content)
	{
		GridLayoutGroup grid = content.GetComponent<GridLayoutGroup>();
		return (grid != null) ? grid.cellSize.x + grid.spacing.x : content.rect.width;
	}
}
