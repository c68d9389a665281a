/*
 * Shows three pages, all in the neutral pose, as soon as Initialize runs. Closing the dialog calls
 * OnFinished, which saves the flag through the base class and sends the tutorial event.
 */
using Alvedex;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RetirementFTUE : BaseFTUE
{
	public override IEnumerator Initialize ()
	{
		ftueName = "ftue_retirement";

		initialized = true;

		AnnouncementDialog dialog = DialogManager.instance.StackDialog<AnnouncementDialog>(true);

		dialog.Populate (
			UncleSamState.Neutral_Idle, 
			LocalizationManager.instance.GetText("ftue_retirement_1"),
			false, 
			true, 
			OnFinished,
			false
		);

		dialog.Queue (
			UncleSamState.Neutral_Idle, 
			LocalizationManager.instance.GetText("ftue_retirement_2")
		);

		dialog.Queue (
			UncleSamState.Neutral_Idle, 
			LocalizationManager.instance.GetText("ftue_retirement_3")
		);

		yield break;
	}

	protected override void OnFinished ()
	{
		base.OnFinished ();

		AnalyticsHelper.TrackTutorialEvent (ftueName, "retirement", 1, true);
	}
}
