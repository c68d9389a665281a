using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One candidate to pick before the first election; a click selects it.
/// </summary>
public class SelectCandidateGridItem : MonoBehaviour
{
	[SerializeField] private Text nameLabel;

	private CandidateItemConfig m_config;

	public void Populate(CandidateItemConfig config)
	{
		m_config = config;

		if (nameLabel != null)
		{
			nameLabel.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("candidate_name_" + config.name);
		}
	}

	public void OnClick()
	{
		MonoBehaviourSingleton<CandidateManager>.instance.SelectCandidate(m_config);
	}
}
