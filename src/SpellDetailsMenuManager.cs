using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DataModel;
using System;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// This class is used to show the gameplay information about a single spell
/// </summary>
public class SpellDetailsMenuManager : MenuScreen
{
	/// <summary>
	/// Reference to our instance of the spell icon UI element
	/// </summary>
	public Image SpellIcon;
	/// <summary>
	/// Reference to curvy text element that shows the spell's name
	/// </summary>
	public CellMenuName spellCurvedName;
	/// <summary>
	/// The description of the spell's bonus. 
	/// Usually written out in "colour: colourbonus".
	/// Also contains the bonus multiplier, i.e. "X1.5"
	/// </summary>
	public TextMeshProUGUI spellDescription;
	/// <summary>
	/// The spell extra score bonus - most spells have a percentage bonus on the base score
	/// </summary>
	public TextMeshProUGUI spellScoreBonus;
	/// <summary>
	/// The cost to unlock in gems
	/// </summary>
	public TextMeshProUGUI unlockCost;
	/// <summary>
	/// Reference to the purchase button
	/// </summary>
	public Button purchaseButton;
	/// <summary>
	/// Holds all information for the spell's gameplay
	/// </summary>
	public SpellDataModel spellData;
	/// <summary>
	/// Reference to the purchase sound effect
	/// </summary>
	public AudioClip purchaseSound;
	
	/// <summary>
	/// The do exit flag - used to close this menu once we've purchased the item
	/// </summary>
	private bool doExit = false;

	// Use this for initialization
	void Start ()
	{
		
	}
	
	/// <summary>
	/// Simple update to check the doExit flag to close this menu
	/// </summary>
	void Update ()
	{
		if (doExit)
		{
			// Closing is put off to Update so it does not run inside the server callback.
			MenuManager.Instance.CloseCurrent();
			doExit = false;
		}
	}
	
	/// <summary>
	/// Good practice to reset the name of the menu we're exiting, 
	/// othwerwise it will be displayed again twice, overlapping each other.
	/// </summary>
	private void OnDisable()
	{
		spellCurvedName.RemoveMenuName();
	}
	
	/// <summary>
	/// Called by the controller responsible for creating this menu and passing in the spell information
	/// </summary>
	public void UpdateFields()
	{
		//set the spell name
		spellCurvedName.thisName = TextHelpers.LocalizedText(spellData.nameKey);
		spellCurvedName.SetDetailsName();
		
		//show the cost in gems
		unlockCost.text = spellData.costGems.ToString();

		//update the description
		spellDescription.text = TextHelpers.LocalizedText(spellData.descriptionKey);
		string bonusCaption = TextHelpers.LocalizedText("[SCORE_BONUS]");
		// scoreBonus is shown as a plain number followed by "%", for example "Score Bonus 15%".
		spellScoreBonus.text = bonusCaption + " " + spellData.scoreBonus + "%";

		//set the icon
		SpellIcon.sprite = ImageContainerManager.Instance.GetImageAsset("SpellFlatIcons", spellData.itemName);
	}
	
	/// <summary>
	/// Make an in game purchase of the spell - we only have these right now as spells are only available through the shop, not through bingles
	/// </summary>
	public void PurchaseSpell()
	{
		// If we're not connected, we can't sync to the server so just return
		if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
		{
			return;
		}

		// Too few gems raises an error. A spell with a zero cost passes this check but is never
		// purchased by the branch below.
		if (GemData.Instance.Gems < spellData.costGems)
		{
			//not enough money, error out
			ErrorController.Instance.RaiseNotEnoughGemsError();
		}
		//another check, make sure the item has a cost
		else if (spellData.costGems > 0)
		{
			//make our click sound
			SoundManager.Instance.PlayButtonActivate();
			MakePurchase();
		}
	}
	
	/// <summary>
	/// Makes the purchase of the spell.
	/// This uses the AccountManager's method, rather than having to go via the PurchaseManager
	/// </summary>
	private void MakePurchase()
	{		
		//this is the generic call back method
		//all purchases put their value in current inventory, so we don't need to worry too much about what
		//the purchase return is - it's basically the same method as the purchase manager handles, so copying
		//this
		AccountManager.PurchaseItemResponseDelegate returnFunction = delegate(List<string> itemIds, bool result) {
			MenuManager.Instance.HidePleaseWait();
			if (result)
			{
				// One spell reward is added for each id returned, always with this menu's
				// spellData, whichever id it is.
				foreach (string id in itemIds)
				{
					// Update our local spell book with the new item
					RewardsController.Instance.AddSpellReward(new SpellReward {Spell = spellData});
				
					AnalyticsController.Instance.PurchaseItemsWithPremiumCurrency(id, "Spell");
				}
				Debug.Log("Purchase was successful, inventory has been updated !");
				SoundManager.Instance.PlaySound(purchaseSound);
				
				// Now close this menu
				doExit = true;
			}
			else
			{
				Debug.Log("Purchase was unsuccessful");
			}
		};
		
		MenuManager.Instance.ShowPleaseWait();
		// The gem cost is converted to int for the call; Convert.ToInt32 throws if the value is
		// out of range.
		AccountManager.Instance.PurchaseItem(spellData.itemId, Convert.ToInt32(spellData.costGems), returnFunction);
		
		// This coroutine only polls and logs how long the purchase took; the result is handled by
		// returnFunction.
		StartCoroutine(PurchaseCoroutine());
	}
	
	/// <summary>
	/// Debugs the spell purchase, waits for two seconds and gives the reward anyway.
	/// Used for testing in the editor on non app version, so we can purchase the spell without payment information
	/// (which is a bit tricky for the iPad)
	/// </summary>
	/// <returns>The spell purchase.</returns>
	private IEnumerator DebugSpellPurchase()
	{
		// Waits two seconds, then gives the spell with no server call.
		yield return new WaitForSeconds(2);
		
		MenuManager.Instance.HidePleaseWait();
		RewardsController.Instance.AddSpellReward(new SpellReward {Spell = spellData});

		doExit = true;
	}
	
	private IEnumerator PurchaseCoroutine()
	{
		float waitAmount = 0f;
		// Checks every 0.1 s; waitAmount adds up those steps, so 12 checks log 1.2.
		while (AccountManager.PurchaseResult == AccountManager.ePurchaseResult.Pending)
		{
			waitAmount += 0.1f;
			yield return new WaitForSeconds(0.1f);
		}
		Debug.Log ("Purchase result, waited: " + waitAmount);
	}
}
