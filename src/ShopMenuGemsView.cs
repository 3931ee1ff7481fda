/*
 * Builds the gem shop's rows at startup and fills them from GemData. On a buy press it opens a gem
 * details menu with that row's data and icon.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopMenuGemsView : ShopMenuViewBase
{
	List<GemShopCell> gemShopItems = new List<GemShopCell>();
    void Awake()
    {
        gemShopItems.Clear();
        for(int i=0; i<ItemCount; i++)
        {
            GameObject newGameObject = GetNewCell(i);
			GemShopCell itemCell = newGameObject.GetComponent<GemShopCell>();
            gemShopItems.Add(itemCell);
            itemCell.BuyPressedEvent	+= item_BuyPressedEvent;
        }

        UpdateShopItems();
    }

    void UpdateShopItems()
    {
        int itemCount = GemData.Instance.NumGemShopItems;
        // Data items beyond the number of cells are not shown. With 6 items and 5 cells, only
        // indices 0 to 4 are filled and an error is logged.
        if(GemData.Instance.NumGemShopItems > gemShopItems.Count)
        {
            Debug.LogError("There's too many items in the shop!");
            itemCount = gemShopItems.Count;
        }
        for(int i=0; i<itemCount; i++)
        {
            gemShopItems[i].SetItem(GemData.Instance.GetGemShopDataAtIndex(i));
        }
    }

    void item_BuyPressedEvent (GemShopCell itemCel)
    {
		GameObject detailsMenu = Instantiate(DetailsMenuPrefab) as GameObject;
		MenuManager.Instance.AttachNewMenu(detailsMenu);
		var detailsManager = detailsMenu.GetComponent<GemDetailsMenuManager>();
		// The row's current icon sprite is passed along so the details menu shows the same image
		// as the cell.
		detailsManager.UpdateFields(itemCel.gemShopItemData, itemCel.IconImage.sprite);
		MenuManager.Instance.PushMenu (detailsManager.GetComponent<Animator>());
	}

}
