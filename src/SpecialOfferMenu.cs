using UnityEngine;
using DataModel;
using TMPro;
using UnityEngine.Purchasing;

/// <summary>
/// The menu controller for the special offers menu
/// </summary>
public class SpecialOfferMenu : MenuScreen
{
	/// <summary>
	/// Reference to the top curvy name control
	/// </summary>
	public CellMenuName titleCurvedName;
	/// <summary>
	/// References to the one-off purchase cost text to be displayed
	/// </summary>
	public TextMeshProUGUI purchaseCostText;
	/// <summary>
	/// The number of gems to be displayed in the menu
	/// </summary>
	public TextMeshProUGUI gemCountText;
	
	/// <summary>
	/// Reference to our shop data class
	/// </summary>
	private GemShopItemData ShopItemData;
	
	/// <summary>
	/// The do exit flag. When this gets switched to true next update cycle we close this menu
	/// </summary>
	private bool doExit = false;
	/// <summary>
	/// The waiting purchase flag. This gets switched to true whilst we're waiting for a purchase to be confirmed,
	/// during this time all buttons to make purchases are disabled
	/// </summary>
	private bool waitingPurchase = false;
	
	/// <summary>
	/// The current purchase identifier. This gets set when we click on the purchase button
	/// so we can retrieve the product information with this key 
	/// </summary>
	private string currentPurchaseId;
	// Use this for initialization
	void Start () {
	
	}
	
	/// <summary>
	/// A simple update for updating the doExit flag
	/// </summary>
	void Update ()
	{
		// The close is put off to Update so it does not run inside the purchase callback.
		if (doExit)
		{
			MenuBaseCloseCurrentPopup();
			doExit = false;
		}
	}
	
	/// <summary>
	/// Good practice to reset the name of the menu we're exiting, 
	/// othwerwise it will be displayed again twice, overlapping each other.
	/// </summary>
	private void OnDisable()
	{
		titleCurvedName.RemoveMenuName();
	}
	
	/// <summary>
	/// Make sure we're using the right name if this menu is initialised
	/// </summary>
	private void MenuOpening ()
	{
		// update our name:
		titleCurvedName.SetDetailsName();
	}
	
	/// <summary>
	/// Updates the fields, this is called when the shop creates this menu.
	/// We basically pass in the data here.
	/// </summary>
	/// <param name="data">Data.</param>
	public void UpdateFields (GemShopItemData data)
	{
		// store the passed in data
		ShopItemData = data;
		
		// The price string comes from the purchase manager, so it is shown in the store's local
		// currency format.
		string costString = PurchaseManager.Instance.GetPriceString(ShopItemData.itemId);
		//define out text field to show our cost
		purchaseCostText.text = costString;
		//show the cost of the item in real currency
		
		string gemsString = TextHelpers.LocalizedText ("[GEMS]");
		gemCountText.text = ShopItemData.valueGems.ToString () + " " + gemsString;
	}
	
	/// <summary>
	/// Buttons
	/// </summary>
	/// 
	/// <summary>
	/// Closes this menu
	/// </summary>
	public void ClosePressed()
	{
		MenuBaseCloseCurrentPopup();
	}
	
	/// <summary>
	/// Confirm pressed. Starts a one-off purchase with the purchase manager for our save data item.
	/// Will result in a gem reward
	/// </summary>
	public void ConfirmPressed()
	{
		// If we're not connected, we can't sync to the server so just return
		if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
		{
			return;
		}
		
		//skip if we're already waiting for a purchase to complete
		if (waitingPurchase)
			return;
		
		// Set before the overlay and event hook, so a second press while the purchase is starting
		// is ignored.
		waitingPurchase = true;
		
		//show an overlay please wait
		MenuManager.Instance.ShowPleaseWait();
		
		//store that we're waiting for a purchase to go through
		currentPurchaseId= ShopItemData.itemId;
		
		//register for callbacks for when our purchase has completed
		PurchaseManager.Instance.purchaseItemResultEvent += PurchaseManager_purchaseItemResult;

		//start the purchase
		PurchaseManager.Instance.PurchaseItem(ShopItemData.itemId);
		
		Debug.Log ("Pressed to purchase Gems: " + ShopItemData.itemId);
	}
	
	/// <summary>
	/// Callback for a purchase having finished. If it succeeded, does the following things:
	/// 1) Plays the purchase sound
	/// 2) Refreshes the player inventory so the purchase item appears there
	/// 3) Calls the server function to indicate a special offer has been purchased.
	/// 4) Consumes the purchased item and closes this menu
	/// </summary>
	/// <param name="result">If set to <c>true</c> result.</param>
	/// <param name="infoString">Info string.</param>
	private void PurchaseManager_purchaseItemResult (bool result, string infoString)
	{
		//remove anything we've registered for Callbacks on
		PurchaseManager.Instance.purchaseItemResultEvent -= PurchaseManager_purchaseItemResult;
		
		//no longer waiting for a purchase
		waitingPurchase = false;
		
		//hide the "please wait" overlay
		MenuManager.Instance.HidePleaseWait();
		
		// On failure only the lock and overlay are reset, and the menu stays open so the player
		// can try again.
		if (result)
		{
			//now play our purchase sound
			MainMenuController.Instance.PlayPurchaseSound();
			
			// we've successfully purchased so update our inventory
			AccountManager.Instance.GetCurrentInventory(null);
			
			//fire off a message marking off this as being purchased
			//this is the server method that records that a 
			// user has purchased a special offer
			AccountManager.Instance.RunCloudScript("StarterOfferPurchased", null);
			//this stores that the purchase has been made so we don't show the pop up in this game
			StarterOfferData.Instance.PurchasedThisGame();

			// The item id stored when the purchase began is consumed, with one use.
			ConsumeItem();

			doExit = true;
		}
	}
	
	/// <summary>
	/// Consumes the item associated with the <see cref="SpecialOfferMenu"/> purchase data.
	/// Called once a purchase has succeeded
	/// </summary>
	private void ConsumeItem()
	{
		//callback to process the return from the method we call on the server
		AccountManager.ConsumeItemResponseDelegate returnMethod = delegate (string itemId, int remainingUses, bool result) {
			if (result)
			{
				Debug.Log ("Consume was successful");
			}
			else
			{
				//shouldn't be an error, but let's log it
				Debug.LogError("Consume was unsuccessful");
			}
		};
    	//fire off the server call
		AccountManager.Instance.ConsumeItem(currentPurchaseId, 1, returnMethod);
	}
}
