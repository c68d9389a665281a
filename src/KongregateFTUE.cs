/*
 * Shows a two-page announcement at once. When it is closed, OnFinished saves the flag, sends the
 * tutorial event and then opens the registration box through KongregateManager.
 */
using Alvedex;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KongregateFTUE : BaseFTUE
{
	public override IEnumerator Initialize ()
	{
		ftueName = "ftue_kongregate";

		initialized = true;

		AnnouncementDialog dialog = DialogManager.instance.StackDialog<AnnouncementDialog>(true);

		dialog.Populate (
			UncleSamState.Neutral_Idle, 
			LocalizationManager.instance.GetText("ftue_kongregate_1"),
			false, 
			true, 
			OnFinished,
			false
		);

		dialog.Queue (
			UncleSamState.CTA_Idle, 
			LocalizationManager.instance.GetText("ftue_kongregate_2")
		);

		yield break;
	}

	protected override void OnFinished ()
	{
		base.OnFinished ();

		AnalyticsHelper.TrackTutorialEvent (ftueName, "kongregate", 1, true);

		// This runs after the base call, so the flag and FinishFTUE come first.
		KongregateManager.instance.ShowRegistrationBox ();
	}
}
