using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Alvedex;

/// <summary>
/// Controls the upgrades dialog.
/// </summary>
public class UpgradesDialog : BaseDialog, IEnumeratorPopulate
{
    #region variables
    /// <summary>
    /// Only the first instance is kept; later ones only log a warning and never become the
    /// instance.
    /// </summary>
    public static UpgradesDialog instance { get; private set; }

    public bool populated { get; private set; }

    /// <summary>
    /// Endorsement and upgrade text and sorting are refreshed at most once per second of real time.
    /// </summary>
    private const float UPDATE_INTERVAL = 1f;
    private float m_lastUpdateTime;

    [SerializeField]
    GameObject traitsContainer;
    [SerializeField]
    Text availableTraitSlots;
    [SerializeField]
    Text traitUnlockInfo;

    [SerializeField]
    GameObject endorsementsContainer;
    [SerializeField]
    Text endorsementsHeader;
    [SerializeField]
    Text endorsementsInfo;

    [SerializeField]
    GameObject upgradesContainer;
    [SerializeField]
    Text upgradesHeader;
    [SerializeField]
    GridLayoutGroup upgradesGridLayout;
    [SerializeField]
    UpgradeGridItem upgradeGridItem;

    private bool m_traitsPopulated;
    private bool m_endorsementsPopulated;

    #endregion // variables

    #region startup
    /// <summary>
    /// Setup on awake.
    /// </summary>
    protected override void Awake ()
    {
        base.Awake();
        // Subscribed in Awake so events that fire before Populate finishes are still received.
        UpgradeManager.instance.upgradePurchasedCallbacks += OnPurchaseUpgradeSuccess;
        CandidateManager.instance.onAlignmentUpdatedCallbacks += OnAlignmentUpdated;
        CandidateManager.instance.onCandidateGettingReadyCallbacks += OnCandidateGettingReady;
        TraitsManager.instance.traitSelectedCallbacks += OnTraitSelected;
        EndorsementManager.instance.skillUpdatedCallbacks += OnSkillUpdated;
        EndorsementManager.instance.pointsReclaimedCallbacks += OnPointsReclaimed;

        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning("Multiple UpgradesDialog detected.");
        }
    }

    private void Update()
    {
        // Periodic refresh waits until Populate has finished, so the grid is never sorted while it
        // is still being built.
        if(populated && GameManager.IsReady())
        {
            // Only refresh the dialog at an update interval
            float time = Time.realtimeSinceStartup;
            // Real time is used, so the interval still passes while the game is paused or
            // time-scaled.
            if (time > m_lastUpdateTime + UPDATE_INTERVAL)
            {
                RefreshEndorsements();
                RefreshUpgrades();
                m_lastUpdateTime = time;
            }
        }
    }

    private void OnDestroy()
    {
        // Cleared so the static instance does not point at a destroyed dialog; a duplicate leaves
        // the first dialog's instance in place.
        if (instance == this)
        {
            instance = null;
        }

        UpgradeManager.instance.upgradePurchasedCallbacks -= OnPurchaseUpgradeSuccess;
        CandidateManager.instance.onAlignmentUpdatedCallbacks -= OnAlignmentUpdated;
        CandidateManager.instance.onCandidateGettingReadyCallbacks -= OnCandidateGettingReady;
        TraitsManager.instance.traitSelectedCallbacks -= OnTraitSelected;
        EndorsementManager.instance.skillUpdatedCallbacks -= OnSkillUpdated;
        EndorsementManager.instance.pointsReclaimedCallbacks -= OnPointsReclaimed;
    }

    /// <summary>
    /// Returning to this dialog re-sorts upgrades, because affordability may have changed while
    /// another dialog was on top.
    /// </summary>
    public override void OnUnstack(bool refreshDialog = false)
    {
        RefreshUpgrades();
    }

    public IEnumerator Populate()
    {
        // Wait for these managers to be initialized first so that it doesn't rely on yield returns
        while (!UpgradeManager.instance.initialized || !TraitsManager.instance.initialized || !EndorsementManager.instance.initialized)
        {
            yield return null;
        }

        // The sections are built in order, each finishing before the next starts.
        yield return StartCoroutine(PopulateTraits());
        yield return StartCoroutine(PopulateEndorsements());
        yield return StartCoroutine(PopulateUpgrades());

        // Set only after all three sections exist; Update relies on it.
        populated = true;

        MonoBehaviourSingleton<FTUEManager>.instance.TryTriggerUpgradesFTUE();
    }
    #endregion // startup

    #region trait methods
    private IEnumerator PopulateTraits()
    {
        bool traitsEnabled = TraitsManager.instance.IsFeatureEnabled();

        // Toggle on / off
        if (traitsContainer != null)
        {
            // The container is hidden when the feature is off, but is re-enabled only through a
            // later PopulateTraits.
            traitsContainer.SetActive(traitsEnabled);
        }

        // Then, fetch the traits info in real-time and build the UI
        if (traitsEnabled && !m_traitsPopulated)
        {
            RefreshTraits();
            m_traitsPopulated = true;
        }

        yield return null;
    }

    private void RefreshTraits()
    {
        var args = new Dictionary<string, string>();

        // Set the available traits count
		if (availableTraitSlots != null)
		{
            args.Clear();
            args.Add("slots", TraitsManager.instance.GetAvailableTraitSlots().ToString());
			availableTraitSlots.text = LocalizationManager.instance.GetText("traits_available", args).ToUpper();
		}

        // Set the unlock info
        if (traitUnlockInfo != null)
        {
            args.Clear();

            // Zero or less means no more slots to unlock, which shows the "full" text.
            int count = TraitsManager.instance.GetElectionsToNextTraitSlotUnlock();
            if (count > 0)
            {
                args.Add("count", count.ToString());
                // Singular and plural texts are separate keys, for example 1 election against 3
                // elections.
                if (count == 1)
                {
                    traitUnlockInfo.text = LocalizationManager.instance.GetText("traits_unlock_info_singular", args);
                }
                else
                {
                    traitUnlockInfo.text = LocalizationManager.instance.GetText("traits_unlock_info_plural", args);
                }
            }
            else
            {
                traitUnlockInfo.text = LocalizationManager.instance.GetText("traits_unlock_info_full", null);
            }
        }
    }

    /// <summary>
    /// Ensure the trait items are generated once the game is loaded.
    /// </summary>
    private void OnCandidateGettingReady()
    {
        // Update instead of populating since newer traits may get unlocked from moving from
        // WorkingAdult -> LegaLeader or vice versa
        if (m_traitsPopulated)
        {
            RefreshTraits();
        }
        else if (TraitsManager.instance.IsFeatureEnabled())
        {
            StartCoroutine(PopulateTraits());
        }
    }

    private void OnTraitSelected(TraitItemConfig config)
    {
        if (m_traitsPopulated)
        {
            RefreshTraits();
        }
    }
    #endregion // trait methods

    #region endorsement methods
    private IEnumerator PopulateEndorsements()
    {
        bool endorsementsEnabled = EndorsementManager.instance.IsFeatureEnabled();

        // Toggle on / off
        if (endorsementsContainer != null)
        {
            endorsementsContainer.SetActive(endorsementsEnabled);
        }

        // Then, fetch the endorsements info in real-time and build the UI
        if (endorsementsEnabled && !m_endorsementsPopulated)
        {
            RefreshEndorsements();
            m_endorsementsPopulated = true;
        }

        yield return null;
    }

    private void RefreshEndorsements()
    {
        var args = new Dictionary<string, string>();

        // Populate header text
        if (endorsementsHeader != null)
        {
            args.Clear();
            // Formatted with group separators, for example 1234567 becomes 1,234,567.
            args.Add("points", EndorsementManager.instance.GetAvailablePoints().ToString("#,###,##0"));
            endorsementsHeader.text = LocalizationManager.instance.GetText("endorsements_available", args).ToUpper();
        }

        // Populate info text
        if (endorsementsInfo != null)
        {
            if (EndorsementManager.instance.ArePointsMaxedOut())
            {
                endorsementsInfo.text = LocalizationManager.instance.GetText("endorsements_info_maxed", null);
            }
            else
            {
                args.Clear();
                args.Add("points", EndorsementManager.instance.potentialPoints.ToString("#,###,##0"));

                // Exactly one potential point picks the singular text; 0 and above 1 use the
                // plural.
                string localizationKey = EndorsementManager.instance.potentialPoints == 1 ? "endorsements_info_singular" : "endorsements_info_plural";
                endorsementsInfo.text = LocalizationManager.instance.GetText(localizationKey, args);
            }
        }
    }

    public void OnSkillUpdated(EndorsementSkillConfig skillConfig)
    {
        if (m_endorsementsPopulated)
        {
            RefreshEndorsements();
        }
    }

    public void OnPointsReclaimed()
    {
        if (m_endorsementsPopulated)
        {
            RefreshEndorsements();
        }
    }

    private void OnAlignmentUpdated()
    {
        // Only triggers the first build; refreshes after that come from the skill and points
        // callbacks.
        if (!m_endorsementsPopulated && EndorsementManager.instance.IsFeatureEnabled())
        {
            StartCoroutine(PopulateEndorsements());
        }
    }
    #endregion // endorsement methods

    #region upgrade methods
    private IEnumerator PopulateUpgrades()
    {
        // First, destroy all the children
        if (upgradesGridLayout != null)
        {
            // The grid is cleared first, so calling Populate again does not duplicate items.
            GameObjectUtil.DestroyChildren(upgradesGridLayout.gameObject);

            // Then, fetch the list of upgrades in real-time and build the UI
            var upgradeItemConfigs = UpgradeManager.instance.GetPurchasableUpgradeItemConfigs();
            if (upgradeItemConfigs != null)
            {
                foreach (var upgradeConfig in upgradeItemConfigs)
                {
                    AddUpgradeGridItem(upgradeConfig);
                }
            }
        }

        // Waits a frame before sorting, after the new children have been added.
        yield return null;

        RefreshUpgrades();

        yield return null;
    }

    private void RefreshUpgrades()
    {
        // Set the purchased upgrade count
        if (upgradesHeader != null)
        {
            var args = new Dictionary<string, string>();
            args.Add("amount", UpgradeManager.instance.GetCurrentUpgradesCount().ToString());
            upgradesHeader.text = LocalizationManager.instance.GetText("upgrades_header", args);
        }

        // Sort the grid items
        if (upgradesGridLayout != null)
        {
            List<PurchasableGridItem> gridItems = new List<PurchasableGridItem>();
            foreach (Transform child in upgradesGridLayout.transform)
            {
                PurchasableGridItem gridItem = child.GetComponent<PurchasableGridItem>();
                if (gridItem != null)
                {
                    gridItems.Add(gridItem);
                }
            }
            // Sibling order is rewritten to match the sort, which is how the grid layout shows the
            // order.
            gridItems.Sort(UpgradeGridSort);

            int index = 0;
            foreach (PurchasableGridItem gridItem in gridItems)
            {
                gridItem.transform.SetSiblingIndex(index);
                index++;
            }
        }
    }
    #endregion // upgrade methods

    #region click methods
    /// <summary>
    /// Callback when the Traits button has been clicked.
    /// Opens the Traits dialog.
    /// </summary>
    public void OnTraitsClick()
    {
        MonoBehaviourSingleton<DialogManager>.instance.StackDialog<TraitsDialog>();

        // Attempt to trigger the FTUE
        MonoBehaviourSingleton<FTUEManager>.instance.TryTriggerTraitsFTUE();
    }

    /// <summary>
    /// Callback when the Traits help button has been clicked.
    /// </summary>
    public void OnTraitsInfo()
    {
        GameHelpDialog gameHelpDialog = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<GameHelpDialog>();
        gameHelpDialog.Populate("traits");
    }

    /// <summary>
    /// Callback when the Endorsements button has been clicked.
    /// Opens the Endorsements dialog.
    /// </summary>
    public void OnEndorsementsClick()
    {
        MonoBehaviourSingleton<DialogManager>.instance.StackDialog<EndorsementDialog>();

        // Attempt to trigger the FTUE
        MonoBehaviourSingleton<FTUEManager>.instance.TryTriggerEndorsementsFTUE();
    }

    /// <summary>
    /// Callback when the Endorsements help button has been clicked.
    /// </summary>
    public void OnEndorsementsInfo()
    {
        GameHelpDialog gameHelpDialog = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<GameHelpDialog>();
        gameHelpDialog.Populate("endorsements");
    }

    /// <summary>
    /// Callback when the Upgrades help button has been clicked.
    /// </summary>
    public void OnUpgradesInfo()
    {
        GameHelpDialog gameHelpDialog = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<GameHelpDialog>();
        gameHelpDialog.Populate("upgrades");
    }

    /// <summary>
    /// Adds an upgrade item if it's unique and refreshes the layout.
    /// </summary>
    public void PushNewUpgrade(UpgradeItemConfig upgradeConfig)
    {
        // Check whether it's contained
        UpgradeGridItem[] gridItems = upgradesGridLayout.GetComponentsInChildren<UpgradeGridItem>();
        foreach (var gridItem in gridItems)
        {
            // Matched by config name; a name already in the grid is not added again.
            if (gridItem.upgradeConfig.name == upgradeConfig.name)
            {
                // Don't add to the list since it shouldn't grow
                return;
            }
        }

        AddUpgradeGridItem(upgradeConfig);
        RefreshUpgrades();
    }

    private void AddUpgradeGridItem(UpgradeItemConfig upgradeConfig)
    {
        if (upgradeConfig != null && upgradesGridLayout != null && upgradeGridItem != null)
        {
            var childGameObject = UIUtil.AddChild(upgradesGridLayout.gameObject, upgradeGridItem.gameObject, false);

            var newGridItem = childGameObject.GetComponent<UpgradeGridItem>();
            newGridItem.Populate(upgradeConfig);
        }
    }

    /// <summary>
    /// Goes through grid order, which is sorted purchasable first and then by cost, and buys while
    /// the running point total stays affordable.
    /// </summary>
    public void PurchaseAllAvailableUpgrades()
    {
        if (upgradesGridLayout != null)
        {
            List<string> listToPurchase = new List<string>();
            BigInteger totalCost = new BigInteger(0);

            UpgradeGridItem[] gridItems = upgradesGridLayout.GetComponentsInChildren<UpgradeGridItem>();
            foreach (var gridItem in gridItems)
            {
                // Upgrades priced without "Points" are skipped and add nothing to the total.
                if (!gridItem.upgradeConfig.cost.ContainsKey("Points"))
                {
                    continue;
                }

                // Cumulative total: with 500 points and costs 100, 300, 200, the first two are
                // bought (400) and 600 stops the loop.
                totalCost = totalCost + gridItem.upgradeConfig.cost["Points"];
                if (!MonoBehaviourSingleton<ResourceManager>.instance.HasResourceAmount("Points", totalCost))
                {
                    // Stops at the first unaffordable item, so cheaper items after it are not
                    // bought.
                    break;
                }

                listToPurchase.Add(gridItem.upgradeConfig.name);
            }

            // Purchases happen after the scan, because each purchase fires callbacks that destroy
            // and re-sort grid items.
            foreach (var name in listToPurchase)
            {
                UpgradeManager.instance.PurchaseUpgrade(name);
            }
        }
    }
    #endregion // click methods

    #region callbacks
    /// <summary>
    /// Called when an upgrade item has been purchased.
    /// </summary>
    private void OnPurchaseUpgradeSuccess(UpgradeItemConfig config)
    {
        // Marks the dialog for a refresh when the player comes back to it.
        m_refreshDialogOnBack = true;

        // Remove the grid item if it's already been maxed out
        MonoBehaviourSingleton<AudioManager>.instance.Play("purchase_upgrade");
        // Searches the whole dialog, not only the upgrades grid.
        UpgradeGridItem[] gridItems = GetComponentsInChildren<UpgradeGridItem>();
        foreach (var gridItem in gridItems)
        {
            var itemConfig = gridItem.upgradeConfig;
            if (itemConfig != null)
            {
                // Items are removed once finished or once their prerequisites no longer hold.
                if (UpgradeManager.instance.HasCompletedUpgrade(itemConfig.name) ||
                    !PrerequisiteHelper.CheckPrerequisites(itemConfig.prereqs))
                {
                    Destroy(gridItem.gameObject);
                }
            }
            else
            {
                // Sometimes we encounter the value reference not being null but the item being a null set. This should
                // not happen since a null pointer exception would've been thrown if we attempt to access the att
                // directly, but that doesn't seem to be the case.
                Destroy(gridItem.gameObject);
            }
        }

        RefreshUpgrades();
    }

    /// <summary>
    /// Comparator for upgrade grid items.
    /// </summary>
    private int UpgradeGridSort(PurchasableGridItem t1, PurchasableGridItem t2)
    {
        // Sort by purchasability
        if (t1.CanPurchase() && !t2.CanPurchase())
        {
            return -1;
        }
        else if (t2.CanPurchase() && !t1.CanPurchase())
        {
            return 1;
        }

        // Sort by cost
        if (t1.GetCostAmount() > t2.GetCostAmount())
        {
            return 1;
        }
        else if (t1.GetCostAmount() < t2.GetCostAmount())
        {
            return -1;
        }

        // Otherwise, sort by name
        return new CaseInsensitiveComparer().Compare(t1.GetUniqueName(), t2.GetUniqueName());
    }
    #endregion // callbacks
}
