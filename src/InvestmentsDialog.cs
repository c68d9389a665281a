/*
 * Investment list dialog that registers itself as a static instance. Once the user, resource and
 * investment managers are initialized, it fills its grid with one item per unlocked investment. It
 * also exposes first-time-flow switches that other code sets on items by investment name. Populate
 * is a coroutine that polls each frame and sets populated once the grid is built. Returning to
 * this dialog from the stack can force its notification dots to re-evaluate.
 */
using Alvedex;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class InvestmentsDialog : BaseDialog, IEnumeratorPopulate
{
    public UnityEngine.UI.GridLayoutGroup investmentsGridLayoutGroup;
    public InvestmentGridItem investmentGridItemPrefab;

    /// <summary>
    /// Stays false until the Populate coroutine has built the grid. Calling PopulateInvestments
    /// directly does not set it.
    /// </summary>
    public bool populated { get; private set; }

    // ================================================================================
    // INSTANCE
    // ================================================================================

    public static InvestmentsDialog instance { get; private set; }

    // ================================================================================
    // EVENTS
    // ================================================================================

    protected override void Awake()
    {
        base.Awake();

        if (instance == null)
        {
            // The first dialog to wake keeps the instance. Later ones only log a warning and can
            // be reached only through a direct reference.
            instance = this;
        }
        else
        {
            Debug.LogWarning("Multiple InvestmentsDialog detected.");
        }
    }

    private void OnDestroy()
    {
        // Only the dialog that is the instance clears it; a destroyed duplicate leaves it.
        if (instance == this)
        {
            instance = null;
        }
    }

    public override void OnUnstack(bool refreshDialog = false)
    {
        base.OnUnstack(refreshDialog);

        // Only a refresh request forces the dots to process; a plain unstack leaves them as they
        // were.
        if (refreshDialog)
        {
            UINotificationDot[] notificationDots = GetComponentsInChildren<UINotificationDot>();
            if (notificationDots != null)
            {
                foreach(UINotificationDot notificationDot in notificationDots)
                {
                    notificationDot.ForceProcess();
                }
            }
        }
    }

    // ================================================================================
    // ENUMERATORS
    // ================================================================================

    public IEnumerator Populate()
    {
        // Checks once per frame until all three managers report initialized. If one never does,
        // the grid is never built.
        while (!MonoBehaviourSingleton<UserManager>.instance.initialized || !MonoBehaviourSingleton<ResourceManager>.instance.initialized || !MonoBehaviourSingleton<InvestmentManager>.instance.initialized)
        {
            yield return null;
        }

        PopulateInvestments();

        populated = true;
    }

    // ================================================================================
    // UI
    // ================================================================================

    public void PopulateInvestments()
    {
        if (investmentsGridLayoutGroup != null)
        {
            GameObjectUtil.DestroyChildren(investmentsGridLayoutGroup.gameObject);
            // Only unlocked configs are listed. Null entries are skipped below, so one bad entry
            // does not stop the rest.
            List<InvestmentItemConfig> investmentConfigs = MonoBehaviourSingleton<InvestmentManager>.instance.GetUnlockedInvestmentConfigs();
            if (investmentConfigs != null)
            {
                foreach (InvestmentItemConfig investmentConfig in investmentConfigs)
                {
                    if (investmentConfig == null)
                    {
                        continue;
                    }

                    // Each child is created from the prefab's GameObject and then populated with
                    // its config.
                    GameObject childObject = UIUtil.AddChild(investmentsGridLayoutGroup.gameObject, investmentGridItemPrefab.gameObject, false);
                    InvestmentGridItem item = childObject.GetComponent<InvestmentGridItem>();
                    if (item != null)
                    {
                        item.Populate(investmentConfig);
                    }
                }
            }
        }
    }

    public void ToggleFTUEInvestmentClick(string investmentName, bool toggle)
    {
        if (investmentsGridLayoutGroup != null)
        {
            InvestmentGridItem[] items = investmentsGridLayoutGroup.gameObject.GetComponentsInChildren<InvestmentGridItem>();
            foreach (InvestmentGridItem item in items)
            {
                // Every item whose config name matches gets the flag, so all items sharing a name
                // are switched. Only active items are found.
                if (item.investmentConfig.name == investmentName)
                {
                    item.showFTUEInvestmentClick = toggle;
                }
            }
        }
    }

    public void ToggleFTUEPurchaseLock(string investmentName, bool toggle)
    {
        if (investmentsGridLayoutGroup != null)
        {
            InvestmentGridItem[] items = investmentsGridLayoutGroup.gameObject.GetComponentsInChildren<InvestmentGridItem>();
            foreach (InvestmentGridItem item in items)
            {
                if (item.investmentConfig.name == investmentName)
                {
                    // Sets the purchase-lock flag on matching items, in the same way as the click
                    // hint above.
                    item.isFTUEPurchaseLocked = toggle;
                }
            }
        }
    }

    public void ToggleForceShowPerSec()
    {
        if (investmentsGridLayoutGroup != null)
        {
            InvestmentGridItem[] items = investmentsGridLayoutGroup.gameObject.GetComponentsInChildren<InvestmentGridItem>();
            foreach (InvestmentGridItem item in items)
            {
                // Applies to every active item, whatever its investment.
                item.ToggleForceShowPerSec();
            }
        }
    }
}
