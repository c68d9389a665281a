using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alvedex;

/// <summary>
/// Controls the traits dialog.
/// </summary>
public class TraitsDialog : BaseDialog
{
    /// <summary>
    /// Text showing how many trait slots are still free; header refresh is skipped when unassigned.
    /// </summary>
    [SerializeField]
    Text availableSlots;
    [SerializeField]
    GameObject traitsGridItemPrefab;
    [SerializeField]
    GridLayoutGroup availableTraitsGridItemLayout;
    [SerializeField]
    GridLayoutGroup lockedTraitsGridItemLayout;
    [SerializeField]
    GridLayoutGroup selectedTraitsGridItemLayout;

    /// <summary>
    /// On first display, refresh the dialog.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        // Subscribed in Start, not Awake, so the manager singleton is expected to exist by the
        // first frame.
        TraitsManager.instance.traitSelectedCallbacks += OnTraitSelected;
        // Each refresh destroys and rebuilds every grid, so selecting a trait re-runs the whole
        // dialog build.
        Refresh();
    }

    /// <summary>
    /// When the dialog is disposed, remove the delegates.
    /// </summary>
    protected void OnDestroy()
    {
        // Must mirror the subscription in Start, or the manager keeps calling Refresh on a
        // destroyed dialog.
        TraitsManager.instance.traitSelectedCallbacks -= OnTraitSelected;
    }

    /// <summary>
    /// Refreshes the dialog.
    /// </summary>
    private void Refresh()
    {
        RefreshHeaderPanel();
        RefreshAvailableTraitsContainer();
        RefreshLockedTraitsContainer();
        RefreshSelectedTraitsContainer();
    }

    /// <summary>
    /// Refreshes the header panel.
    /// </summary>
    private void RefreshHeaderPanel()
    {
        // Set the available traits count
		if (availableSlots != null)
		{
            var args = new Dictionary<string, string>();
            args.Add("slots", TraitsManager.instance.GetAvailableTraitSlots().ToString());
			availableSlots.text = LocalizationManager.instance.GetText("traits_available", args).ToUpper();
		}
    }

    /// <summary>
    /// Refreshes the available traits container.
    /// </summary>
    private void RefreshAvailableTraitsContainer()
    {
        // Both the prefab and the target grid are required; if either is unassigned this container
        // is left as it is.
        if (traitsGridItemPrefab != null && availableTraitsGridItemLayout != null)
        {
            // First, destroy all the children
            GameObjectUtil.DestroyChildren(availableTraitsGridItemLayout.gameObject);

            // Then, fetch the list of traits in real-time and build the UI
            var availableTraitItemConfigs = TraitsManager.instance.GetAvailableTraitItemConfigs();
            foreach (var traitItemConfig in availableTraitItemConfigs)
            {
                // Children are rebuilt from scratch, so any per-item state on the old children is
                // lost.
                var childGameObject = UIUtil.AddChild(availableTraitsGridItemLayout.gameObject, traitsGridItemPrefab, false);

                var traitsGridItem = childGameObject.GetComponent<TraitsGridItem>();
                // Items without a TraitsGridItem component stay in the grid unpopulated.
                if (traitsGridItem != null)
                {
                    traitsGridItem.Populate(traitItemConfig, TraitsGridItem.TraitState.Available);
                }
            }
        }
    }

    /// <summary>
    /// Refreshes the locked traits container.
    /// </summary>
    private void RefreshLockedTraitsContainer()
    {
        if (traitsGridItemPrefab != null && lockedTraitsGridItemLayout != null)
        {
            // First, destroy all the children
            GameObjectUtil.DestroyChildren(lockedTraitsGridItemLayout.gameObject);

            // Then, fetch the list of traits in real-time and build the UI
            var lockedTraitItemConfigs = TraitsManager.instance.GetLockedTraitItemConfigs();
            foreach (var traitItemConfig in lockedTraitItemConfigs)
            {
                // Locked traits whose alignment or gender prerequisite fails are hidden entirely
                // rather than shown as locked.
                if (FilterLockedTrait(traitItemConfig))
                {
                    continue;
                }

                var childGameObject = UIUtil.AddChild(lockedTraitsGridItemLayout.gameObject, traitsGridItemPrefab, false);

                var traitsGridItem = childGameObject.GetComponent<TraitsGridItem>();
                if (traitsGridItem != null)
                {
                    traitsGridItem.Populate(traitItemConfig, TraitsGridItem.TraitState.Locked);
                }
            }
        }
    }

    /// <summary>
    /// Refreshes the selected traits container.
    /// </summary>
    private void RefreshSelectedTraitsContainer()
    {
        if (traitsGridItemPrefab != null && selectedTraitsGridItemLayout != null)
        {
            // First, destroy all the children
            GameObjectUtil.DestroyChildren(selectedTraitsGridItemLayout.gameObject);

            // Then, fetch the list of traits in real-time and build the UI
            var selectedTraitItemConfigs = TraitsManager.instance.GetSelectedTraitItemConfigs();
            foreach (var traitItemConfig in selectedTraitItemConfigs)
            {
                var childGameObject = UIUtil.AddChild(selectedTraitsGridItemLayout.gameObject, traitsGridItemPrefab, false);

                var traitsGridItem = childGameObject.GetComponent<TraitsGridItem>();
                if (traitsGridItem != null)
                {
                    traitsGridItem.Populate(traitItemConfig, TraitsGridItem.TraitState.Selected);
                }
            }
        }
    }

    /// <summary>
    /// Called when a trait has been selected.
    /// </summary>
    private void OnTraitSelected(TraitItemConfig config)
    {
    	// The selected config is ignored; the whole dialog is rebuilt from the manager's current
    	// lists.
    	Refresh();
    }

    /// <summary>
    /// Returns true when the locked trait should be hidden: any failing "hasAlignment" or
    /// "candidateGender" prerequisite hides it.
    /// </summary>
    private bool FilterLockedTrait(TraitItemConfig config)
    {
        // A single failing entry is enough; other prerequisite kinds are not checked here.
        if (PrerequisiteHelper.HasPrerequisite(config.prereqs, "hasAlignment"))
        {
            var prereqs = PrerequisiteHelper.GetPrerequisites(config.prereqs, "hasAlignment");
            if (prereqs != null)
            {
                foreach (Dictionary<string, object> prereq in prereqs)
                {
                    if (!PrerequisiteHelper.CheckPrerequisite(prereq))
                    {
                        return true;
                    }
                }
            }
        }

        if (PrerequisiteHelper.HasPrerequisite(config.prereqs, "candidateGender"))
        {
            var prereqs = PrerequisiteHelper.GetPrerequisites(config.prereqs, "candidateGender");
            if (prereqs != null)
            {
                foreach (Dictionary<string, object> prereq in prereqs)
                {
                    if (!PrerequisiteHelper.CheckPrerequisite(prereq))
                    {
                        return true;
                    }
                }
            }
        }

        // No alignment or gender prerequisite failed, so the trait is shown as locked.
        return false;
    }
}
