/*
 * Shows a two-page announcement after a one-second delay. Closing it runs OnFinished, which saves
 * the flag through the base class and sends the tutorial event.
 */
using Alvedex;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ElectionsFTUE : BaseFTUE
{
	public override IEnumerator Initialize ()
	{
		ftueName = "ftue_elections";

		initialized = true;

		// Initialize itself ends at once; the delayed dialog runs in its own coroutine.
		StartCoroutine (ShowElectionsFTUE ());

		yield break;
	}

	IEnumerator ShowElectionsFTUE ()
	{
		yield return new WaitForSeconds (1);

		AnnouncementDialog dialog = DialogManager.instance.StackDialog<AnnouncementDialog>(true);

		dialog.Populate (
			UncleSamState.Aggressive_Idle, 
			LocalizationManager.instance.GetText("ftue_elections_1"),
			false, 
			true, 
			OnFinished, 
			false
		);

		dialog.Queue (
			UncleSamState.CTA_Idle, 
			LocalizationManager.instance.GetText("ftue_elections_2")
		);
	}

	protected override void OnFinished ()
	{
		base.OnFinished ();

		AnalyticsHelper.TrackTutorialEvent (ftueName, "elections", 1, true);
	}
}
