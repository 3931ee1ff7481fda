/*
 * A shop cell for one time-limited boost item: SetItem stores the item, picks the 7- or 30-day
 * icon, fills the price and duration texts, shows the sale badge and activates the cell.
 * BuyPressed passes the cell to BuyPressedEvent subscribers, but only while the connection state
 * is True.
 */
using System;
using TMPro;
using UnityEngine;

public class BoostShopCell : MonoBehaviour
{
    public TextMeshProUGUI DaysText;
    public TextMeshProUGUI RealCostText;
    public GameObject SaleObject;
    public GameObject SevenDaysIcon;
    public GameObject ThirtyDaysIcon;

    [HideInInspector]
    public BoostsShopItemData itemData;
    [HideInInspector]
    public int itemId;

    public event Action<BoostShopCell> BuyPressedEvent;

    public void SetItem(BoostsShopItemData itemSource)
    {

        itemData = itemSource;
        // Any duration other than 7 or 30 days, such as 14, leaves both icons hidden.
        SevenDaysIcon.SetActive(itemData.timeDays == 7);
        ThirtyDaysIcon.SetActive(itemData.timeDays == 30);

        SetPrice();

        SetReward();

        SaleObject.SetActive(itemData.onSale);
        gameObject.SetActive(true);
    }

    void SetPrice()
    {
        // A positive gem cost is shown as "G " plus the amount, e.g. "G 50"; otherwise the store's
        // price string for the item id is used.
        if (itemData.costGems > 0)
        {
            RealCostText.text = "G " + itemData.costGems;
        }
        else
        {
            string realPrice = PurchaseManager.Instance.GetPriceString(itemData.itemId);
            RealCostText.text = realPrice;
        }
    }

    void SetReward()
    {
        var text = TextHelpers.LocalizedText("[FOR_X_DAYS]");

        text = text.Replace("<x>", itemData.timeDays.ToString());
        DaysText.text = text;
    }

    public void BuyPressed()
    {
        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
        {
            return;
        }

        if (BuyPressedEvent != null)
        {
            BuyPressedEvent(this);
        }
    }

}
