using System.Collections.Generic;

/// <summary>
/// config/candidates: the candidates to pick from and the milestones, sorted by level.
/// </summary>
public class CandidatesConfig
{
	public List<CandidateItemConfig> candidates;
	public List<CandidateMilestoneConfig> milestones;
}
