/*
 * Tracks tutorial components that are added to this manager's own GameObject. Each TryTrigger
 * method adds its component only when IsFTUEFinished is false for its name and no tracked
 * component reports the same ftueName, then records it in activeFTUEs. FinishFTUE and the
 * skipAllFTUEs setter are the only ways entries leave that list, and both destroy the component as
 * they drop it. Finished state lives in user flags read through UserManager, and the
 * "ftue_skip_all" flag makes every name count as finished.
 */
using Alvedex;

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class FTUEManager : MonoBehaviourSingleton<FTUEManager> {
	// properties
	public bool initialized { get; private set; }
	/// <summary>
	/// Insertion-ordered list of live tutorial components; the per-tutorial active checks read it
	/// by ftueName, so it must stay in step with the components actually attached.
	/// </summary>
	public List<BaseFTUE> activeFTUEs { get; private set; }

	// constructors
	public FTUEManager() {
		activeFTUEs = new List<BaseFTUE>();
	}

	// manager intialization functions
	public IEnumerator Initialize() {
		// There is no config or saved state to load, so only the flag is set.
		initialized = true;
		yield return null;
	}

	// general FTUE functions
	public bool IsAnyFTUEActive() {
		return (activeFTUEs.Count > 0);
	}
	/// <summary>
	/// Linear scan that stops at the first component whose ftueName matches; an empty list gives
	/// false.
	/// </summary>
	public bool IsFTUEActive(string ftueName) {
		bool result = false;
		foreach (BaseFTUE ftue in activeFTUEs) {
			if (ftue.ftueName == ftueName) {
				result = true;
				break;
			}
		}

		return result;
	}
	/// <summary>
	/// Returning true while skip-all is set also stops every TryTrigger method from adding its
	/// component.
	/// </summary>
	public bool IsFTUEFinished(string ftueName) {
		// consider skipping all ftues as being done
		return (skipAllFTUEs || UserManager.instance.GetFlag(ftueName));
	}
	public void FinishFTUE(BaseFTUE ftueToFinish) {
		// A component not in the list is ignored, so calling this twice with the same component
		// removes and destroys it only once.
		if (activeFTUEs.Contains(ftueToFinish)) {
			activeFTUEs.Remove(ftueToFinish);
			UnityEngine.Object.Destroy(ftueToFinish);
		}
	}
	public bool skipAllFTUEs {
		get { return UserManager.instance.GetFlag("ftue_skip_all"); }
		// Setting false only clears the saved flag; tutorials destroyed by an earlier true are not
		// restored.
		set {
			if (value) {
				// The list is cleared after the loop instead of removing inside it, because
				// changing a List during foreach throws.
				foreach (BaseFTUE ftue in activeFTUEs) {
					UnityEngine.Object.Destroy(ftue);
				}

				// this ensures only ftues that are saved can display after the user exits and session restarts
				activeFTUEs.Clear();
			}

			UserManager.instance.SetFlag("ftue_skip_all", value);
		}
	}

	// ftue_basic
	public bool isBasicFTUEActive { get { return IsFTUEActive("ftue_basic"); } }
	public bool isBasicFTUEFinished { get { return IsFTUEFinished("ftue_basic"); } }
	public void TryTriggerBasicFTUE() {
		if (!isBasicFTUEFinished && !isBasicFTUEActive) {
			// The active check runs first, so repeated calls while this tutorial runs add no
			// second component.
			BaseFTUE ftue = FTUEManager.instance.gameObject.AddComponent<BasicFTUE>();
			activeFTUEs.Add(ftue);
		}
	}

	// ftue_upgrades
	public bool isUpgradesFTUEActive { get { return IsFTUEActive("ftue_upgrades"); } }
	public bool isUpgradesFTUEFinished { get { return IsFTUEFinished("ftue_upgrades"); } }
	public void TryTriggerUpgradesFTUE() {
		if (!isUpgradesFTUEFinished && !isUpgradesFTUEActive) {
			BaseFTUE ftue = FTUEManager.instance.gameObject.AddComponent<UpgradesFTUE>();
			activeFTUEs.Add(ftue);
		}
	}

	// ftue_elections
	public bool isElectionsFTUEActive { get { return IsFTUEActive("ftue_elections"); } }
	public bool isElectionsFTUEFinished { get { return IsFTUEFinished("ftue_elections"); } }
	public void TryTriggerElectionsFTUE() {
		if (!isElectionsFTUEFinished && !isElectionsFTUEActive) {
			BaseFTUE ftue = FTUEManager.instance.gameObject.AddComponent<ElectionsFTUE>();
			activeFTUEs.Add(ftue);
		}
	}

	// ftue_retirement
	public bool isRetirementFTUEActive { get { return IsFTUEActive("ftue_retirement"); } }
	public bool isRetirementFTUEFinished { get { return IsFTUEFinished("ftue_retirement"); } }
	public void TryTriggerRetirementFTUE() {
		if (!isRetirementFTUEFinished && !isRetirementFTUEActive) {
			BaseFTUE ftue = MonoBehaviourSingleton<FTUEManager>.instance.gameObject.AddComponent<RetirementFTUE>();
			activeFTUEs.Add(ftue);
		}
	}

	// ftue_traits
	public bool isTraitsFTUEActive { get { return IsFTUEActive("ftue_traits"); } }
	public bool isTraitsFTUEFinished { get { return IsFTUEFinished("ftue_traits"); } }
	public void TryTriggerTraitsFTUE() {
		if (!isTraitsFTUEFinished && !isTraitsFTUEActive) {
			BaseFTUE ftue = FTUEManager.instance.gameObject.AddComponent<TraitsFTUE>();
			activeFTUEs.Add(ftue);
		}
	}

	// ftue_endorsements
	public bool isEndorsementsFTUEActive { get { return IsFTUEActive("ftue_endorsements"); } }
	public bool isEndorsementsFTUEFinished { get { return IsFTUEFinished("ftue_endorsements"); } }
	public void TryTriggerEndorsementsFTUE() {
		if (!isEndorsementsFTUEFinished && !isEndorsementsFTUEActive) {
			BaseFTUE ftue = FTUEManager.instance.gameObject.AddComponent<EndorsementsFTUE>();
			activeFTUEs.Add(ftue);
		}
	}

	// ftue_kongregate
	public bool isKongregateFTUEActive { get { return IsFTUEActive("ftue_kongregate"); } }
	public bool isKongregateFTUEFinished { get { return IsFTUEFinished("ftue_kongregate"); } }
	/// <summary>
	/// Unlike the other trigger methods, this one reports whether a component was actually added.
	/// </summary>
	public bool TryTriggerKongregateFTUE() {
		bool result = false;
		if (!isKongregateFTUEFinished && !isKongregateFTUEActive) {
			BaseFTUE ftue = FTUEManager.instance.gameObject.AddComponent<KongregateFTUE>();
			activeFTUEs.Add(ftue);

			result = true;
		}

		return result;
	}
}
