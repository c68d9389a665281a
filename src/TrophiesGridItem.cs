/*
 * Shows one trophy as a grid cell, with a title, description, tier, progress bar and a collect
 * area. Populate stores the entry and sets the icon, then Refresh updates the three areas in
 * order, and it does nothing while no entry is set. The collect area has three cases: unclaimed
 * rewards enable the button with the pending amount, a completed trophy swaps the button for a
 * checkmark, and otherwise the button is disabled and shows the current tier's reward.
 * OnCollectClick claims through TrophyManager and plays a sound.
 */
using UnityEngine;
using UnityEngine.UI;
using Alvedex;

public class TrophiesGridItem : MonoBehaviour
{
    public Image trophyIcon;

    public Text trophyName;

    public Text trophyDesc;

    public Text trophyTier;

    public ProgressBarBehaviour progressBar;

    public Button collectButton;

    public Text collectAmount;

    public GameObject completedCheckmark;

    private TrophyEntry m_entry = null;

    public void Populate(TrophyEntry entry)
    {
        m_entry = entry;

        if (trophyIcon != null && m_entry != null)
        {
            trophyIcon.sprite = MonoBehaviourSingleton<SpriteManager>.instance.GetTrophyIcon(m_entry.name);
        }

        Refresh();
    }

    public void Refresh()
    {
        // The early return lets Refresh be called before Populate or with a null entry without
        // touching any field of the entry.
        if (m_entry == null)
        {
            return;
        }

        RefreshInfoContainer();
        RefreshProgressBar();
        RefreshCollectContainer();
    }

    private void RefreshInfoContainer()
    {
        // Text info.
        if (trophyName != null)
        {
            trophyName.text = m_entry.GetLocalizedTitle().ToUpper();
        }

        if (trophyDesc != null)
        {
            trophyDesc.text = m_entry.GetLocalizedDescription();
        }

        if (trophyTier != null)
        {
            trophyTier.text = m_entry.GetCurrentTier() + "/" + m_entry.GetMaxTier(); // e.g. 10/125
        }
    }

    private void RefreshProgressBar()
    {
        if (progressBar != null)
        {
            // Setup progress bar (greyed out or not).
            ProgressBarBehaviour.TextFormatDelegate textDelegate = (ProgressBarBehaviour pb) =>
            {
                string text = string.Empty;

                string abbrProgress = BigIntegerUtil.Abbreviate(m_entry.progress, 3, true);
                string abbrRequired = BigIntegerUtil.Abbreviate(m_entry.required, 3, true);

                // Only show progress if it hasn't been completed, otherwise always show max.
                if (m_entry.IsCompleted())
                {
                    // A completed trophy repeats the required amount on both sides, so
                    // overshooting progress never shows as, say, 120 / 100.
                    text = abbrRequired + " / " + abbrRequired;
                }
                else
                {
                    text = abbrProgress + " / " + abbrRequired;
                }

                return text;
            };

            progressBar.textFormatter = textDelegate;
            // The bar works in percent: maxValue 100 matches the percentage passed below, with 2
            // as the precision argument.
            progressBar.maxValue = 100f;

            //
            // Ensure completed trophies are 100%
            // sometimes progress ends up stopping at .999%
            // I think this happens when they progress past 100%
            //
            if (m_entry.IsCompleted())
            {
                progressBar.currentValue = 100f;
            }
            else
            {
                progressBar.currentValue = BigIntegerUtil.CalculatePercent(m_entry.progress, m_entry.required, 2);
            }
        }
    }

    private void RefreshCollectContainer()
    {
        if (collectButton != null && collectAmount != null && completedCheckmark != null)
        {
            // Setup collect button (claim reward) or show checkmark if completed
            if (m_entry.HasUnclaimedRewards())
            {
                collectButton.interactable = true;
                collectAmount.text = BigIntegerUtil.Abbreviate(m_entry.GetUnclaimedRewardAmount(), 3, true);
                completedCheckmark.SetActive(false);
            }
            else if (m_entry.IsCompleted())
            {
                // Only the completed case hides the button's object, and the other branches only
                // toggle interactable without reactivating it.
                collectButton.gameObject.SetActive(false);
                collectAmount.text = string.Empty;
                completedCheckmark.SetActive(true);
            }
            else
            {
                collectButton.interactable = false;
                collectAmount.text = BigIntegerUtil.Abbreviate(m_entry.GetCurrentTierRewardAmount(), 3, true);
                completedCheckmark.SetActive(false);
            }
        }
    }

    public void OnCollectClick()
    {
        // The guard makes clicks with nothing to claim do nothing, so no sound plays. This handler
        // does not call Refresh after claiming.
        if (m_entry.HasUnclaimedRewards())
        {
            // Claim the trophy
            MonoBehaviourSingleton<TrophyManager>.instance.ClaimTrophy(m_entry);

            //
            // Play the collect sound
            //
            MonoBehaviourSingleton<AudioManager>.instance.Play("gain_money", false);
        }
    }
} // class TrophiesGridItem
