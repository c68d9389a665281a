/*
 * Drives a multi-step tutorial as a state machine. Initialize waits until the panels and dialogs
 * exist and are populated, locks most navigation, then skips past steps whose saved stats already
 * show completion. Each Update runs the enter handler once when the step changes and polls the
 * current step's finish condition. Exit handlers undo that step's UI limits and advance the step.
 * OnDestroy force-exits the current step, closes the last dialog if it still exists and restores
 * all navigation and candidate options.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Alvedex;

public class BasicFTUE : BaseFTUE
{
	enum BasicSteps
	{
		None,

		FirstInvestment,
		SecondInvestment,
		SelectCandidate,
		TapCandidate,
		WrapUp
	}

	/// <summary>
	/// These thresholds are checked against saved stats and also passed to the localized texts as
	/// "count".
	/// </summary>
	const int FIRST_INVESTMENT_COUNT = 10;
	const int SECOND_INVESTMENT_COUNT = 5;
	const int TAP_CANDIDATE_COUNT = 15;

	/// <summary>
	/// When these two differ, the enter handler runs. Starting m_prevStep at None makes the first
	/// Update enter the chosen starting step.
	/// </summary>
	BasicSteps m_prevStep = BasicSteps.None;
	BasicSteps m_currStep = BasicSteps.None;
	/// <summary>
	/// Seconds of unscaled time during which Update does nothing. It is set only when
	/// SelectCandidate is left.
	/// </summary>
	float m_waitInterval;

	AnnouncementDialog m_dialog;

	public override IEnumerator Initialize ()
	{
		ftueName = "ftue_basic";

		while (PointsPanel.instance == null || NavigationPanel.instance == null || CandidateDialog.instance == null || CandidateDialog.instance.populated == false || InvestmentsDialog.instance == null || InvestmentsDialog.instance.populated == false)
		{
			// Need to wait for various things for FTUE to initialize.

			yield return null;
		}

		PointsPanel.instance.ToggleAd (false);
		PointsPanel.instance.ToggleBuyAmount (false);

		NavigationPanel.instance.ToggleShopNav (false);
		NavigationPanel.instance.ToggleLobbiesNav (true);
		NavigationPanel.instance.ToggleCandidateNav (false);
		NavigationPanel.instance.ToggleUpgradesNav (false);
		NavigationPanel.instance.ToggleMoreNav (false);

		CandidateDialog.instance.disableCandidateSelection = true;
		CandidateDialog.instance.disableSpells = true;

		// Start the basic FTUE with the first state.

		m_prevStep = BasicSteps.None;
		m_currStep = BasicSteps.FirstInvestment;

		// Each check overrides the one before it, so the later met check wins. If both investment
		// stats are met but no candidate was selected, the tutorial starts at SelectCandidate.
		if (firstInvestmentFinished)
		{
			m_currStep = BasicSteps.SecondInvestment;
		}

		if (secondInvestmentFinished)
		{
			m_currStep = BasicSteps.SelectCandidate;
		}

		if (selectCandidateFinished)
		{
			m_currStep = BasicSteps.TapCandidate;
		}

		if (tapCandidateFinished)
		{
			m_currStep = BasicSteps.WrapUp;
		}

		// This is set last so that Update does not run the state machine before the starting step
		// is chosen.
		initialized = true;
	}

	void Update ()
	{
		if (initialized == false)
		{
			return;
		}

		if (m_waitInterval > 0)
		{
			// The unscaled delta keeps the pause counting down even when the time scale is zero.
			m_waitInterval -= Time.unscaledDeltaTime;
	
			return;
		}

		// Enter runs before exit, so a step can be entered and, if its condition is already met,
		// exited in the same frame. The next step's enter then waits for the following Update.
		ProcessEnterStates ();
		ProcessExitStates (false);
	}

	void ProcessEnterStates ()
	{
		if (m_currStep != m_prevStep)
		{
			if (m_currStep == BasicSteps.FirstInvestment)
			{
				FirstInvestmentEnter ();
			}
			else
			if (m_currStep == BasicSteps.SecondInvestment)
			{
				SecondInvestmentEnter ();
			}
			else
			if (m_currStep == BasicSteps.SelectCandidate)
			{
				SelectCandidateEnter ();
			}
			else
			if (m_currStep == BasicSteps.TapCandidate)
			{
				TapCandidateEnter ();
			}
			else
			if (m_currStep == BasicSteps.WrapUp)
			{
				WrapUpEnter ();
			}

			// Recording the step here makes each enter handler run only once per step.
			m_prevStep = m_currStep;
		}
	}

	/// <summary>
	/// forceExit runs the current step's exit even when its condition is unmet. WrapUp has no
	/// branch, so nothing happens there.
	/// </summary>
	void ProcessExitStates (bool forceExit)
	{
		if (m_currStep == BasicSteps.FirstInvestment)
		{
			if (forceExit || firstInvestmentFinished)
			{
				FirstInvestmentExit ();
			}
		}
		else
		if (m_currStep == BasicSteps.SecondInvestment)
		{
			if (forceExit || secondInvestmentFinished)
			{
				SecondInvestmentExit ();
			}
		}
		else
		if (m_currStep == BasicSteps.SelectCandidate)
		{
			if (forceExit || selectCandidateFinished)
			{
				SelectCandidateExit ();
			}
		}
		else
		if (m_currStep == BasicSteps.TapCandidate)
		{
			if (forceExit || tapCandidateFinished)
			{
				TapCandidateExit ();
			}
		}
	}

    void OnDestroy()
    {
		// Forcing the exit first undoes the current step's investment locks or tap hint before the
		// wider UI is reset.
		ProcessExitStates (true);

		// Close dialog if it's still open.

		if(m_dialog)
		{
			m_dialog.Close ();
		}

		PointsPanel.instance.ToggleAd (true);
		PointsPanel.instance.ToggleBuyAmount (true);

		NavigationPanel.instance.ToggleShopNav (true);
		NavigationPanel.instance.ToggleLobbiesNav (true);
		NavigationPanel.instance.ToggleCandidateNav (true);
		NavigationPanel.instance.ToggleUpgradesNav (true);
		NavigationPanel.instance.ToggleMoreNav (true);

		CandidateDialog.instance.disableCandidateSelection = false;
		CandidateDialog.instance.disableSpells = false;
    }

	bool firstInvestmentFinished
	{
		get
		{
			return UserManager.instance.GetSavedStatAllValue ("investment_count_investment_default_1") >= FIRST_INVESTMENT_COUNT;
		}
	}

	void FirstInvestmentEnter ()
	{
		// Only the first investment is highlighted, while the other two are locked from purchase.
		InvestmentsDialog.instance.ToggleFTUEInvestmentClick ("investment_default_1", true);
		InvestmentsDialog.instance.ToggleFTUEPurchaseLock ("investment_default_2", true);
		InvestmentsDialog.instance.ToggleFTUEPurchaseLock ("investment_default_3", true);

		// Create dialog.

		m_dialog = DialogManager.instance.StackDialog<AnnouncementDialog>(true);

		// Unlike WrapUp, no callback is passed, so closing this dialog does not end the tutorial.
		// Progress comes only from the stat check.
		m_dialog.Populate (
			UncleSamState.Aggressive_Idle,
			LocalizationManager.instance.GetText("ftue_basic_first_investment_1"),
			false,
			true,
			null, 
			false
		);

		m_dialog.Queue (
			UncleSamState.Neutral_Idle,
			LocalizationManager.instance.GetText("ftue_basic_first_investment_2")
		);

		m_dialog.Queue (
			UncleSamState.CTA_Idle,
			LocalizationManager.instance.GetText("ftue_basic_first_investment_3", new Dictionary<string,string>{{"count", FIRST_INVESTMENT_COUNT.ToString()}})
		);
	}

	void FirstInvestmentExit ()
	{
		InvestmentsDialog.instance.ToggleFTUEInvestmentClick ("investment_default_1", false);
		InvestmentsDialog.instance.ToggleFTUEPurchaseLock ("investment_default_2", false);
		InvestmentsDialog.instance.ToggleFTUEPurchaseLock ("investment_default_3", false);

		// Advancing the step makes the next Update call SecondInvestmentEnter.
		m_currStep = BasicSteps.SecondInvestment;

		AnalyticsHelper.TrackTutorialEvent (ftueName, "first investment", 1, false);
	}

	bool secondInvestmentFinished
	{
		get
		{
			return UserManager.instance.GetSavedStatAllValue ("investment_count_investment_default_2") >= SECOND_INVESTMENT_COUNT;
		}
	}

	void SecondInvestmentEnter ()
	{
		InvestmentsDialog.instance.ToggleFTUEInvestmentClick ("investment_default_2", true);
		InvestmentsDialog.instance.ToggleFTUEPurchaseLock ("investment_default_3", true);

		// Create dialog.

		m_dialog = DialogManager.instance.StackDialog<AnnouncementDialog>(true);

		m_dialog.Populate (
			UncleSamState.CTA_Idle,
			LocalizationManager.instance.GetText("ftue_basic_second_investment_1", new Dictionary<string,string>{{"count", SECOND_INVESTMENT_COUNT.ToString()}}),
			false,
			true,
			null, 
			false
		);
	}

	void SecondInvestmentExit ()
	{
		InvestmentsDialog.instance.ToggleFTUEInvestmentClick ("investment_default_2", false);
		InvestmentsDialog.instance.ToggleFTUEPurchaseLock ("investment_default_3", false);

		m_currStep = BasicSteps.SelectCandidate;

		AnalyticsHelper.TrackTutorialEvent (ftueName, "second investment", 2, false);
	}

	bool selectCandidateFinished
	{
		get
		{
			// Any positive value of this stat counts as a selection.
			return UserManager.instance.GetSavedStatAllValue ("alignment_select_any") > 0;
		}
	}

	void SelectCandidateEnter ()
	{
		// Reopens candidate navigation and selection, which Initialize turned off.
		NavigationPanel.instance.ToggleCandidateNav (true);
		CandidateDialog.instance.disableCandidateSelection = false;

		// Create dialog.

		m_dialog = DialogManager.instance.StackDialog<AnnouncementDialog>(true);

		m_dialog.Populate (
			UncleSamState.CTA_Idle,
			LocalizationManager.instance.GetText("ftue_basic_select_candidate_1"),
			false,
			true,
			null, 
			false
		);

		m_dialog.Queue (
			UncleSamState.Neutral_Idle,
			LocalizationManager.instance.GetText("ftue_basic_select_candidate_2")
		);

		m_dialog.Queue (
			UncleSamState.Aggressive_Idle,
			LocalizationManager.instance.GetText("ftue_basic_select_candidate_3")
		);
	}

	void SelectCandidateExit ()
	{
		// Create separation between this and the next state to allow for the analytics event to be sent.

		m_waitInterval = 1.5f;

		m_currStep = BasicSteps.TapCandidate;

		AnalyticsHelper.TrackTutorialEvent (ftueName, "select candidate", 3, false);
	}

	bool tapCandidateFinished
	{
		get
		{
			// The count shown in the tutorial's dialog is enough.
			return UserManager.instance.GetSavedStatAllValue ("clicks") >= TAP_CANDIDATE_COUNT;
		}
	}

	void TapCandidateEnter ()
	{
		NavigationPanel.instance.ToggleCandidateNav (true);
		CandidateDialog.instance.disableCandidateSelection = false;
		CandidateDialog.instance.showFTUECandidateClick = true;

		// Create dialog.

		m_dialog = DialogManager.instance.StackDialog<AnnouncementDialog>(true);

		m_dialog.Populate (
			UncleSamState.Aggressive_Idle,
			LocalizationManager.instance.GetText("ftue_basic_tap_candidate_1"),
			false,
			true,
			null, 
			false
		);

		m_dialog.Queue (
			UncleSamState.Neutral_Idle,
			LocalizationManager.instance.GetText("ftue_basic_tap_candidate_2")
		);

		m_dialog.Queue (
			UncleSamState.CTA_Idle,
			LocalizationManager.instance.GetText("ftue_basic_tap_candidate_3", new Dictionary<string,string>{{"count", TAP_CANDIDATE_COUNT.ToString()}})
		);
	}

	void TapCandidateExit ()
	{
		// Clears the tap hint set on entry.
		CandidateDialog.instance.showFTUECandidateClick = false;

		m_currStep = BasicSteps.WrapUp;

		AnalyticsHelper.TrackTutorialEvent (ftueName, "tap candidate", 4, false);
	}

	/// <summary>
	/// WrapUp has no exit condition. The tutorial ends only when this dialog is closed and calls
	/// OnFinished.
	/// </summary>
	void WrapUpEnter ()
	{
		// Create dialog.

		m_dialog = DialogManager.instance.StackDialog<AnnouncementDialog>(true);

		m_dialog.Populate (
			UncleSamState.Neutral_Idle,
			LocalizationManager.instance.GetText("ftue_basic_wrap_up_1"),
			false,
			true,
			OnFinished, 
			false
		);

		m_dialog.Queue (
			UncleSamState.Neutral_Hatsoff,
			LocalizationManager.instance.GetText("ftue_basic_wrap_up_2")
		);
	}

	protected override void OnFinished ()
	{
		base.OnFinished ();

		// Only this final event passes true, unlike the per-step events.
		AnalyticsHelper.TrackTutorialEvent (ftueName, "wrap up", 5, true);
	}
}
