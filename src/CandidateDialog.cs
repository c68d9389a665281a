/*
 * Runs the candidate screen. Once the user, candidate and spell managers report initialized, it
 * builds the background, the candidate choice grid, the candidate figure and the spell grid. After
 * that, every frame while populated and the game is ready, it shows or hides sections by the
 * manager's candidate state and updates the election goal, progress text and bar. Presses on the
 * candidate either collect a click bonus or elect, and both credit "Points" and spawn a fly-up
 * label. Manager callbacks registered in Awake and removed in OnDestroy start two sequences: the
 * elected animation, which ends by readying the next election, and the getting-ready step, which
 * refreshes background and spells and then starts the next election.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Alvedex;
using UnityEngine;
using UnityEngine.UI;

public class CandidateDialog : BaseDialog
{
    //STATIC
    public static CandidateDialog instance { get; private set; }
    /// <summary>
    /// Vertical local position of the candidate wrapper on the web UI type; Awake applies this
    /// value or CANDIDATE_MOBILE_Y.
    /// </summary>
    private const float CANDIDATE_WEB_Y = 50f;
    private const float CANDIDATE_MOBILE_Y = -250f;
    /// <summary>
    /// Horizontal spacing of the spell grid on web; other UI types keep the prefab's spacing and
    /// alignment.
    /// </summary>
    private const float SPELL_GRID_SPACING_WEB = 75f;
    private const float OPPONENT_TAP_SCALE = 0.95f;
    /// <summary>
    /// Starting scale of the announcement container; AnimateCandidateElected tweens it down to 1
    /// over 0.5 seconds.
    /// </summary>
    private const float OPPONENT_ANNOUNCEMENT_SCALE = 2f;
    /// <summary>
    /// Offset for staffer fly-up labels, so they appear away from the click bonus labels, which use
    /// Vector3.zero.
    /// </summary>
    private static Vector3 STAFFER_FLYUP_OFFSET = new Vector3(200f, 650f, 0f);
    /// <summary>
    /// Suffix list passed to ModifyResource with click bonus credits, while elections pass
    /// ELECTION_STAT_SUFFIXES, so the two sources are tagged apart.
    /// </summary>
    private static List<string> CLICK_STAT_SUFFIXES = new List<string>(new string[] { "_from_clicks" });
    private static List<string> ELECTION_STAT_SUFFIXES = new List<string>(new string[] { "_from_elections" });
    /// <summary>
    /// Chance per frame that the candidate fidgets: a roll in [0,1] of 0.01 or less triggers it, so
    /// at 60 frames a second that is about 0.6 fidgets a second.
    /// </summary>
    private const float FIDGET_ROLL = 0.01f;

    [SerializeField] private Image selectCandidateContainer;
    [SerializeField] private GridLayoutGroup selectCandidateGridLayoutGroup;
    [SerializeField] private GameObject selectCandidateGridItemPrefab;
    [SerializeField] private Image candidateBackground;
    [SerializeField] private GameObject candidateContainer;
    [SerializeField] private GameObject candidateSpriteWrapper;
    [SerializeField] private GameObject candidateClickToElectContainer;
    [SerializeField] private Text candidateClickToElectText;
    [SerializeField] private GameObject candidateAnnouncementContainer;
    [SerializeField] private CandidateProgressPanel candidateProgressPanel;
    [SerializeField] private GameObject electionProgressContainer;
    [SerializeField] private ProgressBarBehaviour electionProgressBar;
    [SerializeField] private Text electionProgressBarText;
    [SerializeField] private Text electionGoal;
    [SerializeField] private GameObject textFlyUpHolder;
    [SerializeField] private Animator candidateProgressBarAnimator;
    [SerializeField] private Image spellContainerBackground;
    [SerializeField] private GridLayoutGroup spellsGridLayoutGroup;
    [SerializeField] private GameObject spellGridItemPrefab;
    [SerializeField] private GameObject pfxHolder;
    [SerializeField] private GameObject ftueCandidateClick;

    /// <summary>
    /// Public flags read every frame by Refresh and Update; they toggle the FTUE hint, the
    /// candidate choice grid, the spell grid and automatic election.
    /// </summary>
    public bool showFTUECandidateClick = false;
    public bool disableCandidateSelection = false;
    public bool disableSpells = false;
    public bool autoElect = false;
    /// <summary>
    /// Set true only at the end of Populate and cleared by RePopulate; Update does nothing while it
    /// is false.
    /// </summary>
    public bool populated { get; private set; }
    private Vector3 m_infoOriginalLocalPosition;
    /// <summary>
    /// Animator of the candidate figure that PopulateCandidate spawns; it is replaced each time the
    /// figure is rebuilt and stays null if no prefab was found.
    /// </summary>
    private Animator m_candidateAnimator;
    /// <summary>
    /// Hashed "Click" trigger, set on both the candidate animator and the progress bar animator.
    /// </summary>
    private int m_animatorParameterClickId = Animator.StringToHash("Click");
    /// <summary>
    /// Reused for each refresh; only its "funds" key is overwritten before the localized
    /// click-to-elect text is built.
    /// </summary>
    private Dictionary<string,string> m_cachedCandidateClickToElectedReplacements = new Dictionary<string, string>();
    /// <summary>
    /// Sprite name of the background currently shown; AnimateCandidateElected reads it to choose
    /// between a background change and a rank-up animation.
    /// </summary>
    private string m_displayedBackgroundName;
    
    protected override void Awake()
    {
        base.Awake();
        // Each of these handlers is removed in OnDestroy; a duplicate dialog still subscribes even
        // though it does not become the instance.
        ToasterManager.instance.onShowToasterCallbacks += OnShowToaster;
        IdleManager.instance.onStaffersClickCallbacks += OnStaffersClick;
        CandidateManager.instance.onCandidateElectedCallbacks += StartCandidateElectedSequence;
        CandidateManager.instance.onCandidateGettingReadyCallbacks += StartCandidateGettingReadySequence;
        
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning("Multiple CandidateDialog detected.");
        }
        //Place our candidate gameobject to an adjusted spot if platform is web
        RectTransform candidateWrapperRectTransform = (RectTransform)candidateSpriteWrapper.transform;
        Vector3 candidateWrapperLocalPosition = candidateWrapperRectTransform.localPosition;
        // Web uses CANDIDATE_WEB_Y (50); every other UI type uses CANDIDATE_MOBILE_Y (-250).
        if (UIManager.instance.uiType == UIType.Web && candidateSpriteWrapper)
        {
            candidateWrapperLocalPosition.y = CANDIDATE_WEB_Y;
        }
        else
        {
            candidateWrapperLocalPosition.y = CANDIDATE_MOBILE_Y;
        }
        // Vector3 is a struct, so the edited copy has to be written back for the move to take
        // effect.
        candidateWrapperRectTransform.localPosition = candidateWrapperLocalPosition;
    }

    private void OnDestroy()
    {
        // Only the dialog that is the instance clears it; a destroyed duplicate leaves it.
        if (instance == this)
        {
            instance = null;
        }
        // Removes the same four handlers added in Awake.
        IdleManager.instance.onStaffersClickCallbacks -= OnStaffersClick;
        CandidateManager.instance.onCandidateElectedCallbacks -= StartCandidateElectedSequence;
        CandidateManager.instance.onCandidateGettingReadyCallbacks -= StartCandidateGettingReadySequence;
        ToasterManager.instance.onShowToasterCallbacks -= OnShowToaster;
    }
    
    /// <summary>
    /// With refreshDialog set, forces every notification dot under this dialog to process again
    /// after the dialog returns to the top of the stack.
    /// </summary>
    public override void OnUnstack(bool refreshDialog = false)
    {
        base.OnUnstack(refreshDialog);
        if(refreshDialog)
        {
            UINotificationDot[] dots = GetComponentsInChildren<UINotificationDot>();
            if(dots != null)
            {
                foreach(UINotificationDot dot in dots)
                {
                    dot.ForceProcess();
                }
            }
        }
    }

    protected override void Start()
    {
        base.Start();
        if(candidateAnnouncementContainer != null)
        {
            // The announcement stays hidden until AnimateCandidateElected shows it.
            candidateAnnouncementContainer.gameObject.SetActive(false);
        }

        if(spellContainerBackground != null)
        {
            // The spell background image is shown only on the web UI type.
            spellContainerBackground.enabled = UIManager.instance.uiType == UIType.Web;
        }

        if(spellsGridLayoutGroup != null)
        {
            if(UIManager.instance.uiType == UIType.Web)
            {
                spellsGridLayoutGroup.childAlignment = TextAnchor.MiddleCenter;
                spellsGridLayoutGroup.spacing = new Vector2(SPELL_GRID_SPACING_WEB, 0);
            }
        }
        // Population runs as a coroutine because it has to wait for the managers to finish
        // initializing.
        StartCoroutine(Populate());
    }
#region Populate
    protected IEnumerator Populate()
    {
        // Guards against building the children twice; RePopulate clears the flag first so that a
        // rebuild passes this check.
        if(populated)
        {
            Debug.LogError("cannot populate candidate dialog twice.");
            yield break;
        }

        // wait for managers to properly instantiate
        while(!UserManager.instance.initialized || !CandidateManager.instance.initialized || !SpellManager.instance.initialized)
        {
            yield return null;
        }

        // Builds every section and then calls Refresh once, so visibility is correct before
        // populated turns on the per-frame refresh.
        PopulateCandidateBackground();
        PopulateSelectCandidate();
        PopulateCandidate();
        PopulateSpells();
        if(candidateProgressPanel)
        {
            candidateProgressPanel.Populate();
        }      
        Refresh();
        populated = true;
    }

    public IEnumerator RePopulate()
    {
        // Clears the flag so the guard in Populate passes, then waits for the whole rebuild to
        // finish.
        populated = false; 
        yield return StartCoroutine(Populate());
    }

#endregion

    private void Update() 
    {
        // Refresh runs every frame, so the section visibility and the progress bar always follow
        // the current manager state.
        if(populated && GameManager.IsReady())
        {
            Refresh();
            
            if (m_candidateAnimator && m_candidateAnimator.isInitialized)
            {
                float roll = UnityEngine.Random.Range(0f, 1f);
                if (roll <= FIDGET_ROLL)
                {
                    // The integer overload of Random.Range excludes its maximum, so this yields 1
                    // or 2 and sets either "Fidget1" or "Fidget2".
                    int which = UnityEngine.Random.Range (1, 3);
                    m_candidateAnimator.SetTrigger ("Fidget" + which);
                }
            }

            // if candidate is ready to elect, click to elect automatically
            if(CandidateManager.instance.candidateState == CandidateState.Active && CandidateManager.instance.electionProgressPercent >= 100)
            {
                if(autoElect)
                {
                    SimulateElectClick();
                }
                else
                {
                    // Without autoElect, the election happens only while the auto-elect effect is
                    // active and the next level has been reached before. For example, at level 4
                    // the next level is 5: with a saved max "candidate_elected" of 7 it elects,
                    // but with a saved max of 4 it waits for a press.
                    if(EffectManager.instance.HasEffectByType("CandidateAutoElectEffect"))
                    {
                        int nextLevel = CandidateManager.instance.GetCandidateLevel() + 1;
                        BigInteger maxLevelCompleted = UserManager.instance.GetSavedStatAllMaxValue("candidate_elected");
                        if(nextLevel <= maxLevelCompleted)
                        {
                            SimulateElectClick();
                        }
                    }
                }
                
            }
        }
    }

    private void Refresh()
    {
        RefreshSelectCandidate();
        RefreshCandidate();
        RefreshSpells();
    }

    private void PopulateCandidateBackground()
    {
        if(candidateBackground != null)
        {
            // Uses the milestone for the current level; when that milestone is null, the previous
            // sprite and its recorded name stay in place.
            CandidateMilestoneConfig milestone = CandidateManager.instance.GetCurrentMilestone(CandidateManager.instance.GetCandidateLevel());
            if (milestone != null) 
            {
                m_displayedBackgroundName = milestone.background;
                candidateBackground.sprite = SpriteManager.instance.GetSprite(m_displayedBackgroundName);
            }
        }
    }

    private void PopulateCandidate()
    {        
        if(candidateSpriteWrapper != null)
        {
            // Old children are destroyed first, so only one candidate figure exists under the
            // wrapper.
            GameObjectUtil.DestroyChildren(candidateSpriteWrapper);

            // The prefab name is built as "candidate_" + alignment + "_" + gender; if no prefab is
            // found, the wrapper is left empty and the animator reference keeps its old value.
            GameObject candidatePrefab = UnityResourceManager.instance.GetPrefabResource("candidate_" + CandidateManager.instance.GetAlignment() + "_" + CandidateManager.instance.GetGender(), true);
            if(candidatePrefab)
            {
                GameObject candidateCopyOfPrefab = UIUtil.AddChild(candidateSpriteWrapper.gameObject, candidatePrefab);
                m_candidateAnimator = candidateCopyOfPrefab.GetComponent<Animator>();
            }
        }
    }

    private void PopulateSelectCandidate()
    {
        // do not create grid items if an opponent is active
        if(CandidateManager.instance.candidateState == CandidateState.ElectionNotStarted && selectCandidateGridLayoutGroup != null && selectCandidateGridItemPrefab != null)
        {
            // The grid is rebuilt from scratch with one item per configured candidate, and only
            // while no election has started.
            GameObjectUtil.DestroyChildren(selectCandidateGridLayoutGroup.gameObject);

            List<CandidateItemConfig> candidates = CandidateManager.instance.config.candidates;
            if(candidates != null)
            {
                foreach(CandidateItemConfig candidate in candidates)
                {
                    GameObject selectCandidateGridItemGo = UIUtil.AddChild(selectCandidateGridLayoutGroup.gameObject, selectCandidateGridItemPrefab);
                    SelectCandidateGridItem selectCandidateGridItem = selectCandidateGridItemGo.GetComponent<SelectCandidateGridItem>();
                    if(selectCandidateGridItem != null)
                    {
                        selectCandidateGridItem.Populate(candidate);
                    }
                }
            }
        }
    }
#region OnClick Events
    private void RefreshSelectCandidate()
    {
        if(selectCandidateContainer != null)
        {
            // The candidate choice is visible only before an election starts and while selection
            // is not disabled.
            selectCandidateContainer.gameObject.SetActive(!disableCandidateSelection && CandidateManager.instance.candidateState == CandidateState.ElectionNotStarted);
        }
    }

    private void RefreshCandidate()
    {
        CandidateState candidateState = CandidateManager.instance.candidateState;

        // candidate button
        if(candidateContainer != null)
        {
            // The candidate and the progress panel appear in every state except
            // ElectionNotStarted, while the election progress appears only in Active.
            candidateContainer.SetActive(candidateState != CandidateState.ElectionNotStarted);
        }

        if(candidateProgressPanel != null)
        {
            candidateProgressPanel.gameObject.SetActive(candidateState != CandidateState.ElectionNotStarted);
        }

        if(electionProgressContainer != null)
        {
            electionProgressContainer.SetActive(candidateState == CandidateState.Active);
            if(electionGoal != null)
            {
                BigInteger display_goal = GameplayStatManager.instance.GetGameplayStatValue("election_goal");
                electionGoal.text = "$" + BigIntegerUtil.Abbreviate(display_goal, 3, true);
            }
            // The progress text and bar are updated only while the bar is visible in the
            // hierarchy.
            if(electionProgressBar != null && electionProgressBar.gameObject.activeInHierarchy)
            {
                if(electionProgressBarText != null)
                {
                    // At 100% or more, the text switches from the abbreviated dollar amount to the
                    // localized ready-to-elect text.
                    if(CandidateManager.instance.electionProgressPercent >= 100)
                    {
                        electionProgressBarText.text = LocalizationManager.instance.GetText("candidate_ready_to_elect");
                    }
                    else
                    {    
                        BigInteger electionProgress = CandidateManager.instance.GetElectionProgress();
                        electionProgressBarText.text = "$" + BigIntegerUtil.Abbreviate(electionProgress, 3, true);
                    }
                }

                electionProgressBar.maxValue = 100;
                // Increases are tweened, while decreases snap. For example, moving from 40 to 55
                // animates the bar, but a drop from 100 to 0 after an election is set at once.
                if(CandidateManager.instance.electionProgressPercent > electionProgressBar.currentValue)
                {
                    electionProgressBar.tweenValue = CandidateManager.instance.electionProgressPercent;
                }
                else
                {
                    electionProgressBar.currentValue = CandidateManager.instance.electionProgressPercent;
                }
            }
        }

        // click to elect
        if(candidateClickToElectContainer != null)
        {
            // Shown under the same condition that Update uses for automatic election: the state is
            // Active and progress is at least 100%.
            candidateClickToElectContainer.SetActive(candidateState == CandidateState.Active && CandidateManager.instance.electionProgressPercent >= 100);
            if(candidateClickToElectText != null && candidateClickToElectContainer.activeInHierarchy)
            {
                BigInteger electionGoal = GameplayStatManager.instance.GetGameplayStatValue("election_goal");
                // Fills the "funds" placeholder of the localized text with the abbreviated
                // election goal.
                m_cachedCandidateClickToElectedReplacements["funds"] = BigIntegerUtil.Abbreviate(electionGoal, 3, true);
                candidateClickToElectText.text = LocalizationManager.instance.GetText("candidate_click_to_elect", m_cachedCandidateClickToElectedReplacements);
            }
        }
        // ftue for candidate click
        if(ftueCandidateClick != null)
        {
            ftueCandidateClick.SetActive(showFTUECandidateClick);
        }
    }

    private void PopulateSpells()
    {
        // Reconciles the grid with the unlocked spells. Items whose config is still unlocked are
        // kept and struck from the list, all other items are destroyed, and a new item is spawned
        // for each spell left in the list. For example, with A, B and C unlocked and items A and D
        // present, D is destroyed and B and C are added.
        if(spellsGridLayoutGroup != null)
        {
            // destroy old dirty items
            List<SpellConfig> unlockedSpells = SpellManager.instance.GetUnlockedSpellConfigs();
            // Passing true also collects inactive items, so hidden items are reconciled too.
            SpellGridItem[] dirtySpells = spellsGridLayoutGroup.gameObject.GetComponentsInChildren<SpellGridItem>(true);
            if(dirtySpells != null)
            {
                foreach(SpellGridItem spellGridItem in dirtySpells)
                {
                    // skip if item already exists 
                    if(unlockedSpells.Contains(spellGridItem.spellConfig))
                    {
                        unlockedSpells.Remove(spellGridItem.spellConfig);
                    }
                    else
                    {
                        Destroy(spellGridItem.gameObject);
                    }
                }
            }

            // add new items
            foreach(SpellConfig unlockedSpell in unlockedSpells)
            {
                GameObject spellGridItemGO = UIUtil.AddChild(spellsGridLayoutGroup.gameObject, spellGridItemPrefab);
                SpellGridItem spellGridItem = spellGridItemGO.GetComponent<SpellGridItem>();
                if(spellGridItem != null)
                {
                    spellGridItem.Populate(unlockedSpell);
                }
            }
        }
    }

    private void RefreshSpells()
    {
        if(spellsGridLayoutGroup != null)
        {
            // Spells are hidden while disabled or before an election starts.
            spellsGridLayoutGroup.gameObject.SetActive(!(disableSpells || CandidateManager.instance.candidateState == CandidateState.ElectionNotStarted));
        }
    }

    public void OnCandidatePress()
    {
        // Nothing happens unless TapCandidate returns true. Then it elects at 100% or more, and
        // otherwise collects a click bonus and plays the money sound; on web it also plays the tap
        // music.
        if( CandidateManager.instance.TapCandidate() )
        {
            if ( CandidateManager.instance.electionProgressPercent >= 100 )
            {
                SimulateElectClick();
            }
            else
            {
                SimulateCollectClick();
                MonoBehaviourSingleton<AudioManager>.instance.Play( "money_fly" );
            }
            
            if(UIManager.instance.uiType == UIType.Web) 
                MonoBehaviourSingleton<AudioManager>.instance.PlayTapMusic();
        }
    }

    public void OnCandidateRelease()
    {
        if(candidateContainer != null)
        {
            // Returns the candidate container to its normal size when the press ends.
            candidateContainer.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// The particle effect plays only when a holder exists and an effect name is found for this
    /// candidate. The figure is then rebuilt for the new choice, and the music is refreshed on a
    /// DialogGrid if one is present.
    /// </summary>
    public void OnCandidateSelected(string candidateName)
    {
        string pfxToPlay = MonoBehaviourSingleton<PFXManager>.instance.GetSelectCandidatePfx(candidateName);
        if(pfxHolder != null && !string.IsNullOrEmpty(pfxToPlay))
        {
            MonoBehaviourSingleton<PFXManager>.instance.Play(pfxToPlay, pfxHolder);
        }
        MonoBehaviourSingleton<AudioManager>.instance.Play("purchase_upgrade");
        PopulateCandidate();

        DialogGrid dialogGrid = FindObjectOfType<DialogGrid>();
        if (dialogGrid)
        {
            dialogGrid.RefreshMusic();
        }
    }

    // this function simulates the click of candidate button to collect BigInteger, deprecating the old clicker
    public void SimulateCollectClick()
    {
        // Credits the click bonus to "Points" with the click suffix, adds 1 to the "clicks" stat,
        // spawns a fly-up label and fires both click animations.
        BigInteger clickBonus = GameplayStatManager.instance.GetClickBonus();
        MonoBehaviourSingleton<ResourceManager>.instance.ModifyResource("Points", clickBonus, CLICK_STAT_SUFFIXES);
        MonoBehaviourSingleton<UserManager>.instance.ModifySavedStat("clicks", 1);

        string bonusShown = "+$" + BigIntegerUtil.Abbreviate(clickBonus, 3, true);
        UIFlyUp.CreateAndAttachBonus(bonusShown, textFlyUpHolder, Color.white, 0.2f, Vector3.zero, null);

        if (candidateProgressBarAnimator)
        {
            // animator "click" is the same click trigger that the candidate uses
            candidateProgressBarAnimator.SetTrigger(m_animatorParameterClickId);
        }

        if (m_candidateAnimator)
        {
            m_candidateAnimator.SetTrigger(m_animatorParameterClickId);
        }
    }

    // this function simulate the click of candidate button to elect candidate
    private void SimulateElectClick()
    {
        // The reward is paid only when ElectCandidate returns true; the "election_goal" stat value
        // is what gets credited to "Points" with the election suffix.
        if(CandidateManager.instance.ElectCandidate())
        {
            BigInteger electionGold = GameplayStatManager.instance.GetGameplayStatValue("election_goal");
            MonoBehaviourSingleton<ResourceManager>.instance.ModifyResource("Points", electionGold, ELECTION_STAT_SUFFIXES);

            string bonusShown = "+$" + BigIntegerUtil.Abbreviate(electionGold, 3, true);
            UIFlyUp.CreateAndAttachBonus(bonusShown, textFlyUpHolder, Color.white, 0.2f, Vector3.zero, null);

            MonoBehaviourSingleton<AudioManager>.instance.Play("elected");
        }
    }
#endregion

    /// <summary>
    /// Receives the points change from the staffers callback and shows a label with the staffer
    /// icon only for gains; zero or negative deltas show nothing.
    /// </summary>
    public void OnStaffersClick(BigInteger pointsDelta)
    {
        if(textFlyUpHolder == null)
        {
            return;
        }

        // show flybonus if gain points
        if(pointsDelta > 0)
        {
            string bonusShown = "+$" + BigIntegerUtil.Abbreviate(pointsDelta, 3, true);
            Sprite itemIcon = SpriteManager.instance.GetSprite("StafferIcon");
            UIFlyUp.CreateAndAttachBonus(bonusShown, textFlyUpHolder, Color.white, 0.2f, STAFFER_FLYUP_OFFSET, itemIcon);
        }
    }

#region Candidate Elected Sequence
    private void StartCandidateElectedSequence()
    {
        // We are assuming that the candidate is ready to be elected. 
        StartCoroutine(AnimateCandidateElected());
    }

    /// <summary>
    /// Chooses the "BackgroundChange" trigger when a background name is recorded and the current
    /// and next level milestones have different backgrounds, and "RankUp" otherwise. It clears any
    /// pending "AchievementUnlocked" trigger before a background change.
    /// </summary>
    private IEnumerator AnimateCandidateElected()
    {
        if (m_candidateAnimator)
        {
            CandidateMilestoneConfig currentMilestoneConfig = CandidateManager.instance.GetCurrentMilestone(CandidateManager.instance.GetCandidateLevel());
            CandidateMilestoneConfig nextLevelMilestoneConfig = CandidateManager.instance.GetCurrentMilestone(CandidateManager.instance.GetCandidateLevel() + 1);
            
            if (currentMilestoneConfig != null)
            {
                bool hasBackgroundChanged = m_displayedBackgroundName != null && !string.IsNullOrEmpty(m_displayedBackgroundName) && currentMilestoneConfig.background != nextLevelMilestoneConfig.background;
                if (hasBackgroundChanged)
                {
                    m_candidateAnimator.ResetTrigger("AchievementUnlocked");
                    m_candidateAnimator.SetTrigger("BackgroundChange");
                }
                else 
                {
                    m_candidateAnimator.SetTrigger("RankUp");
                }
            }
        }

        if(candidateAnnouncementContainer)
        {
            // The announcement pops from scale 2 down to 1 with a bounce over 0.5 seconds. After
            // the 0.5 second wait, the panel's level-up animation plays to the end before the
            // announcement is hidden again.
            candidateAnnouncementContainer.SetActive(true);
            candidateAnnouncementContainer.transform.localScale = new Vector3(OPPONENT_ANNOUNCEMENT_SCALE, OPPONENT_ANNOUNCEMENT_SCALE, OPPONENT_ANNOUNCEMENT_SCALE);
            LeanTween.scale(candidateAnnouncementContainer, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBounce).setUseEstimatedTime(true);

            yield return new WaitForSeconds(0.5f);

            // animate the candidate
            if(candidateProgressPanel)
            {
                yield return candidateProgressPanel.StartCoroutine(candidateProgressPanel.AnimateLevelUp());
            }

            candidateAnnouncementContainer.SetActive(false);
        }
        // Always runs as the last step of the sequence, even when there is no announcement
        // container to animate.
        CandidateManager.instance.ReadyNextElection();
    }
#endregion

/// <summary>
/// Called by the manager's getting-ready callback.
/// </summary>
private void StartCandidateGettingReadySequence()
{
    StartCoroutine(AnimateCandidateGettingReady());
}

private IEnumerator AnimateCandidateGettingReady()
{
    // Refreshes the background for the new level and adds any newly unlocked spells before telling
    // the manager to start the next election.
    PopulateCandidateBackground();
    PopulateSpells();
    CandidateManager.instance.StartNextElection();

    yield return null;
}

    /// <summary>
    /// Called when a toaster is shown; the candidate plays its achievement animation if a figure
    /// exists.
    /// </summary>
    private void OnShowToaster()
    {
        if(m_candidateAnimator)
        {
            m_candidateAnimator.SetTrigger("AchievementUnlocked");
        }
    }
}
