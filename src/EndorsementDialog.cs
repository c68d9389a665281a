/*
 * Shows the endorsement screen: a header with available and total points, a grid with one item per
 * endorsement config for the candidate's current alignment, and a footer expand/collapse icon.
 * Start subscribes to the endorsement manager's skill-updated and points-reclaimed callbacks, then
 * builds everything once. OnDestroy removes those subscriptions so the manager does not keep
 * calling a destroyed dialog. Each callback refreshes the header and the existing grid items in
 * place and does not rebuild the grid. Reclaiming goes through a confirm dialog, and the manager's
 * later reclaim callback drives the refresh.
 */
using Alvedex;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class EndorsementDialog : BaseDialog
{
    [SerializeField]
    private Text availablePoints;
    [SerializeField]
    private GameObject endorsementsContainer;
    [SerializeField]
    private GameObject endorsementGridItemPrefab;
    [SerializeField]
    private Image expandCollapseIcon;
    [SerializeField]
    private Sprite expandSprite;
    [SerializeField]
    private Sprite collapseSprite;

    /// <summary>
    /// Expand state. It starts false, and the footer icon reads it, so the dialog opens showing the
    /// collapse sprite.
    /// </summary>
    private bool m_expandSkills = false;

    // ================================================================================
    // EVENTS
    // ================================================================================

    protected override void Start()
    {
        base.Start();

        MonoBehaviourSingleton<EndorsementManager>.instance.skillUpdatedCallbacks += OnSkillUpdated;
        MonoBehaviourSingleton<EndorsementManager>.instance.pointsReclaimedCallbacks += OnPointsReclaimed;

        // The subscriptions are added before the first build, so an update raised after this point
        // is not missed.
        Populate();
    }

    protected void OnDestroy()
    {
        MonoBehaviourSingleton<EndorsementManager>.instance.skillUpdatedCallbacks -= OnSkillUpdated;
        MonoBehaviourSingleton<EndorsementManager>.instance.pointsReclaimedCallbacks -= OnPointsReclaimed;
    }

    // ================================================================================
    // UI
    // ================================================================================

    private void Populate()
    {
        RefreshHeaderPanel();
        PopulateScrollPanel();
        RefreshFooterPanel();
    }

    /// <summary>
    /// Used by the callbacks. Items built by PopulateScrollPanel are refreshed rather than
    /// recreated, and the footer is left unchanged.
    /// </summary>
    private void Refresh()
    {
        RefreshHeaderPanel();
        RefreshScrollPanel();
    }

    private void RefreshHeaderPanel()
    {
        if (availablePoints != null)
        {
            Dictionary<string, string> replacements = new Dictionary<string, string>();
            // The format groups thousands: 1234567 becomes "1,234,567", and 0 becomes "0" because
            // of the trailing 0 placeholder.
            replacements.Add("available", MonoBehaviourSingleton<EndorsementManager>.instance.GetAvailablePoints().ToString("#,###,##0"));
            replacements.Add("total", MonoBehaviourSingleton<EndorsementManager>.instance.totalPoints.ToString("#,###,##0"));
            availablePoints.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("endorsements_available_and_total", replacements);
        }
    }

    private void PopulateScrollPanel()
    {
        if (endorsementGridItemPrefab != null && endorsementsContainer != null)
        {
            // Old children are destroyed first, so rebuilding never leaves duplicate items.
            GameObjectUtil.DestroyChildren(endorsementsContainer);

            // Alignment is read only here. Refresh does not read it again, so items for another
            // alignment appear only after another populate.
            string alignment = MonoBehaviourSingleton<CandidateManager>.instance.GetAlignment();
            List<EndorsementItemConfig> endorsementItemConfigs = MonoBehaviourSingleton<EndorsementManager>.instance.GetEndorsementItemConfigsByAlignment(alignment);

            foreach (EndorsementItemConfig endorsementItemConfig in endorsementItemConfigs)
            {
                GameObject childObject = UIUtil.AddChild(endorsementsContainer, endorsementGridItemPrefab, false);
                EndorsementGridItem item = childObject.GetComponent<EndorsementGridItem>();
                if (item != null)
                {
                    item.Populate(endorsementItemConfig);
                }
            }
        }
    }

    private void RefreshScrollPanel()
    {
        if (endorsementsContainer != null)
        {
            // By default only active children are returned, so inactive items are not refreshed.
            EndorsementGridItem[] endorsementGridItems = endorsementsContainer.GetComponentsInChildren<EndorsementGridItem>();
            foreach (EndorsementGridItem endorsementGridItem in endorsementGridItems)
            {
                endorsementGridItem.Refresh();
            }
        }
    }

    private void RefreshFooterPanel()
    {
        if (expandCollapseIcon != null)
        {
            expandCollapseIcon.sprite = m_expandSkills ? expandSprite : collapseSprite;
        }
    }

    // ================================================================================
    // CALLBACKS
    // ================================================================================

    public void OnSkillUpdated(EndorsementSkillConfig skillConfig)
    {
        Refresh();
    }

    public void OnPointsReclaimed()
    {
        Refresh();
    }

    public void OnReclaimClick()
    {
        ConfirmDialog.Options options = new ConfirmDialog.Options();
        options.messageText = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ConfirmMessage_ReclaimEndorsementPoints");
        // Accepting only calls the manager. The dialog's own refresh comes from the
        // pointsReclaimed callback it subscribed to.
        options.acceptButtonCallback = delegate ()
        {
            MonoBehaviourSingleton<EndorsementManager>.instance.ReclaimPoints();
        };
        DialogHelper.DisplayFancyConfirm(options, UncleSamState.Neutral_Idle);
    }

    public void OnExpandCollapseClick()
    {
        if (endorsementsContainer != null)
        {
            EndorsementGridItem[] endorsementGridItems = endorsementsContainer.GetComponentsInChildren<EndorsementGridItem>();
            foreach (EndorsementGridItem endorsementGridItem in endorsementGridItems)
            {
                // Each item gets the flag's value before it flips. For example, the first click
                // passes false, then the flag becomes true and the footer shows the expand sprite.
                endorsementGridItem.ToggleSkillsContainer(m_expandSkills);
            }
        }
        m_expandSkills = !m_expandSkills;
        RefreshFooterPanel();
    }
}
