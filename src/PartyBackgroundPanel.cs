/*
 * Shows the player's alignment icon as a background, hidden until the game is initialized and
 * whenever no alignment is set. A coroutine waits for initialization before the first update;
 * later alignment changes arrive through a callback that OnDestroy removes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PartyBackgroundPanel : MonoBehaviour {
	
	public Image backgroundPartyIcon;
	
	private void Awake() {
		CandidateManager.instance.onAlignmentUpdatedCallbacks += UpdateBackground;
	}

	private void Start() {
		StartCoroutine(Populate());
	}

	private void OnDestroy() {
		StopAllCoroutines();
		CandidateManager.instance.onAlignmentUpdatedCallbacks -= UpdateBackground;
	}

	private IEnumerator Populate() {
		if (backgroundPartyIcon) {
			backgroundPartyIcon.enabled = false;
		}

		while (!GameManager.instance.initialized) {
			yield return null;
		}

		UpdateBackground();
	}

	private void UpdateBackground() {
		if (backgroundPartyIcon) {
			if (CandidateManager.instance.HasAnyAlignment()) {
				backgroundPartyIcon.sprite = SpriteManager.instance.GetAlignmentIcon();
				backgroundPartyIcon.enabled = true;
			}else {
				backgroundPartyIcon.sprite = null;
				backgroundPartyIcon.enabled = false;
			}
		}
	}
}
