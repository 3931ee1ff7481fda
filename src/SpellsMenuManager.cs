using UnityEngine;
using System.Collections;
using Tacticsoft;
using System.Collections.Generic;
using DataModel;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The menu controller for the spells menu. Handles a single view of three spell slots, and a table view which can be scrolled vertically
/// to view more spells and unlock them
/// </summary>
public class SpellsMenuManager : MenuScreen, ITableViewDataSource
{
	/// <summary>
	/// Reference to the table view - we use this to populate the table and scroll it for different spells
	/// </summary>
	public TableView tableView;
	
	/// <summary>
	/// The spell cell prefab - this is the prefab that gets created by the table view
	/// </summary>
	public SpellCell cellPrefab;
	/// <summary>
	/// Reference to the text we use to show how many spells out of the total number we've unlocked
	/// </summary>
	public TextMeshProUGUI SpellsUnlockedText;

	/// <summary>
	/// Reference to the top "curvy" name control, covers all the menus we want to show a name for
	/// </summary>
	public CellMenuName curvedName;
	
	/// <summary>
	/// List of the different objects associated with the spell slots, used to add and remove icons
	/// </summary>
	public List<GameObject> selectedSpellsObjects;
	
	/// <summary>
	/// The spell details prefab - this is instantiated when we click on the name of a spell to get
	/// its details
	/// </summary>
	public GameObject SpellDetailsPrefab;
	
	/// <summary>
	/// The no action button sound effect - played when we press a button which is unavailable
	/// </summary>
	public AudioClip NoActionButtonSound;

	/// <summary>
	/// The scroll tutorial prefab - will only play if you open the spells menu and you don't have anything other than the default spellbook
	/// if you haven't played a game
	/// </summary>
	public GameObject ScrollTutorialPrefab;
	
	/// <summary>
	/// The spells out of - a statement to show how many spells have been unlocked compared to how many there are in total
	/// </summary>
	private const string SpellsUnlockedKey = "[SPELLS_UNLOCKED]";
	
	/// <summary>
	/// A private list of selected spells, which is used for visual display - basically, we want to show the spell we've selected in the UI
	/// before we've committed it to the database.
	/// </summary>
	private List<string> selectedSpells = new List<string>();

	/// <summary>
	/// Indicates whether we've already been initialised - this is the method we use to allow the menu to go dormant rather than being destroyed.
	/// We basically initialise everything the first time it's opened
	/// </summary>
	private bool Initialised = false;

	/// <summary>
	/// The height of the prefab - we need to set this to the correct height for our spell menu
	/// </summary>
	public float prefabHeight = 70f;

	/// <summary>
	/// Called by Unity, awake is called when a menu is created
	/// We can still use this to hook into the SpellData class
	/// </summary>
	void Start ()
	{
		Initialise();

		// The tutorial shows only on the first visit, with exactly one spell unlocked and the
		// default spell book.
		if (UserGameActionData.Instance.GetEntry (UserGameActionData.eActions.OpenedScrolls.ToString ()) == 0
			&& SpellData.Instance.SpellsUnlocked.Count == 1 && SpellData.Instance.SpellBookIsDefault ()) 
		{
			//notify that we've opened the "completed" dialog
			MenuBaseOpenPopupFromPrefab(ScrollTutorialPrefab);
		}

		//store that we've opened this menu
		UserGameActionData.Instance.IncrementEntry(UserGameActionData.eActions.OpenedScrolls.ToString());
	}
	
	/// <summary>
	/// Initialise this instance. Hooks into the datasource for the table view, sets up the locked and ulocked text,
	/// and sets up the spell slots based on the saved data.
	/// </summary>
	private void Initialise()
	{
		//skip if we've already done this once
		if (Initialised)
			return;

		//set up the table data source
		tableView.dataSource = this;

		//update the text
		UpdateSpellsUnlockedText();

		//fill the local spell slots list with empty slots
		selectedSpells.Add("none");
		// Exactly three entries; the slot code indexes 0 to 2 directly, and "none" marks an empty
		// slot.
		selectedSpells.Add("none");
		selectedSpells.Add("none");

		//now refresh the selected slots and the icons there
		UpdateSpellSlots();
		// UpdateSpellSlots overwrites the placeholders with the saved slots before the icons are
		// drawn.
		UpdateSelectedObjects();

		Initialised = true;
	}
	
	/// <summary>
	/// Slot available test. Called by table cells that want to know if there's spaces to equip spells
	/// </summary>
	/// <returns><c>true</c>, if we have empty spell slots, <c>false</c> otherwise.</returns>
	public bool SlotIsAvailable ()
	{
		// Counts "none" entries in the local list, so slots freed and not yet saved still count as
		// free.
		return AvailableSlots() > 0;
	}
	
	/// <summary>
	/// Determined whether a specified spell is placed in one of our 3 slots. Used to determine whether to show the remove icon
	/// </summary>
	/// <returns><c>true</c> if this instance is selected the specified id; otherwise, <c>false</c>.</returns>
	/// <param name="id">Identifier.</param>
	public bool SpellIsSelected (string id)
	{
		// A plain list lookup, so "none" also counts as selected.
		return selectedSpells.Contains(id);
	}

	/// <summary>
	/// Callback for when the spell book has changed. Refreshes the spell slots and their icons
	/// </summary>
	void Instance_spellBookChangedEvent ()
	{
		UpdateSpellSlots();
		UpdateSelectedObjects();
	}

	/// <summary>
	/// Callback for when the spell data has changed. Updates the unlocked spells text
	/// </summary>
	void Instance_spellDataChangedEvent ()
	{
		UpdateSpellsUnlockedText();
	}
	
	/// <summary>
	/// Removes our curvy name info when we're leaving the screen
	/// </summary>
	private void OnDisable()
	{
		//remove our curvy name info
		curvedName.RemoveMenuName();
	}

	/// <summary>
	/// Make sure we have the right menu name, and hook into the call back events
	/// </summary>
	public override void MenuIsOpening()
	{
		Initialise();

		//update our displayed spell slots
		UpdateSpellSlots();

		//show our current spells on display
		UpdateSelectedObjects();

		//update the table view
		tableView.ReloadData();
		
		//make sure our menu name is showing
		curvedName.SetDetailsName();

		//update our text
		UpdateSpellsUnlockedText();
		
		//listen in for changes to the spell book and spell data
		SpellData.Instance.spellBookChangedEvent += Instance_spellBookChangedEvent;
		// Subscribed on every open and removed in MenuIsClosing; opening twice without a close
		// would subscribe twice.
		SpellData.Instance.spellDataChangedEvent += Instance_spellDataChangedEvent;
	}
	
	/// <summary>
	/// Called by the menu when it is closing. Unbinds itself from the scroll data (so it's no longer listening out for changes to that),
	/// and saves its spell book to the server
	/// </summary>
	public override void MenuIsClosing()
	{
		//unlink our callbacks
		SpellData.Instance.spellDataChangedEvent -= Instance_spellDataChangedEvent;
		SpellData.Instance.spellBookChangedEvent -= Instance_spellBookChangedEvent;
		
		// Local slot edits are written back only here, when the menu closes, and then saved to the
		// server.
		SpellData.Instance.UpdateSelectedSpell(0, selectedSpells[0]);
		SpellData.Instance.UpdateSelectedSpell(1, selectedSpells[1]);
		SpellData.Instance.UpdateSelectedSpell(2, selectedSpells[2]);
		
		//save out our spell data to server
		SpellData.Instance.SaveSpellbookToServer();
	}

	/// <summary>
	/// Make sure the correct name is showing
	/// </summary>
	public override void MenuIsShowing ()
	{
		//make sure our menu name is showing
		curvedName.SetDetailsName();

		//update the table view
		tableView.ReloadData();
	}
	
	/// <summary>
	/// Menu is getting hidden - used to clean up menu animations
	/// </summary>
	public override void MenuIsHiding ()
	{
		// animation means menu names animate away too fast, and whilst the backdrops animation contains the timer,
		// it is a bit strange to have two different timings animating out at the same time

		// start a co-routine that times out the name after the animation has been called
		StartCoroutine(RemoveNameCoroutine());
	}
	
	/// <summary>
	/// Removes the name after a small timeout
	/// </summary>
	/// <returns>The name coroutine.</returns>
	private IEnumerator RemoveNameCoroutine ()
	{
		yield return new WaitForSeconds(0.5f);
		curvedName.RemoveMenuName();
	}

	
	/// <summary>
	/// Updates our equipped spell information
	/// </summary>
	private void UpdateSpellSlots()
	{
		// Replaces any unsaved local slot changes with the stored spell book.
		selectedSpells[0] = SpellData.Instance.SpellSlots[0];
		selectedSpells[1] = SpellData.Instance.SpellSlots[1];
		selectedSpells[2] = SpellData.Instance.SpellSlots[2];
	}
	
    /// <summary>
	/// Updates the spells unlocked text.
	/// </summary>
	private void UpdateSpellsUnlockedText()
	{
		// bail out if there is no control to update
		if (SpellsUnlockedText == null)
			return;
		
		// get the text that will precede the number of spells
		string text = LanguageTextController.Instance.Text (SpellsUnlockedKey);
		// get the number of unlocked spells
		int num = SpellData.Instance.SpellsUnlocked.Count;
		//now get the number of total spells and add that
		int num2 = SpellData.Instance.NumSpellItems;
		SpellsUnlockedText.text = text + ": " + num.ToString () + "/" + num2.ToString ();
	}

	#region ITableDataSource
	public int GetNumberOfRowsForTableView(TableView tableView)
	{
		return SpellData.Instance.NumSpellItems;
	}
	
	public float GetHeightForRowInTableView(TableView tableView, int row)
	{
		return prefabHeight;
	}
	
	public TableViewCell GetCellForRowInTableView(TableView tableView, int row)
	{
		// first see if there's an equivalent cell already being used that we can re-use
		SpellCell cell = tableView.GetReusableCell( cellPrefab.reuseIdentifier ) as SpellCell;
		// if there's no re-usable cell, create a new one
		if( cell == null )
		{
			// note that this string can be any string you want,
			// its used to identify what "type" of cell this is,
			// and then in the call above it will return the next cell
			// that's available that has the same reuseIdentifier string
			cell = GameObject.Instantiate<SpellCell>( cellPrefab );
		}
		
		// now set up the cell with the datasource information.
		// note that 'cell.data' isn't a variable on the cell,
		// but rather a field from a class derived from it (i.e. it's in SpellQuestCell)
		SpellDataModel spell = SpellData.Instance.SpellDataAtIndex(row);
		cell.spellData = spell;
		// spellId is given the row index, not a spell identifier.
		cell.spellId = row;
		cell.SpellsMenu = this;
		
		//add a listener for the unlock button click for each cell
		Button but = cell.UnlockButton;
		//a re-used cell must not keep the listener from its previous use
		but.onClick.RemoveAllListeners();
		//this cell so we know what we've clicked on
		but.onClick.AddListener (() => { OnCellUnlockedClicked(cell); });
		
		// update the fields with our latest information
		cell.UpdateFields();
		
		return cell;
	}
	
	public void CellBeingRemovedFromTableView(TableViewCell tableView)
	{
		// do any cleanup such as referring to the tablecell
	}
	#endregion
	
	
	/// <summary>
	/// Called when one of the cells in the table view has been clicked on.
	/// Generally this is when the cell is locked, and we need to get the cost information / unlock the cell
	/// </summary>
	/// <param name="clickedCell">Clicked cell.</param>
	public void OnCellUnlockedClicked(SpellCell clickedCell)
	{
		// Clicks are ignored when another menu sits on top.
		if (!HasFocus)
			return;
		
		// If we're not connected, we can't sync to the server so just return
		if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
		{
			return;
		}
		
		//play a "card click" sound
		SoundManager.Instance.PlayButtonActivate();
		
		//instantiate, attach and push our menu
		GameObject menuObj = GameObject.Instantiate(SpellDetailsPrefab) as GameObject;
		// Attached before its fields are set and pushed, so the menu is in the hierarchy when
		// UpdateFields runs.
		MenuManager.Instance.AttachNewMenu(menuObj);
		
		SpellDetailsMenuManager theMenu = menuObj.GetComponent<SpellDetailsMenuManager>();
		//tell the menu who's there to talk to
		theMenu.spellData = clickedCell.spellData;
		
		// tell our manager about the popup so we can update it
		theMenu.UpdateFields();
		//and push it up (SpellDetailsMenuManager can close itself)
		MenuManager.Instance.PushMenu(theMenu.GetComponent<Animator>());
	}

	/// <summary>
	/// Removes the spell chosen in the given slot (0, 1, or 2). This is used to free up the space for a different spell
	/// </summary>
	/// <param name="which">Which.</param>
	public void RemoveButtonPressed(int which)
	{
		if (!HasFocus)
			return;
		
		SoundManager.Instance.PlayButtonBack();
		// which is used as an index without a range check, so it must be 0 to 2.
		selectedSpells[which] = "none";

		UpdateSelectedObjects();
	}

	/// <summary>
	/// Raised by cells in the table view when they've been selected. Called only when there's an available spell slot.
	/// 
	/// SpellName is the sprite name, i.e. spells_zero, this
	/// corresponds to the spellId in the spell book and searches in the spell data table
	/// </summary>
	/// <param name="name">Name.</param>
	public void SpellSelectPressed(string name)
	{
		//see if we have empty slots
		for (int c = 0; c < 3; c++)
		{
			// Fills the first empty slot from the left. A spell already in a slot is not checked,
			// so it can be added twice.
			if (selectedSpells[c] == "none")
			{
				selectedSpells[c] = name;

				//rebuild the collection
				UpdateSelectedObjects();

				//play our button sound
				SoundManager.Instance.PlayButtonActivate();
				
				// Recorded only when a slot is actually filled.
				UserGameActionData.Instance.IncrementEntry(UserGameActionData.eActions.ChangedSpells.ToString());
				return;
			}
		}
		
		//play the no action button sound if we've gotten here
		SoundManager.Instance.PlaySound(NoActionButtonSound);
	}
	
	/// <summary>
	/// Goes through the selected spells list of 3 spell names and updates the images on show
	/// This also then refreshes the table with this and resets the table view - so remove / available icons are correctly shown
	/// </summary>
	private void UpdateSelectedObjects()
	{
		for (int c = 0; c < 3; c++)
		{
			//first find if the slot is empty
			if (selectedSpells[c] != "none")
			{
				//image should be on
				selectedSpellsObjects[c].SetActive(true);
				
				//this should be the image
				Image image = selectedSpellsObjects[c].GetComponentInChildren<Image>();
				// Slots hold spell ids, which are mapped to sprite names before the icon is looked
				// up.
				string imageName = SpellData.Instance.GetSpellNameFromId(selectedSpells[c]);
				
				//use our image container to get the sprite info
				Sprite newImage = ImageContainerManager.Instance.GetImageAsset("SpellSmallIcons", imageName);
				image.sprite = newImage;
			}
			else
			{
				//image should be off
				selectedSpellsObjects[c].SetActive(false);
			}
		}
		//redraw the table view
		tableView.ReloadData();
	}
	
	/// <summary>
	/// Gets the number of available, empty spell slots.
	/// </summary>
	/// <returns>The slot count.</returns>
	private int AvailableSlots()
	{
		// The counts of "none" slots range from 0 to 3.
		int num = 0;
		//see how many slots we've got available for this match
		for (int c = 0; c < 3; c++)
		{
			if (selectedSpells[c] == "none")
				num++;
		}
		return num;
	}
}
