using UnityEngine;
using Tacticsoft;
using System.Collections.Generic;
using DataModel;
using TMPro;


/// <summary>
/// The menu controller for the quest menu
/// </summary>
public class QuestsMenuManager : MenuScreen, ITableViewDataSource
{
	/// <summary>
	/// The table viw instance
	/// </summary>
	public TableView tableView;

	/// <summary>
	/// Template for every row; rows are recycled through its reuseIdentifier, so a cell keeps state
	/// from earlier rows until UpdateFields refreshes it.
	/// </summary>
	public QuestCell cellPrefab;

	/// <summary>
	/// Reference to the CurvedName component - used to show what menu we are currently at
	/// </summary>
	public CellMenuName curvedName;
	
	/// <summary>
	/// Reference to the text control for showing how many quests are completed
	/// </summary>
	public TextMeshProUGUI QuestsCompletedText;


	/// <summary>
	/// Reference to the claim complete sound
	/// </summary>
	public AudioClip ClaimCompleteSound;

	/// <summary>
	/// Reference to the instance of the "Claim All" button
	/// </summary>
	public GameObject ClaimAllButton;

	/// <summary>
	/// The height of the cell prefab - used to calculate how big a cell should be
	/// This should be changed in the prefab so that quests cell prefab can be resized
	/// </summary>
	public float prefabHeight = 70f;

	/// <summary>
	/// The quests out of.
	/// </summary>
	private const string QuestsCompletedKey = "[QUESTS_COMPLETED]";
	
	/// <summary>
	/// True whilst we're waiting for a claim to complete
	/// </summary>
	private bool waitingForClaim = false;
	
	/// <summary>
	/// True when this menu has been initialised - we use this to avoid double initialisation
	/// If we first set the menu to dormant, then active, then tie any event to it it will awaken again
	/// That means that if we reset the active status, then initialise on Start, it will reinitialise
	/// We want to avoid that so we store if it' initialised outselves
	/// </summary>
	private bool Initialised = false;

	/// <summary>
	/// Called by Untity, we use this to set out initial data
	/// </summary>
	void Start ()
	{
		// Start and MenuIsOpening can both run first, so Initialise has a guard and the second
		// call does nothing.
		Initialise();
		UserGameActionData.Instance.IncrementEntry(UserGameActionData.eActions.OpenedQuests.ToString());
	}
	
	/// <summary>
	/// Initialise this instance.
	/// It sets up the data and stores other info for later
	/// </summary>
	private void Initialise()
	{
		//skip if we're already initialised
		if (Initialised)
			return;
		// The data source has to be set before any ReloadData, or the table has no rows to ask
		// for.
		tableView.dataSource = this;
		waitingForClaim = false;
		//set up the "quests Completed" text
		UpdateQuestsCompletedText();
		//show the claim all button
		ClaimAllButton.SetActive(GameQuestData.Instance.CompletedUnclaimedQuestsCount > 1);
		Initialised = true;
	}
	
	/// <summary>
	/// Called by the system when this menu is first opened
	/// </summary>
	public override void MenuIsOpening()
	{
		Initialise();
		
		// the quest data can be empty, if it's been cleared (can happen in a popup menu), 
		// the second parameter checks we have the same amount of quests
		if (GameQuestData.Instance.PlayerQuestData== null || GameQuestData.Instance.PlayerQuestData.Length ==0
		    || GameQuestData.Instance.PlayerQuestData.Length != GameQuestData.Instance.TitleQuestData.Length)
		{
			Debug.Log ("Quest Data was null");
			// A missing list, or one whose length differs from the title list, is fetched again
			// from the server; the table reloads only when that call returns.
			UpdatePlayerQuestData ();
		}
		else
		{
			tableView.ReloadData();
		}

		curvedName.SetDetailsName();
		UpdateQuestsCompletedText();
		//show the claim all button
		ClaimAllButton.SetActive(GameQuestData.Instance.CompletedUnclaimedQuestsCount > 1);
	}
	
	private void UpdatePlayerQuestData()
	{
		// The result flag is ignored, so the table reloads and the wait overlay hides on failure
		// as well as success.
		System.Action<bool> refreshData = delegate(bool result) {
			tableView.ReloadData();
			UpdateQuestsCompletedText();
			//show the claim all button
			ClaimAllButton.SetActive(GameQuestData.Instance.CompletedUnclaimedQuestsCount > 1);
			MenuManager.Instance.HidePleaseWait();
		};

		MenuManager.Instance.ShowPleaseWait();
		AccountManager.Instance.GetUserReadOnlyData (refreshData);
	}
	
	public override void MenuIsClosing()
	{
	}

	public override void MenuIsShowing()
	{
		tableView.ReloadData();
		UpdateQuestsCompletedText();
	}

	public override void MenuIsHiding()
	{
	}
	
	/// <summary>
    /// if the curvedname is still there
	/// </summary>
	private void OnDisable()
	{
		curvedName.RemoveMenuName();
	}
	
	/// <summary>
	/// Updates the quests completed text.
	/// </summary>
	private void UpdateQuestsCompletedText()
	{
		// bail out if there is no control to update
		if (QuestsCompletedText == null)
			return;
	
		// get the text that will precede the number of quests
		string text = LanguageTextController.Instance.Text(QuestsCompletedKey);
		// get the number of complete quests
		int num = GameQuestData.Instance.CompletedUnclaimedQuestsCount + GameQuestData.Instance.CompletedClaimedQuestsCount;
		//add progressive quests
		num += GameQuestData.Instance.CompletedProgressiveQuestsCount;
		//now get the number of total quests and add that
		int num2 = GameQuestData.Instance.AvailableDailyQuestsCount + GameQuestData.Instance.AvailableProgressiveQuestsCount;
		
		// The total adds completed and still-available quests. With 2 unclaimed, 3 claimed, 1
		// progressive completed, 4 daily and 2 progressive available, num is 6 and the text reads
		// "6/12".
		int total = num + num2;
		
		QuestsCompletedText.text = text + ": " + num.ToString() + "/" + total.ToString();
	}

	#region ITableDataSource
	public int GetNumberOfRowsForTableView(TableView tableView)
	{
		// The row count must equal the sum of the five buckets that GetCellForRowInTableView
		// walks, or rows past the end get no quest.
		int numberOfCells = GameQuestData.Instance.CompletedUnclaimedQuestsCount;
		numberOfCells += GameQuestData.Instance.CompletedClaimedQuestsCount;
		numberOfCells += GameQuestData.Instance.CompletedProgressiveQuestsCount;
		numberOfCells += GameQuestData.Instance.AvailableDailyQuestsCount;
		numberOfCells += GameQuestData.Instance.AvailableProgressiveQuestsCount;
		return numberOfCells;
	}

	public float GetHeightForRowInTableView(TableView tableView, int row)
	{
		return prefabHeight;
	}

	public TableViewCell GetCellForRowInTableView(TableView tableView, int row)
	{
		// first see if there's an equivalent cell already being used that we can re-use
		QuestCell cell = tableView.GetReusableCell( cellPrefab.reuseIdentifier ) as QuestCell;
		// if there's no re-usable cell, create a new one
		if( cell == null )
		{
			// note that this string can be any string you want,
			// its used to identify what "type" of cell this is,
			// and then in the call above it will return the next cell
			// that's available that has the same reuseIdentifier string
			cell = GameObject.Instantiate<QuestCell>( cellPrefab );
		}
		SingleQuestObject questObject = null;
		
		int compareRow = row;
		// Rows are laid out in this order: completed unclaimed, available daily, available
		// progressive, completed claimed, completed progressive. Each bucket's count is taken off
		// compareRow before the next bucket is tested.
		if (compareRow < GameQuestData.Instance.CompletedUnclaimedQuestsCount)
		{
			questObject = GameQuestData.Instance.GetCompletedUnclaimedQuestAtIndex(compareRow);
		}
		
		compareRow -= GameQuestData.Instance.CompletedUnclaimedQuestsCount;
		if (questObject == null && compareRow < GameQuestData.Instance.AvailableDailyQuestsCount)
		{
			questObject = GameQuestData.Instance.GetAvailableDailyQuestAtIndex(compareRow);
		}
		
		compareRow -= GameQuestData.Instance.AvailableDailyQuestsCount;
		if (questObject == null && compareRow < GameQuestData.Instance.AvailableProgressiveQuestsCount)
		{
			questObject = GameQuestData.Instance.GetAvailableProgressiveQuestAtIndex(compareRow);
		}
		
		compareRow -= GameQuestData.Instance.AvailableProgressiveQuestsCount;
		// The last two buckets are not range-checked, so any row that is left over is passed on to
		// their getters.
		if (questObject == null)
		{
			questObject = GameQuestData.Instance.GetCompletedClaimedQuestAtIndex(compareRow);
		}
		
		compareRow -= GameQuestData.Instance.CompletedClaimedQuestsCount;
		if (questObject == null)
		{
			questObject = GameQuestData.Instance.GetCompletedProgressiveQuestAtIndex(compareRow);
		}
				
		// now set up the cell with the datasource information.
		// note that 'cell.data' isn't a variable on the cell,
		// but rather a field from a class derived from it (i.e. it's in QuestCell)
		cell.questObject = questObject;
		// questObject is used here without a null check, so every row index must resolve to a
		// quest.
		cell.questObjectData = GameQuestData.Instance.GetQuestObjectSourceData(questObject.QuestId);
		cell.questRowId = row;
		
		// A recycled cell gets these handlers added again each time it is filled, so one press can
		// raise OnClaimClicked several times; waitingForClaim lets only the first call through.
		cell.claimPressedEvent += OnClaimClicked;
		cell.cellButtonBusyEvent += ButtonBusy;
		cell.UpdateFields();
		
		return cell;
	}

	public void CellBeingRemovedFromTableView(TableViewCell tableView)
	{
		// do any cleanup such as referring to the tablecell
	}
	#endregion

	/// <summary>
	/// Called when a cell's buttons are busy - could be connecting to the server, could be waiting for an animation
	/// to finish, etc
	///
	/// Whilst the buttons are busy we lock out other buttons so that we
	/// try to avoid any accidental presses of clicks
	/// 
	/// Also don't allow the table view to be scrolled whilst out buttons are busy
	/// </summary>
	/// <param name="busy">If set to <c>true</c> busy.</param>
	private void ButtonBusy (bool busy)
	{
		tableView.ScrollRectActive(!busy);
	}
	
	/// <summary>
	/// Called when main quest start button get pressed
	/// </summary>
	/// <param name="newCell">New cell.</param>
	public void OnPlayClicked(QuestCell newCell)
	{
		Debug.Log("Play clicked");
	}
	
	/// <summary>
	/// Called when the "Claim All" is clicked.
	/// Claims all completed quests
	/// </summary>
	public void ClaimAllClicked()
	{
		// If we're not connected, we can't sync to the server so just return
		if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
		{
			return;
		}
		
		//skip if we're still waiting for a claim
		if (waitingForClaim)
			return;
		// Stays true until the claim fails or the refresh after it finishes, which blocks both the
		// single and the "Claim All" paths.
		waitingForClaim = true;
		
		//first find how many to claim
		int numClaims = GameQuestData.Instance.CompletedUnclaimedQuestsCount;
		//skip if there are none
		if (numClaims == 0)
		{
			waitingForClaim = false;
			return;
		}
		// The server gets "all" as the quest id; after a successful claim the id is replaced with
		// "all_" plus the count (for example "all_3") for analytics only.
		string id = "all_" + numClaims.ToString();
		ClaimQuestRewardObject questObject = new ClaimQuestRewardObject{questId="all"};
		
		MenuManager.Instance.ShowPleaseWait();
		
		SoundManager.Instance.PlayButtonActivate();
		
		//fire off our message to the server responsible for claiming quests
		AccountManager.CloudScriptResponseDelegate returnFunction = delegate(Dictionary<string, string> data, bool result) {
			// process the returned information
			MenuManager.Instance.HidePleaseWait();
			if (result)
			{
				// Changing the id here happens after the request has been sent, so it affects only
				// the analytics label.
				questObject.questId = id;
				ProcessQuestClaim(data, questObject);
			}
			else
			{
				waitingForClaim = false;
			}
		};
		AccountManager.Instance.RunCloudScript("ClaimCompletedQuest", questObject, returnFunction);
	}
	
	/// <summary>
	/// Quest Claim Complete - Called when one of our quest cells has claimed it's reward
	/// Note: We can't use a delegate for this as it has a parameter of the calling QuestCell, so
	/// we'd have to define our own serializable class
	/// </summary>
	/// <param name="newCell">New cell.</param>
	public void OnClaimClicked(QuestCell newCell)
	{
		// If we're not connected, we can't sync to the server so just return
		if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
		{
			return;
		}
		
		//skip if we're still waiting for a claim
		if (waitingForClaim)
			return;
		waitingForClaim = true;
		
		ClaimQuestRewardObject questObject = new ClaimQuestRewardObject{questId=newCell.questObject.QuestId};
		
		MenuManager.Instance.ShowPleaseWait();

		SoundManager.Instance.PlayButtonActivate();

		//fire off our message to the server responsible for claiming quests
		AccountManager.CloudScriptResponseDelegate returnFunction = delegate(Dictionary<string, string> data, bool result) {
			// process the returned information
			MenuManager.Instance.HidePleaseWait();
			if (result)
			{
				ProcessQuestClaim(data, questObject);
			}
			else
			{
				waitingForClaim = false;
			}
		};
		AccountManager.Instance.RunCloudScript("ClaimCompletedQuest", questObject, returnFunction);
	}

	/// <summary>
	/// Quest Claim Complete - Called when one of our quest cells has claimed it's reward
	/// Note: We can't use a delegate for this as it has a parameter of the calling QuestCell, so
	/// we'd have to define our own serializable class
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="questObject">Quest object - used to claimAll, otherwise can be null</param>
	private void ProcessQuestClaim(Dictionary<string, string> data, ClaimQuestRewardObject questObject)
	{
		if(data.ContainsKey("gemsReward"))
		{
			uint gemsAmount = 0;
			// If the value cannot be parsed, TryParse leaves the amount at 0, and 0 is what gets
			// logged.
			uint.TryParse(data["gemsReward"], out gemsAmount);
			
			if (questObject != null)
			{
				AnalyticsController.Instance.QuestClaimed(questObject.questId, "Gems", (int)gemsAmount);
			}
		}
		
		if(data.ContainsKey("tokensReward"))
		{
			uint tokenAmount = 0;
			uint.TryParse(data["tokensReward"], out tokenAmount);
			
			if (questObject != null)
			{
				AnalyticsController.Instance.QuestClaimed(questObject.questId, "Tokens", (int)tokenAmount);
			}
		}
		
		//play our claim complete sound fx
		SoundManager.Instance.PlaySound(ClaimCompleteSound);
		
		UpdateAfterClaim();
	}
	
	/// <summary>
	/// Refreshes the quest data and updates the table
	/// </summary>
	private void UpdateAfterClaim()
	{
		System.Action<bool> returnFunction = delegate(bool result) {
			// The claim lock is released only after fresh data has arrived, so the player cannot
			// claim against stale rows.
			waitingForClaim = false;
			tableView.ReloadData();
			UpdateQuestsCompletedText();
		};
		// The overlay was already hidden in the claim callback; this hides it again before the
		// refresh starts.
		MenuManager.Instance.HidePleaseWait();
		
		List<AccountManager.eAccountDataPayload> tempList = new List<AccountManager.eAccountDataPayload>();
		tempList.Add(AccountManager.eAccountDataPayload.UserVirtualCurrency);
		tempList.Add(AccountManager.eAccountDataPayload.UserReadOnlyData);
		
		// Currency and read-only data are fetched together so gem balances and quest states
		// refresh in one round trip.
		AccountManager.Instance.GetCombinedAccountInfo(tempList, returnFunction);
	}
}
