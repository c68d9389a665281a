/*
 * Shows one trait as a grid cell. Populate stores the config and state, sets the icon and the
 * upper-cased localized title, then Refresh fills the info area and the select area. A Locked
 * trait lists its missing prerequisites, while any other state shows a description taken from an
 * effect built from the config. Update then rebuilds that description about once a second while
 * the game is ready. Populate must run before the first interval elapses, because traitState
 * defaults to Available and the refresh reads traitConfig.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alvedex;

public class TraitsGridItem : MonoBehaviour
{
    private const float REFRESH_INTERVAL = 1.0f;

    public enum TraitState { Available = 0, Locked, Selected };

    [SerializeField]
    private Image traitIcon = null;

    [SerializeField]
    private Text traitName = null;

    [SerializeField]
    private Text traitDesc = null;

    [SerializeField]
    private Text traitPrereqs = null;

    [SerializeField]
    private Button selectButton = null;

    [SerializeField]
    private GameObject selectedCheckmark = null;

    /// <summary>
    /// Accumulates frame time between periodic refreshes of the info container.
    /// </summary>
    private float m_refreshTimer = 0f;

    public TraitItemConfig traitConfig { get; private set; }

    public TraitState traitState { get; private set; }

    private void Update()
    {
        if (GameManager.IsReady())
        {
            m_refreshTimer += Time.deltaTime;
            // The timer is set back to zero rather than reduced by the interval, so any overshoot
            // is dropped and refreshes are at least one second apart.
            if (m_refreshTimer >= REFRESH_INTERVAL)
            {
                // Refresh info container only if it's not locked so it doens't show description although there aren't any effects.
                if (traitState != TraitState.Locked)
                {
                    RefreshInfoContainer();
                }

                m_refreshTimer = 0f;
            }
        }
    }

    public void Populate(TraitItemConfig config, TraitState state)
    {
        traitConfig = config;
        // traitState is only assigned here, so the state shown changes only when Populate is
        // called again.
        traitState = state;

        if (traitIcon != null)
        {
            // Icon and title depend only on the config name, so they are set once here and are not
            // part of the periodic refresh.
            traitIcon.sprite = MonoBehaviourSingleton<SpriteManager>.instance.GetTraitIcon(traitConfig.name);
        }

        if (traitName != null)
        {
            string titleKey = "trait_title_" + traitConfig.name;
            traitName.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText(titleKey, null).ToUpper();
        }

        Refresh();
    }

    public void Refresh()
    {
        RefreshInfoContainer();
        RefreshSelectContainer();
    }

    private void RefreshInfoContainer()
    {
        // Both labels must be assigned, since one is shown and the other hidden in each branch.
        if (traitDesc != null && traitPrereqs != null)
        {
            // Show either effect description or missing prerequisites.
            if (traitState == TraitState.Locked)
            {
                traitDesc.gameObject.SetActive(false);
                traitPrereqs.gameObject.SetActive(true);

                //
                // Populate text for each prereq.
                //
                string prereqsText = string.Empty;
                // A null or empty prerequisite list leaves the label empty. With two entries the
                // text becomes "- X" and "- Y" on separate lines, with no trailing newline.
                if (traitConfig.prereqs != null)
                {
                    for (int i = 0; i < traitConfig.prereqs.Count; i++)
                    {
                        // Add line between prereqs.
                        if (i != 0)
                        {
                            prereqsText += "\n";
                        }

                        Dictionary<string, object> prereqOptions = traitConfig.prereqs[i]; // options
                        prereqsText += "- " + PrerequisiteHelper.LocalizePrerequisite(prereqOptions);
                    }
                }

                traitPrereqs.text = prereqsText;
            }
            else
            {
                traitDesc.gameObject.SetActive(true);
                traitPrereqs.gameObject.SetActive(false);

                // Populate effect description text.
                BaseEffect effect = BaseEffect.CreateEffect(traitConfig.effectType, traitConfig.effectOptions, string.Empty, 0);
                // A fresh effect is created on every refresh, so the description reflects whatever
                // values the effect reads at that moment.
                traitDesc.text = effect.GetLocalizedDescription();
            }
        }
    }

    private void RefreshSelectContainer()
    {
        if (selectButton != null && selectedCheckmark != null)
        {
            if (traitState == TraitState.Available)
            {
                // Show select trait button and determine if it's interactable.
                selectButton.interactable = MonoBehaviourSingleton<TraitsManager>.instance.GetAvailableTraitSlots() > 0;
                selectedCheckmark.SetActive(false);
            }
            else if (traitState == TraitState.Locked)
            {
                // Should never appear locked right now.
                selectButton.gameObject.SetActive(false);
                selectedCheckmark.SetActive(false);
            }
            else if (traitState == TraitState.Selected)
            {
                // Show checkmark.
                selectButton.gameObject.SetActive(false);
                selectedCheckmark.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Selection is handed to TraitsManager, and this item does not change its own state here. It
    /// shows the checkmark only after Populate is called again with Selected.
    /// </summary>
    public void OnSelectClick()
    {
        // Select trait.
        MonoBehaviourSingleton<TraitsManager>.instance.SelectTrait(traitConfig);
    }
} // class TraitsGridItem
