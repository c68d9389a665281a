/*
 * Waits in a separate coroutine until UIManager reports the upgrades dialog shown in the grid.
 * Then it shows a two-page announcement, and closing that announcement calls OnFinished to save
 * the flag and send the tutorial event.
 */
using Alvedex;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UpgradesFTUE : BaseFTUE
{
	public override IEnumerator Initialize ()
	{
		ftueName = "ftue_upgrades";

		initialized = true;

		StartCoroutine (ShowUpgradesFTUE ());

		yield break;
	}

	IEnumerator ShowUpgradesFTUE ()
	{
		// Polls once per frame; if the dialog never appears, no announcement is shown.
		while (!UIManager.instance.IsDialogDisplayedInGrid (UpgradesDialog.instance))
		{
			// Need to wait here due to dialog manager behavior.

			yield return null;
		}

		AnnouncementDialog dialog = DialogManager.instance.StackDialog<AnnouncementDialog>(true);

		dialog.Populate (
			UncleSamState.Neutral_Idle, 
			LocalizationManager.instance.GetText("ftue_upgrades_1"),
			false, 
			true, 
			OnFinished, 
			false
		);

		dialog.Queue (
			UncleSamState.CTA_Idle,
			LocalizationManager.instance.GetText("ftue_upgrades_2")
		);
	}

	protected override void OnFinished ()
	{
		base.OnFinished ();

		AnalyticsHelper.TrackTutorialEvent (ftueName, "upgrades", 1, true);
	}
}
