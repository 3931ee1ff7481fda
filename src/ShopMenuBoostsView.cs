/*
 * Builds the boost shop's rows at startup, fills them from BoostsData, and opens a details menu
 * for the row whose buy button was pressed.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopMenuBoostsView : ShopMenuViewBase
{
	List<BoostShopCell> shopItems = new List<BoostShopCell>();
    void Awake()
    {
        shopItems.Clear();
        for(int i=0; i<ItemCount; i++)
        {
            GameObject newGameObject = GetNewCell(i);
            BoostShopCell itemCell = newGameObject.GetComponent<BoostShopCell>();
            shopItems.Add(itemCell);
            itemCell.BuyPressedEvent += item_BuyPressedEvent;
        }

        UpdateShopItems();
    }

    void UpdateShopItems()
    {
        int itemCount = BoostsData.Instance.ItemCount;
        // With 7 data items and 5 cells, the error is logged and only the first 5 items are shown.
        // Cells beyond the data count are left untouched.
        if(BoostsData.Instance.ItemCount > shopItems.Count)
        {
            Debug.LogError("There's too many items in the shop!");
            itemCount = shopItems.Count;
        }
        for(int i=0; i<itemCount; i++)
        {
            shopItems[i].SetItem(BoostsData.Instance.GetItemAtIndex(i));
        }
    }

    void item_BuyPressedEvent (BoostShopCell itemCel)
    {
		GameObject detailsMenu = Instantiate(DetailsMenuPrefab) as GameObject;
		// The menu is attached first, then its fields are set, then its animator is pushed onto
		// the menu stack.
		MenuManager.Instance.AttachNewMenu(detailsMenu);
		var detailsManager = detailsMenu.GetComponent<BoostDetailsMenuManager>();
		detailsManager.UpdateFields(itemCel.itemData);
		MenuManager.Instance.PushMenu (detailsManager.GetComponent<Animator>());
	}
}
