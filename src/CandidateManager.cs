/*
 * Tracks the player's candidate through a cycle of states: ElectionNotStarted until
 * SelectCandidate, Active while funds build up, Elected once ElectCandidate is called,
 * GettingReady after ReadyNextElection raises the level, and Active again through
 * StartNextElection; ResetCandidate returns it to ElectionNotStarted. The candidate data lives on
 * the user model, so every getter and setter goes through GetCandidate and does nothing, or
 * returns a default, when there is no user. Funds reach progress in two steps:
 * ModifyElectionProgress adds to the election_funds stat and marks progress dirty, and the next
 * Update folds that stat into the candidate's progress and recomputes the percent against
 * election_goal. Milestone lookups read the config that PreInitialize loads, so they return null
 * until it has run.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alvedex;

public class CandidateManager : MonoBehaviourSingleton<CandidateManager>
{
    // events
    public event Action onAlignmentUpdatedCallbacks;
    /// <summary>
    /// Raised by ElectCandidate, right after the state becomes Elected.
    /// </summary>
    public event Action onCandidateElectedCallbacks;
    /// <summary>
    /// Raised by ReadyNextElection after the level is raised and progress is zeroed, but before the
    /// candidate_elected stat is incremented.
    /// </summary>
    public event Action onCandidateGettingReadyCallbacks;

    /// <summary>
    /// Loaded in PreInitialize; the milestone lookups return null while it is null.
    /// </summary>
    public CandidatesConfig config { get; private set; }
    public bool initialized { get; private set; }
    public CandidateState candidateState { get; private set; }
    /// <summary>
    /// Recomputed only in UpdateElectionProgress, and only when the election_goal stat is found.
    /// </summary>
    public float electionProgressPercent { get; private set; }

    /// <summary>
    /// Set by ModifyElectionProgress and cleared in UpdateElectionProgress, so funds are folded
    /// into progress at most once per change instead of every frame.
    /// </summary>
    private bool m_electionProgressIsDirty;


    // --------------------------------------------------
    // Public
    // --------------------------------------------------

    public void SetDirty()
	{
	}

    /// <summary>
    /// Reads the candidates config through ConfigManager; when none is found it stops the
    /// coroutines running on this behaviour before yielding.
    /// </summary>
    public IEnumerator PreInitialize()
    {
        this.config = MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<CandidatesConfig>("config", "candidates");
        if (this.config == null)
        {
            StopAllCoroutines();
            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// Derives the starting state from saved data: a stored candidate with a non-empty alignment
    /// means an election is already running, so progress is recomputed at once. A second call only
    /// logs a warning and changes nothing.
    /// </summary>
    public IEnumerator Initialize()
    {
        if (this.initialized == false)
        {
            if (HasAnyAlignment() == true)
            {
                this.candidateState = CandidateState.Active;
                UpdateElectionProgress(true);
            }
            else
            {
                this.candidateState = CandidateState.ElectionNotStarted;
            }

            this.initialized = true;

            SetDirty();

            yield return null;
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is already initialized.");
        }
    }

    /// <summary>
    /// Clears the initialized flag first so that the nested Initialize does not stop at its
    /// already-initialized check. Alignment listeners are notified before the state is derived
    /// again.
    /// </summary>
    public IEnumerator Reset()
    {
        this.initialized = false;

        if (onAlignmentUpdatedCallbacks != null)
            onAlignmentUpdatedCallbacks();

        yield return StartCoroutine(Initialize());
    }

    // --------------------------------------------------
    // User Candidate
    // --------------------------------------------------

    // update election progress after managers updated
    void Update()
    {
        if (this.initialized == true && GameManager.IsReady() == true && this.candidateState == CandidateState.Active)
        {
            // UpdateElectionProgress returns early unless ModifyElectionProgress has marked
            // progress dirty, so this per-frame call is cheap when nothing changed.
            UpdateElectionProgress();
        }
    }

    /// <summary>
    /// With forceUpdate the dirty check is skipped; callers force it after the candidate or its
    /// progress has been replaced, so the percent matches the new data straight away.
    /// </summary>
    private void UpdateElectionProgress(bool forceUpdate = false)
    {
        // early out
        if (forceUpdate == false && m_electionProgressIsDirty == false)
            return;

        // validate candidate model
        CandidateModel candidateModel = GetCandidate();
        if (candidateModel == null)
        {
            Debug.LogError("Unable to retrieve candidate model.");
            return;
        }

        // update progress stat
        ElectionFundsStat electionFundsStat = MonoBehaviourSingleton<GameplayStatManager>.instance.GetGameplayStat("election_funds") as ElectionFundsStat;
        if (electionFundsStat != null)
        {
            // Moves the funds gathered since the last update into the candidate's progress; for
            // example, progress 1000 and a stat value of 250 give 1250.
            SetElectionProgress(GetElectionProgress() + electionFundsStat.statValue);
            // Resetting the stat base after folding it in keeps the same funds from being added
            // again on the next update.
            electionFundsStat.ResetBase();
        }

        // update election percent
        ElectionGoalStat electionGoalStat = MonoBehaviourSingleton<GameplayStatManager>.instance.GetGameplayStat("election_goal") as ElectionGoalStat;
        if (electionGoalStat != null)
        {
            // The dirty flag is cleared only here, so if the election_goal stat is missing, the
            // next Update will fold funds again.
            this.electionProgressPercent = BigIntegerUtil.CalculatePercent(GetElectionProgress(), electionGoalStat.statValue, 5);
            m_electionProgressIsDirty = false;
        }
    }

    // --------------------------------------------------
    // -- Candidate
    public CandidateModel GetCandidate()
    {
        CandidateModel candidate = null;

        UserModel user = MonoBehaviourSingleton<UserManager>.instance.GetUser();

        if (user != null)
        {
            candidate = user.selectedCandidate;
        }

        return candidate;
    }

    public void SetCandidate(CandidateModel candidate)
    {
        UserModel user = MonoBehaviourSingleton<UserManager>.instance.GetUser();
        if (user != null)
        {
            user.selectedCandidate = candidate;
        }
    }

    /// <summary>
    /// Only valid before an election has started; the new candidate model replaces any stored one,
    /// so its level and progress start from the model's own defaults.
    /// </summary>
    public void SelectCandidate(CandidateItemConfig config)
    {
        // validate candidate state
        if (this.candidateState != CandidateState.ElectionNotStarted)
        {
            Debug.LogError("candidate state is not valid.");
            return;
        }

        // validate candidate config
        if (config == null)
        {
            Debug.LogError("candidate config is empty.");
            return;
        }

        // candidate
        CandidateModel candidate = new CandidateModel();
        candidate.alignment = config.alignment;
        candidate.gender = config.gender;
        SetCandidate(candidate);
        this.candidateState = CandidateState.Active;
        UpdateElectionProgress(true);

        // Counts the choice twice, once in total and once per alignment; an alignment of "liberal"
        // increments alignment_select_liberal.
        MonoBehaviourSingleton<UserManager>.instance.ModifySavedStat("alignment_select_any", 1);
        MonoBehaviourSingleton<UserManager>.instance.ModifySavedStat("alignment_select_" + config.alignment, 1);

        if (InvestmentsDialog.instance)
        {
            InvestmentsDialog.instance.PopulateInvestments();

            // update related managers
            MonoBehaviourSingleton<InvestmentManager>.instance.SetDirty();
        }

        // If Endorsements are enabled, apply the endorsement skill perks right away
        if (MonoBehaviourSingleton<EndorsementManager>.instance.IsFeatureEnabled())
        {
            MonoBehaviourSingleton<EndorsementManager>.instance.ApplyEndorsementSkillsFromUserModel();
        }

        if (CandidateDialog.instance)
        {
            CandidateDialog.instance.OnCandidateSelected(config.name);
        }

        if (onAlignmentUpdatedCallbacks != null)
        {
            onAlignmentUpdatedCallbacks();
        }

        // save user to server to ensure data integrity
        MonoBehaviourSingleton<SessionManager>.instance.SaveUserImmediately();
    }

    /// <summary>
    /// Can be called from any state; it replaces the candidate with a blank model and zeroes the
    /// amounts of every investment config tied to the conservative or liberal alignment, so the HUD
    /// shows no leftover investments.
    /// </summary>
    public void ResetCandidate()
    {
        // candidate
        SetCandidate(new CandidateModel());
        this.candidateState = CandidateState.ElectionNotStarted;

        if (CandidateDialog.instance)
        {
            CandidateDialog.instance.StartCoroutine(CandidateDialog.instance.RePopulate());
        }

        // reset investments for hud update
        List<InvestmentItemConfig> investmentConfigs = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentConfigsByAlignment(new List<string>() { "conservative", "liberal" });
        // A null list from InvestmentManager means there are no amounts to zero.
        if (investmentConfigs != null)
        {
            foreach (InvestmentItemConfig investmentConfig in investmentConfigs)
            {
                MonoBehaviourSingleton<InvestmentManager>.instance.SetInvestmentAmount(investmentConfig.name, 0);
            }
        }

        if (InvestmentsDialog.instance)
        {
            InvestmentsDialog.instance.PopulateInvestments();

            // update related managers
            MonoBehaviourSingleton<InvestmentManager>.instance.SetDirty();
        }

        // save user to server to ensure data integrity
        MonoBehaviourSingleton<SessionManager>.instance.SaveUserImmediately();
    }

    // called from changes via our click interactions
    public bool TapCandidate()
    {
        // validate there is an active campaign
        if (this.candidateState != CandidateState.Active)
        {
            return false;
        }

        // Returns false without an effect when the UI manager or its tap panel is missing, just as
        // when no election is active.
        GameObject candidateTapPanel = (UIManager.instance) ? UIManager.instance.candidateTapPanel : null;
        if (candidateTapPanel == null)
        {
            Debug.LogWarning("candidate tap panel is null.");
            return false;
        }

        // play pfx
        GameObject go = MonoBehaviourSingleton<PFXManager>.instance.Play("cash_fountain", candidateTapPanel);
        if (go != null)
        {
            // re-position to next tap position
            Vector3 anchorMin = Vector3.zero;
            // Without a main camera anchorMin stays at zero, so the offset is measured from the
            // screen's bottom-left corner.
            Camera mainCamera = UIUtil.GetMainCamera();
            if (mainCamera != null)
            {
                anchorMin = mainCamera.WorldToScreenPoint(candidateTapPanel.transform.position);
            }
            Rect panelRect = candidateTapPanel.GetComponent<RectTransform>().rect;
            // Scales the screen-space distance from the panel's position into panel units; with a
            // mouse x of 700, a panel at screen x 500, a panel width of 1080 and a screen width of
            // 2160, the offset is 200 * 1080 / 2160 = 100.
            float tapOffsetX = (Input.mousePosition.x - anchorMin.x) * panelRect.width / Screen.width;
            float tapOffsetY = (Input.mousePosition.y - anchorMin.y) * panelRect.height / Screen.height;
            go.transform.localPosition = new Vector3(tapOffsetX, tapOffsetY, 0);
        }

        return true;
    }

    // called from campaign manager when we hit goal changes
    public bool ElectCandidate()
    {
        // validate there is an active campaign
        if (this.candidateState != CandidateState.Active)
        {
            Debug.LogError("candidate state is not valid.");
            return false;
        }

        // update current campaign
        this.candidateState = CandidateState.Elected;

        // notify candidate elected handlers
        if (onCandidateElectedCallbacks != null)
        {
            // Listeners run after the state is already Elected, so they can call
            // ReadyNextElection, which requires that state.
            onCandidateElectedCallbacks();
        }

        return true;
    }    
    
    // called when the campaign manager has finished detect election success logic
    public void ReadyNextElection()
    {
        // validate there is an active campaign
        if (this.candidateState != CandidateState.Elected)
        {
            Debug.LogError("candidate state is not valid.");
            return;
        }

        // validate candidate model
        CandidateModel candidateModel = GetCandidate();
        if (candidateModel == null)
        {
            Debug.LogError("Unable to retrieve candidate model.");
            return;
        }

        // candidate
        SetCandidateLevel(GetCandidateLevel() + 1);
        // Progress is zeroed before the forced update, so any funds still held in the
        // election_funds stat become the opening progress of the next election.
        SetElectionProgress(new BigInteger(0));
        // GettingReady blocks both ElectCandidate and further funding until StartNextElection sets
        // the state back to Active.
        this.candidateState = CandidateState.GettingReady;
        UpdateElectionProgress(true);

        // invested offices
        int candidateLevel = GetCandidateLevel();
        // Read before candidate_elected is incremented below; the order matters, because
        // incrementing first would change the value the new level is compared with.
        BigInteger maxElections = MonoBehaviourSingleton<UserManager>.instance.GetSavedStatAllMaxValue("candidate_elected");
        // For example, with a level just raised from 4 to 5 and a stored maximum of 4, the event
        // is tracked; with a maximum of 5 it is not.
        if (candidateLevel > maxElections)
        {
            PlayPrestigeAnalyticsEvent analyticsEvent = new PlayPrestigeAnalyticsEvent();
            analyticsEvent.type = "highest election";
            analyticsEvent.prestigeCurrencyChange = "0";
            AnalyticsHelper.TrackEvent(analyticsEvent);
        }

        // notify callbacks
        if (onCandidateGettingReadyCallbacks != null)
        {
            onCandidateGettingReadyCallbacks();
        }

        // increment stat
        MonoBehaviourSingleton<UserManager>.instance.ModifySavedStat("candidate_elected", 1);

        // ftue
        MonoBehaviourSingleton<FTUEManager>.instance.TryTriggerElectionsFTUE();

        // save user to server to ensure data integrity
        MonoBehaviourSingleton<SessionManager>.instance.SaveUser();
    }

    // called when user presses start button on gettingReady panel
    public void StartNextElection()
    {
        // validate there is an active campaign
        if (this.candidateState != CandidateState.GettingReady)
        {
            Debug.LogError("candidate state is not valid.");
            return;
        }

        // candidate
        MonoBehaviourSingleton<CandidateManager>.instance.candidateState = CandidateState.Active;

        // This follows the state change, so the rating flow starts with the election already
        // running again.
        MonoBehaviourSingleton<RatingsManager>.instance.RequestRatingFlow("StartNextElection");
    }

    // user variables
    public bool HasAnyAlignment()
    {
        // GetAlignment turns a missing user, candidate or alignment into an empty string, so all
        // three count as no alignment.
        return (!string.IsNullOrEmpty(GetAlignment()));
    }
    public bool HasAlignment(string alignmentName)
    {
        // Because GetAlignment never returns null, passing an empty string is true whenever there
        // is no alignment, and passing null is always false.
        return (GetAlignment() == alignmentName);
    }
    public string GetAlignment()
    {
        string alignment = string.Empty;
        CandidateModel candidate = GetCandidate();
        if (candidate != null && !string.IsNullOrEmpty(candidate.alignment))
        {
            alignment = candidate.alignment;
        }
        return alignment;
    }
    public void SetAlignment(string alignment)
    {
        CandidateModel candidate = GetCandidate();
        if (candidate != null)
        {
            candidate.alignment = alignment;
            SetDirty();
        }
    }
    
    public string GetGender()
    {
        string gender = string.Empty;
        CandidateModel candidate = GetCandidate();
        if (candidate != null && !string.IsNullOrEmpty(candidate.gender))
        {
            gender = candidate.gender;
        }
        return gender;
    }
    public void SetGender(string gender)
    {
        CandidateModel candidate = GetCandidate();
        if (candidate != null)
        {
            candidate.gender = gender;
            SetDirty();
        }
    }

    // -- Candidate Level
    public int GetCandidateLevel()
    {
        int level = 0;
        CandidateModel candidate = GetCandidate();
        if (candidate != null)
        {
            level = candidate.level;
        }
        return level;
    }

    public void SetCandidateLevel(int level)
    {
        CandidateModel candidate = GetCandidate();
        if (candidate != null)
        {
            candidate.level = level;
            SetDirty();
        }

        MonoBehaviourSingleton<AchievementManager>.instance.NotifyCandidateLevelChanged(level);
    }

    // -- Candidate Progress
    public BigInteger GetElectionProgress()
    {
        // Never returns null: a missing candidate or a null progress value yields a newly
        // constructed BigInteger, so callers can add to it directly.
        BigInteger progress = null;
        CandidateModel candidate = GetCandidate();
        if (candidate != null)
        {
            progress = candidate.progress;
        }
        // Covers both the missing candidate and a candidate whose progress was never set.
        if (progress == null)
        {
            progress = new BigInteger();
        }
        return progress;
    }

    public void SetElectionProgress(BigInteger progress)
    {
        CandidateModel candidate = GetCandidate();
        if (candidate != null)
        {
            candidate.progress = progress;
            SetDirty();
        }
    }


    // --------------------------------------------------
    // Milestones
    // --------------------------------------------------

    public List<CandidateMilestoneConfig> GetCandidateMilestones()
    {
        // Null when no config has been loaded; the milestone lookups below treat that as no
        // milestones.
        List<CandidateMilestoneConfig> milestoneConfigs = null;
        {
            if (config != null)
            {
                milestoneConfigs = config.milestones;
            }
        }
        return milestoneConfigs;
    }

    /// <summary>
    /// Requires an exact level match; a level between two milestones returns null, whereas
    /// GetCurrentMilestone would return the lower one.
    /// </summary>
    public CandidateMilestoneConfig GetCandidateMilestone(int candidateLevel)
    {
        CandidateMilestoneConfig milestoneConfig = null;
        List<CandidateMilestoneConfig> milestoneConfigs = GetCandidateMilestones();
        if (milestoneConfigs != null)
        {
            foreach (CandidateMilestoneConfig tempConfig in milestoneConfigs)
            {
                if (candidateLevel == tempConfig.level)
                {
                    milestoneConfig = tempConfig;
                    break;
                }
            }
        }
        return milestoneConfig;
    }

    /// <summary>
    /// Returns null when no milestone has exactly this level or when its icon name is empty.
    /// </summary>
    public Sprite GetCandidateMilestoneIcon(int candidateLevel, bool includeTraits = false)
    {
        Sprite milestoneIcon = null;
        CandidateMilestoneConfig milestoneConfig = MonoBehaviourSingleton<CandidateManager>.instance.GetCandidateMilestone(candidateLevel);
        if (milestoneConfig != null && string.IsNullOrEmpty(milestoneConfig.icon) == false)
        {
            milestoneIcon = MonoBehaviourSingleton<SpriteManager>.instance.GetSprite(milestoneConfig.icon);
        }
        return milestoneIcon;
    }

    // find the config for the current campaign level declared in the user model
    public CandidateMilestoneConfig GetCurrentMilestone(int candidateLevel)
    {
        // Assumes milestones are listed by rising level; with levels 1, 5 and 10 and a candidate
        // level of 7, this returns the level-5 milestone, and it returns null below the first
        // level.
        CandidateMilestoneConfig latestConfig = null;
        List<CandidateMilestoneConfig> milestoneConfigs = GetCandidateMilestones();
        if (milestoneConfigs != null)
        {
            foreach (CandidateMilestoneConfig tempConfig in milestoneConfigs)
            {
                if (candidateLevel >= tempConfig.level)
                {
                    latestConfig = tempConfig;
                }
                else
                {
                    // Stops at the first higher level, which is correct only if the list is in
                    // ascending order.
                    break;
                }
            }
        }
        return latestConfig;
    }

    // find the config for the milestone after the given campaign level
    public CandidateMilestoneConfig GetNextMilestone(int candidateLevel)
    {
        // With levels 1, 5 and 10 and a candidate level of 5, this returns the level-10 milestone;
        // at or above the last level it returns null.
        CandidateMilestoneConfig nextMilestoneConfig = null;
        List<CandidateMilestoneConfig> milestoneConfigs = GetCandidateMilestones();
        if (milestoneConfigs != null)
        {
            foreach (CandidateMilestoneConfig tempConfig in milestoneConfigs)
            {
                if (tempConfig.level > candidateLevel)
                {
                    nextMilestoneConfig = tempConfig;
                    break;
                }
            }
        }
        return nextMilestoneConfig;
    }

    // ~~ Game Logic ~~

    public bool ModifyElectionProgress(BigInteger delta)
    {
        // A zero delta is rejected, so callers get false and progress is not marked dirty for a
        // change that does nothing.
        if (this.initialized == false || this.candidateState != CandidateState.Active || delta.IsZero == true)
        {
            return false;
        }

        // -- Candidate -- //
        ElectionFundsStat electionFundsStat = MonoBehaviourSingleton<GameplayStatManager>.instance.GetGameplayStat("election_funds") as ElectionFundsStat;
        // The funds only reach the candidate's progress on the next Update, through
        // UpdateElectionProgress.
        electionFundsStat.ModifyBase(delta);

        // update dirty flag
        m_electionProgressIsDirty = true;

        return true;
    }
    
    /// <summary>
    /// Falls back to the closest lower level that has a seat text; for example, level 7 with texts
    /// only for levels 1 to 5 uses candidate_seat_5.
    /// </summary>
    public string GetSeatNameLocalized(int candidateLevel)
    {
        // try to display current candidate level, if not found display a lower level
        int key = candidateLevel;
        // The loop checks a key before lowering it, so a level that has its own text is used
        // unchanged.
        while (MonoBehaviourSingleton<LocalizationManager>.instance.HasText("candidate_seat_" + key) == false)
        {
            key--;
            if (key <= 0)
            {
                // Once the key reaches 0 the search stops, and candidate_seat_0 is requested
                // whether or not it has a text.
                break;
            }
        }

        return MonoBehaviourSingleton<LocalizationManager>.instance.GetText("candidate_seat_" + key);
    }
}
