/*
 * Drives the loot panel. The panel starts hidden and the loot button toggles it, entries for items
 * the player lacks are greyed on start, and a coroutine briefly shows the button's effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;

public class GameLootMenu : MonoBehaviour {

	public static GameLootMenu Instance { get; private set; }

	public GameObject LootObject;
	public Button LootButton;
	public List< TextMeshProUGUI > LootList;
	public Animator LootButtonEffect;

	public bool IsActive { get; set; }

	private void Awake()
	{
		if ( Instance == null )
		{
			Instance = this;
		}
		else if ( Instance != this )
		{
			Destroy( this.gameObject );
			return;
		}
	}

	// Use this for initialization
	void Start () 
	{
		LootObject.SetActive( false );

		int numItems = LootData.Instance.NumLootItems;
		// LootList is matched to the loot data by index, so it needs at least NumLootItems
		// entries; owned entries keep their own color.
		for ( int i = 0; i < numItems; ++i )
		{
			DataModel.LootDataModel data = LootData.Instance.LootDataAtIndex( i );
			bool has = LootData.Instance.HasLootItem( data.itemId );
			if ( has == false )
			{
				LootList[ i ].color = Color.grey;
			}
		}

		// hide if there's nothing to see
		if ( LootData.Instance.LootUnlocked.Count == 0 )
		{
			LootButton.gameObject.SetActive( false );
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	public void LootItemActivted()
	{

	}

	void Instance_lootItemActivatedEvent()
	{
		StartCoroutine( LootButtonEffectAction() );
	}

	IEnumerator LootButtonEffectAction()
	{
		// Waits 0.2 seconds, shows and plays the effect, then hides it one second later.
		yield return new WaitForSeconds( 0.2f );
		LootButtonEffect.gameObject.SetActive( true );
		LootButtonEffect.Play( "LootPlay" );
		yield return new WaitForSeconds( 1.0f );
		LootButtonEffect.gameObject.SetActive( false );
	}

	public void LootButtonPressed()
	{
		if ( IsActive == false )
		{
			// IsActive mirrors the panel's visibility; each press flips both.
			IsActive = true;
			LootObject.SetActive( true );
		}
		else
		{
			IsActive = false;
			LootObject.SetActive( false );
		}
	}

}
