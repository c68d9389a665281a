/*
 * Each call to Populate rebuilds a grid with one InventoryGridItem per item config from the item
 * manager. Nothing fills the grid on its own.
 */
using Alvedex;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class InventoryDialog : BaseDialog
{
    public GameObject gridItemPrefab;
    public GridLayoutGroup gridItemLayout;

    public void Populate()
    {
        if (gridItemLayout)
        {
            // Children are cleared before the prefab and config checks, so a missing prefab or a
            // null config list leaves an empty grid.
            GameObjectUtil.DestroyChildren(gridItemLayout.gameObject);
            if (gridItemPrefab)
            {
                List<ItemConfig> itemConfigs = MonoBehaviourSingleton<ItemManager>.instance.GetItemConfigs();
                if (itemConfigs != null)
                {
                    foreach (ItemConfig itemConfig in itemConfigs)
                    {
                        GameObject childObject = UIUtil.AddChild(gridItemLayout.gameObject, gridItemPrefab, false);
                        InventoryGridItem item = childObject.GetComponent<InventoryGridItem>();
                        if (item != null)
                        {
                            item.Populate(itemConfig);
                        }
                    }
                }
            }
        }
    }
}
