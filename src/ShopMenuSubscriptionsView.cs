/*
 * Builds the subscription shop's rows at startup, fills them from SubscriptionsData, and opens a
 * subscription details menu for the row whose buy button was pressed.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopMenuSubscriptionsView : ShopMenuViewBase
{
	List<SubscriptionShopCell> shopItems = new List<SubscriptionShopCell>();
    void Awake()
    {
        shopItems.Clear();
        for(int i=0; i<ItemCount; i++)
        {
            GameObject newGameObject = GetNewCell(i);
            SubscriptionShopCell itemCell = newGameObject.GetComponent<SubscriptionShopCell>();
            shopItems.Add(itemCell);
            itemCell.BuyPressedEvent += item_BuyPressedEvent;
        }

        UpdateShopItems();
    }

    void UpdateShopItems()
    {
        int itemCount = SubscriptionsData.Instance.ItemCount;
        // When the data holds more items than there are cells, an error is logged and the extra
        // items are not shown.
        if(SubscriptionsData.Instance.ItemCount > shopItems.Count)
        {
            Debug.LogError("There's too many items in the shop!");
            itemCount = shopItems.Count;
        }
        for(int i=0; i<itemCount; i++)
        {
            shopItems[i].SetItem(SubscriptionsData.Instance.GetItemAtIndex(i));
        }
    }

    void item_BuyPressedEvent (SubscriptionShopCell itemCel)
    {
		GameObject detailsMenu = Instantiate(DetailsMenuPrefab) as GameObject;
		// The details menu is attached, filled from the row's item data, and then pushed through
		// its animator, in that order.
		MenuManager.Instance.AttachNewMenu(detailsMenu);
		var detailsManager = detailsMenu.GetComponent<SubscriptionDetailsMenuManager>();
		detailsManager.UpdateFields(itemCel.itemData);
		MenuManager.Instance.PushMenu (detailsManager.GetComponent<Animator>());
	}
}
