using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level track around the candidate's level: one CandidateProgressGridItem per level, the
/// current one highlighted, with the seat name and the icon of the next milestone.
/// </summary>
public class CandidateProgressPanel : MonoBehaviour
{
	/// <summary>
	/// Levels shown before the current one; as many follow it.
	/// </summary>
	private const int LEVELS_AROUND = 2;
	private const float LEVEL_UP_STEP_TIME = 0.25f;

	[SerializeField] private GameObject gridContainer;
	[SerializeField] private GameObject gridItemPrefab;
	[SerializeField] private Text seatNameLabel;
	[SerializeField] private Image nextMilestoneIcon;

	private bool m_populated;
	private int m_displayedLevel;

	/// <summary>
	/// Follows level changes made elsewhere (next election, retirement) once populated; not
	/// while the elected animation runs.
	/// </summary>
	private void Update()
	{
		CandidateManager candidateManager = CandidateManager.instance;
		if (m_populated && candidateManager.candidateState != CandidateState.Elected && candidateManager.GetCandidateLevel() != m_displayedLevel)
		{
			Populate();
		}
	}

	public void Populate()
	{
		m_displayedLevel = CandidateManager.instance.GetCandidateLevel();

		if (gridContainer != null && gridItemPrefab != null)
		{
			GameObjectUtil.DestroyChildren(gridContainer);

			int firstLevel = System.Math.Max(0, m_displayedLevel - LEVELS_AROUND);
			for (int level = firstLevel; level <= m_displayedLevel + LEVELS_AROUND; level++)
			{
				GameObject gridItemGo = UIUtil.AddChild(gridContainer, gridItemPrefab, false);
				CandidateProgressGridItem gridItem = gridItemGo.GetComponent<CandidateProgressGridItem>();
				if (gridItem != null)
				{
					gridItem.Populate(level, level == m_displayedLevel ? CandidateProgressGridItem.HighlightState.Center : CandidateProgressGridItem.HighlightState.None);
				}
			}
		}

		RefreshLabels(m_displayedLevel);
		m_populated = true;
	}

	/// <summary>
	/// Moves the highlight from the current level to the next; the candidate level itself rises
	/// later, in CandidateManager.ReadyNextElection.
	/// </summary>
	public IEnumerator AnimateLevelUp()
	{
		int level = CandidateManager.instance.GetCandidateLevel();
		CandidateProgressGridItem currentItem = GetGridItem(level);
		CandidateProgressGridItem nextItem = GetGridItem(level + 1);

		if (currentItem != null)
		{
			currentItem.SetHighlightState(CandidateProgressGridItem.HighlightState.Right);
		}
		yield return new WaitForSeconds(LEVEL_UP_STEP_TIME);

		if (nextItem != null)
		{
			nextItem.SetHighlightState(CandidateProgressGridItem.HighlightState.Left);
		}
		yield return new WaitForSeconds(LEVEL_UP_STEP_TIME);

		if (currentItem != null)
		{
			currentItem.SetHighlightState(CandidateProgressGridItem.HighlightState.None);
		}
		if (nextItem != null)
		{
			nextItem.SetHighlightState(CandidateProgressGridItem.HighlightState.Center);
		}
		RefreshLabels(level + 1);
		yield return new WaitForSeconds(LEVEL_UP_STEP_TIME);
	}

	private void RefreshLabels(int level)
	{
		if (seatNameLabel != null)
		{
			seatNameLabel.text = CandidateManager.instance.GetSeatNameLocalized(level);
		}

		if (nextMilestoneIcon != null)
		{
			CandidateMilestoneConfig nextMilestone = CandidateManager.instance.GetNextMilestone(level);
			nextMilestoneIcon.gameObject.SetActive(nextMilestone != null);
			if (nextMilestone != null)
			{
				nextMilestoneIcon.sprite = CandidateManager.instance.GetCandidateMilestoneIcon(nextMilestone.level);
			}
		}
	}

	private CandidateProgressGridItem GetGridItem(int level)
	{
		if (gridContainer != null)
		{
			foreach (CandidateProgressGridItem gridItem in gridContainer.GetComponentsInChildren<CandidateProgressGridItem>())
			{
				if (gridItem.level == level)
				{
					return gridItem;
				}
			}
		}

		return null;
	}
}
