/*
 * Shows one purchasable upgrade as a grid cell. Populate picks a cost type and amount from the
 * config's cost dictionary, sets the icons, title and effect description, then formats the cost
 * and sets button state. Update re-checks affordability every frame while the game is ready. A
 * successful purchase in OnClick destroys the cell. The overrides expose the chosen cost and a
 * name built from the upgrade name.
 */
using UnityEngine;
using UnityEngine.UI;
using Alvedex;

public class UpgradeGridItem : PurchasableGridItem
{
    [SerializeField]
    private Image subIcon = null;

    [SerializeField]
    private Text titleLabel = null;

    [SerializeField]
    private Text descriptionLabel = null;

    [SerializeField]
    private Text buyCostLabel = null;

    [SerializeField]
    private Button buyButton = null;

    public string costType { get; private set; }

    public BigInteger costAmount { get; private set; }

    public UpgradeItemConfig upgradeConfig { get; private set; }

    private void Update()
    {
        if (GameManager.IsReady())
        {
            RefreshState();
        }
    }

    public void OnScientificNotationChanged()
    {
        RefreshCost();
    }

    public void Populate(UpgradeItemConfig upgradeConfig)
    {
        this.upgradeConfig = upgradeConfig;

        // Cost type.
        costType = "Points"; // default
        // Takes the first key, in the dictionary's enumeration order, whose amount is positive;
        // for example {Points: 0, Gems: 50} gives Gems and 50. If no amount is positive, costType
        // stays "Points" and costAmount keeps the last value visited.
        foreach (string key in upgradeConfig.cost.Keys)
        {
            // Check on amount.
            costAmount = upgradeConfig.cost[key];
            if (costAmount > 0)
            {
                costType = key;
                break;
            }
        }

        if (subIcon != null)
        {
            Sprite sprite = MonoBehaviourSingleton<SpriteManager>.instance.GetUpgradeSubIcon(upgradeConfig.name);
            if (sprite != null)
            {
                subIcon.sprite = sprite;
                subIcon.gameObject.SetActive(true);
            }
            else
            {
                subIcon.gameObject.SetActive(false);
            }
        }

        // Icon.
        if (icon != null)
        {
            icon.sprite = MonoBehaviourSingleton<SpriteManager>.instance.GetUpgradeIcon(upgradeConfig.name);
        }

        // Populate title.
        if (titleLabel != null)
        {
            titleLabel.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("upgrade_title_" + upgradeConfig.name, null).ToUpper();
        }

        // Populate description.
        if (descriptionLabel != null)
        {
            descriptionLabel.text = GetDescriptionText();
        }

        // Populate cost label
        RefreshCost();

        // Populate state.
        RefreshState();
    }

    private void RefreshCost()
    {
        if (buyCostLabel != null)
        {
            // Only the Points currency gets a "$" prefix, and other cost types show the bare
            // abbreviated number.
            string prefix = costType == "Points" ? "$" : string.Empty;
            buyCostLabel.text = prefix + BigIntegerUtil.Abbreviate(costAmount, 3, true);
        }
    }

    private void RefreshState()
    {
        ResourceManager resMan = MonoBehaviourSingleton<ResourceManager>.instance;

        // Set if the player has resources for this upgrade.
        bool canAfford = resMan.HasResourceAmounts(upgradeConfig.cost);

        if (buyButton != null)
        {
            buyButton.interactable = canAfford;
        }
    }

    public void OnClick()
    {
        UpgradeManager upgradeMan = MonoBehaviourSingleton<UpgradeManager>.instance;
        // The cell is removed only when the purchase succeeds; on failure it stays as it was.
        if (upgradeMan.PurchaseUpgrade(upgradeConfig.name))
        {
            Destroy(this.gameObject);
        }
    }

    private string GetDescriptionText()
    {
        BaseEffect effect = BaseEffect.CreateEffect(upgradeConfig.effectType, upgradeConfig.effectOptions, string.Empty, 0);
        return effect.GetLocalizedDescription();
    }

    public override BigInteger GetCostAmount()
    {
        return costAmount;
    }

    public override string GetCostType()
    {
        return costType;
    }

    public override string GetUniqueName()
    {
        // Prefixing with the class name keeps these names apart from names of other grid item
        // kinds that share an upgrade name.
        return "UpgradeGridItem_" + upgradeConfig.name;
    }
} // class UpgradeGridItem
