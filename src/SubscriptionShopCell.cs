/*
 * Fills one subscription shop row with its price, reward amount, reward type icons and duration,
 * and reports buy presses through BuyPressedEvent. SetItem must run first, because SetPrice and
 * SetReward read the stored itemData.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SubscriptionShopCell : MonoBehaviour
{

    [HideInInspector]
    public SubscriptionsShopItemData itemData;
    [HideInInspector]
    public int itemId;
	
    public TextMeshProUGUI RewardCount;
	public TextMeshProUGUI RealCostText;
	public GameObject SaleObject;
	public TextMeshProUGUI DayCountText;
	public GameObject GemsIcon;
	public GameObject KeysIcon;
	public GameObject GemsRewardIcon;
	public GameObject KeysRewardIcon;
	public event Action<SubscriptionShopCell> BuyPressedEvent;

    public void SetItem (SubscriptionsShopItemData itemSource)
    {
        itemData = itemSource;

        SetPrice();
        SetReward();


        SaleObject.SetActive(itemData.onSale);
		gameObject.SetActive(true);

    }

    void SetPrice()
    {
        // A gem price takes precedence: a cost of 300 shows "G 300" and the store price is not
        // looked up.
        if (itemData.costGems > 0)
        {
            RealCostText.text = "G " + itemData.costGems;
            return;
        }

        string priceText = PurchaseManager.Instance.GetPriceString(itemData.itemId);
        RealCostText.text = priceText;
    }

    void SetReward()
    {
        RewardCount.text = itemData.rewardCount.ToString();

        // Only the gems id string selects the gem icons. Any other reward type shows the key
        // icons.
        if (itemData.rewardType == AccountManager.GemsIdString)
        {
            GemsIcon.SetActive(true);
            KeysIcon.SetActive(false);
            GemsRewardIcon.SetActive(true);
            KeysRewardIcon.SetActive(false);
        }
        else
        {
            GemsIcon.SetActive(false);
            KeysIcon.SetActive(true);
            GemsRewardIcon.SetActive(false);
            KeysRewardIcon.SetActive(true);
        }

        string f = TextHelpers.LocalizedText("[FOR_X_DAYS]");
        // The "<x>" marker in the localized text is replaced by the day count, such as 30.
        f = f.Replace("<x>", itemData.rewardDays.ToString());
        DayCountText.text = f;
    }


    public void BuyPressed()
    {
        // Presses are ignored unless the connection state is exactly True.
        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
            return;

        if (BuyPressedEvent != null)
            BuyPressedEvent.Invoke(this);
    }
}
