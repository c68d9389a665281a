/*
 * Shows a three-page announcement as soon as Initialize runs. Closing it calls OnFinished, which
 * saves the flag through the base class and then sends the tutorial event.
 */
using Alvedex;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TraitsFTUE : BaseFTUE
{
	public override IEnumerator Initialize ()
	{
		ftueName = "ftue_traits";

		initialized = true;

		AnnouncementDialog dialog = DialogManager.instance.StackDialog<AnnouncementDialog>(true);

		dialog.Populate (
			UncleSamState.Aggressive_Idle, 
			LocalizationManager.instance.GetText("ftue_traits_1"),
			false, 
			true, 
			OnFinished,
			false
		);

		dialog.Queue (
			UncleSamState.Neutral_Idle, 
			LocalizationManager.instance.GetText("ftue_traits_2")
		);

		dialog.Queue (
			UncleSamState.CTA_Idle, 
			LocalizationManager.instance.GetText("ftue_traits_3")
		);

		yield break;
	}

	protected override void OnFinished ()
	{
		base.OnFinished ();

		AnalyticsHelper.TrackTutorialEvent (ftueName, "traits", 1, true);
	}
}
