/*
 * Fills one key shop row with its icon, its token amount, and either a gem price or a store price,
 * and reports buy presses through BuyPressedEvent. The key shop view reads tokenShopItemData from
 * the pressed cell and uses costGems to choose between buying with gems and opening a details
 * menu.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DataModel;

public class TokenShopCell : MonoBehaviour
{

	public int itemId {get;set;}
	[HideInInspector]
	public string ItemName;
	public Image IconImage;
	public GameObject RegularAmountObject;
	public TextMeshProUGUI TokenAmountText;
	public GameObject BonusAmountObject;
	public TextMeshProUGUI BonusTokenAmountText;
	public TextMeshProUGUI BonusAmountText;
	public TextMeshProUGUI GemsCostText;
	public TextMeshProUGUI RealCostText;
	public GameObject SaleObject;
	public GameObject GemsCostObject;
	public GameObject RealMoneyCostObject;
    public TokenDataModel tokenShopItemData;
	public event Action<TokenShopCell> BuyPressedEvent;

    public void SetItem (TokenDataModel itemSource)
    {
        tokenShopItemData = itemSource;

        ItemName = tokenShopItemData.itemName;

		IconImage.sprite = ImageContainerManager.Instance.GetImageAsset("TokenShop", ItemName);
        // The bonus is fixed at zero here, so the bonus labels read "0" and "+0%" and only the
        // regular amount group is shown.
        int bonusAmount = 0;
        TokenAmountText.text = tokenShopItemData.valueTokens.ToString();
        BonusTokenAmountText.text = bonusAmount.ToString();
        BonusAmountText.text = "+" + bonusAmount.ToString() + "%";
        RegularAmountObject.SetActive(true);
        BonusAmountObject.SetActive(false);

        GemsCostText.text = tokenShopItemData.costGems.ToString();

        // Both prices are written, and only the costGems check below decides which one is visible.
        string priceText = PurchaseManager.Instance.GetPriceString(tokenShopItemData.itemId);
        RealCostText.text = priceText;
        


        if(tokenShopItemData.costGems > 0)
        {
            GemsCostObject.SetActive(true);
            RealMoneyCostObject.SetActive(false);
        }else{
            GemsCostObject.SetActive(false);
            RealMoneyCostObject.SetActive(true);
        }
        // The sale marker is hidden for every key item.
        SaleObject.SetActive(false);

		gameObject.SetActive(true);

    }


    public void BuyPressed()
    {
        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
            return;

        if (BuyPressedEvent != null)
            BuyPressedEvent.Invoke(this);
    }
}
