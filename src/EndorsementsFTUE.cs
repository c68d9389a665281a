/*
 * Shows a three-page announcement as soon as Initialize runs. Closing the dialog calls OnFinished,
 * which records the flag through the base class and then sends the tutorial event.
 */
using Alvedex;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EndorsementsFTUE : BaseFTUE
{
	public override IEnumerator Initialize ()
	{
		ftueName = "ftue_endorsements";

		initialized = true;

		AnnouncementDialog dialog = DialogManager.instance.StackDialog<AnnouncementDialog>(true);

		dialog.Populate (
			UncleSamState.Aggressive_Idle, 
			LocalizationManager.instance.GetText("ftue_endorsements_1"),
			false, 
			true, 
			OnFinished,
			false
		);

		dialog.Queue (
			UncleSamState.Neutral_Idle, 
			LocalizationManager.instance.GetText("ftue_endorsements_2")
		);

		dialog.Queue (
			UncleSamState.CTA_Idle, 
			LocalizationManager.instance.GetText("ftue_endorsements_3")
		);

		// The coroutine ends here; nothing waits on the dialog.
		yield break;
	}

	protected override void OnFinished ()
	{
		base.OnFinished ();

		AnalyticsHelper.TrackTutorialEvent (ftueName, "endorsements", 1, true);
	}
}
