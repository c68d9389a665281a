/*
 * Draws one numbered node of a candidate level track. SetLevel writes the level into the inherited
 * label, hides the left connector on level 0 and picks the node kind. SetNodeType shows that kind
 * by activating only the matching node image. SetHighlightState turns every highlight off and then
 * turns on the ones for the chosen state. Every image reference is optional and is skipped when
 * unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class CandidateProgressGridItem : IconAndLabelBehaviour
{
	public enum HighlightState
	{
		None,
		Left,
		Center,
		Right
	}

	public enum NodeType
	{
		Default,
		Milestone,
		Small
	}

	[SerializeField] private Image defaultNode;
	[SerializeField] private Image defaultNodeHighlight;
	[SerializeField] private Image milestoneNode;
	[SerializeField] private Image milestoneNodeHighlight;
	[SerializeField] private Image smallNode;
	[SerializeField] private Image smallNodeHighlight;
	[SerializeField] private Image leftConnector;
	[SerializeField] private Image leftNodeHighlight;
	[SerializeField] private Image rightConnector;
	[SerializeField] private Image rightNodeHighlight;

	public int level {get; private set;}
	public NodeType nodeType {get; private set;}
	public HighlightState highlightState {get; private set;}

	public void Populate(int level, HighlightState highlightState = HighlightState.None)
	{
		SetLevel(level);
		SetHighlightState(highlightState);
	}

	public void SetLevel(int level)
	{
		this.level = level;
		labelText = level.ToString();

		if (leftConnector)
		{
			leftConnector.gameObject.SetActive(level > 0);
		}

		// Level 0 is always a small node. Any other level with a candidate milestone becomes a
		// milestone node, and the rest become default nodes.
		NodeType nodeType = NodeType.Default;
		if (level == 0)
		{
			nodeType = NodeType.Small;
		}
		else if (CandidateManager.instance.GetCandidateMilestone(level) != null)
		{
			nodeType = NodeType.Milestone;
		}
		SetNodeType(nodeType);
	}

	public void SetNodeType(NodeType nodeType)
	{
		this.nodeType = nodeType;

		if (defaultNode)
		{
			defaultNode.gameObject.SetActive(nodeType == NodeType.Default);
		}
		if (milestoneNode)
		{
			milestoneNode.gameObject.SetActive(nodeType == NodeType.Milestone);
		}
		if (smallNode)
		{
			smallNode.gameObject.SetActive(nodeType == NodeType.Small);
		}
	}

	public void SetHighlightState(HighlightState highlightState)
	{
		this.highlightState = highlightState;

		// Clearing first means a state change never leaves an earlier highlight visible; None
		// stops here with all highlights off.
		if (defaultNodeHighlight)
		{
			defaultNodeHighlight.gameObject.SetActive(false);
		}
		if (milestoneNodeHighlight)
		{
			milestoneNodeHighlight.gameObject.SetActive(false);
		}
		if (smallNodeHighlight)
		{
			smallNodeHighlight.gameObject.SetActive(false);
		}
		if (leftNodeHighlight)
		{
			leftNodeHighlight.gameObject.SetActive(false);
		}
		if (rightNodeHighlight)
		{
			rightNodeHighlight.gameObject.SetActive(false);
		}

		switch (highlightState)
		{
		// Center lights all three node highlights, not only the one for the current node kind.
		case HighlightState.Center:
			if (defaultNodeHighlight)
			{
				defaultNodeHighlight.gameObject.SetActive(true);
			}
			if (milestoneNodeHighlight)
			{
				milestoneNodeHighlight.gameObject.SetActive(true);
			}
			if (smallNodeHighlight)
			{
				smallNodeHighlight.gameObject.SetActive(true);
			}
			break;
		// Left and Right each light only the connector highlight on their own side.
		case HighlightState.Left:
			if (leftNodeHighlight)
			{
				leftNodeHighlight.gameObject.SetActive(true);
			}
			break;
		case HighlightState.Right:
			if (rightNodeHighlight)
			{
				rightNodeHighlight.gameObject.SetActive(true);
			}
			break;
		}
	}
}
