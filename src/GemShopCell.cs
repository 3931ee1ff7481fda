/*
 * Fills one gem-shop row from a GemShopItemData and reports buy presses to listeners through
 * BuyPressedEvent. SetItem must run before a press, because the shop view reads gemShopItemData
 * and the icon sprite from the cell that raised the event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DataModel;

public class GemShopCell : MonoBehaviour
{

	public int itemId {get;set;}
	[HideInInspector]
	public string ItemName;
	public Image IconImage;
	public GameObject RegularAmountObject;
	public TextMeshProUGUI GemAmountText;
	public GameObject BonusAmountObject;
	public TextMeshProUGUI BonusGemAmountText;
	public TextMeshProUGUI BonusAmountText;
	public TextMeshProUGUI RealCostText;
	public GameObject SaleObject;
	public GameObject BestValueObject;
	public GameObject MostPopularObject;
    public GemShopItemData gemShopItemData;
	public event Action<GemShopCell> BuyPressedEvent;

    public void SetItem (GemShopItemData itemSource)
    {
        gemShopItemData = itemSource;

        ItemName = gemShopItemData.itemName;

		IconImage.sprite = ImageContainerManager.Instance.GetImageAsset("GemShopSmall", ItemName);
        GemAmountText.text = gemShopItemData.valueGems.ToString();
        BonusGemAmountText.text = gemShopItemData.valueGems.ToString();
        // The percent label is built for every item but is only visible when the bonus group below
        // is active. Both amount labels carry the same gem value.
        BonusAmountText.text = "+" + (gemShopItemData.bonusAmount).ToString() + "%";
        if(gemShopItemData.bonusAmount > 0)
        {
            RegularAmountObject.SetActive(false);
            BonusAmountObject.SetActive(true);
        }else{
            RegularAmountObject.SetActive(true);
            BonusAmountObject.SetActive(false);
        }

        // The price shown comes from PurchaseManager, looked up by the item's id, not from the
        // item data.
        string priceText = PurchaseManager.Instance.GetPriceString(gemShopItemData.itemId);
        RealCostText.text = priceText;
        

        SaleObject.SetActive(gemShopItemData.onSale);
        BestValueObject.SetActive(gemShopItemData.bestValue);
        MostPopularObject.SetActive(gemShopItemData.mostPopular);

		gameObject.SetActive(true);

    }


    public void BuyPressed()
    {
        // Presses are dropped unless the connection state is exactly True, so in any other state
        // the press is ignored without a message.
        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
            return;

        if (BuyPressedEvent != null)
            BuyPressedEvent.Invoke(this);
    }
}
