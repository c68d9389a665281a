/*
 * Fills one inventory row from an item config and shows an alert from the same item when its info
 * button is clicked. The icon, localized name, description, count and info button are all looked
 * up by the item's name. Populate must run before OnInfoClick, because the click reads the stored
 * config.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryGridItem : MonoBehaviour {
	public ItemConfig itemConfig { get; private set; }

	[SerializeField]
	private Image iconImage;
	[SerializeField]
	private Text nameText;
	[SerializeField]
	private Text descriptionText;
	[SerializeField]
	private Text countText;
	[SerializeField]
	private Button infoButton;

	public void Populate(ItemConfig itemConfig) {
		this.itemConfig = itemConfig;

		// A null config is stored, but every widget keeps what it showed before.
		if (itemConfig != null) {
			if (iconImage) {
				iconImage.sprite = SpriteManager.instance.GetItemIcon(itemConfig.name);
			}

			if (nameText) {
				nameText.text = LocalizationManager.instance.GetText("ItemName_" + itemConfig.name);
			}

			if (descriptionText) {
				descriptionText.text = LocalizationManager.instance.GetText("ItemDescription_" + itemConfig.name);
			}

			if (countText) {
				int count = ItemManager.instance.GetItemCount(itemConfig.name);
				int limit = ItemManager.instance.GetItemLimit(itemConfig.name);
				// A positive limit shows the count over the limit, so 3 owned with limit 10 gives
				// "3/10"; a limit of zero or less shows just "3".
				countText.text = limit > 0 ? count.ToString() + "/" + limit.ToString() : count.ToString();
			}

			if (infoButton) {
				infoButton.gameObject.SetActive(LocalizationManager.instance.HasText("ItemInfo_" + itemConfig.name));
			}
		}
	}

	public void OnInfoClick() {
		DialogHelper.DisplayAlert(LocalizationManager.instance.GetText("ItemName_" + itemConfig.name),
			LocalizationManager.instance.GetText("ItemInfo_" + itemConfig.name));
	}
}
