/*
 * Holds debug switches and the debug piece picker for one scene-wide instance, reached through the
 * static Instance. In non-debug builds Start destroys every listed debug button. In debug builds
 * Start sets the picker to Rock. Button handlers either update the shared fields or pass a named
 * spell to BoardSpellController and then call GameStateController.DebugActivatedSpell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using TMPro;

public class GameDebugController : MonoBehaviour
{
	/// <summary>
	/// The first Awake sets this, and any later copy destroys its own GameObject, so Instance stays
	/// on the first one.
	/// </summary>
	public static GameDebugController Instance { get; private set; }

	public bool NoStartSpawn;
	public bool NoResourceSpawn;
	public bool NoGameNotifications;
	public bool ShowErrorDebugs;
	public bool ShowFullStory;
	public bool DoRewardsOnQuit;

	public TextMeshProUGUI ButtonText;
	public TextMeshProUGUI SpellBonusText;
	public List<Button>	DebugButtons;
		
	[HideInInspector]
	public bool SpellBonus;
	[HideInInspector]
	public bool HasAllLootItems;
	[HideInInspector]
	public String PieceTypeString;
	[HideInInspector]
	public BoardPiece.BaseType AddPieceType;
	[HideInInspector]
	public MonsterPieceScript.BaseType MonsterPieceType;
		
	void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		
		Instance = this;
	}
	
    void Start()
	{
        if (!Debug.isDebugBuild)
        {
            // Takes buttons off the front until none are left, so the list ends empty and holds no
            // destroyed entries.
            while (DebugButtons.Count > 0)
            {
                Button buttonObject = DebugButtons[0];
                DebugButtons.RemoveAt(0);
                Destroy(buttonObject.gameObject);
            }            
        }
		else if(ButtonText != null)
		{
			// Sets the starting point of the picker cycle.
			PieceTypeString = "R";
			AddPieceType = BoardPiece.BaseType.Rock;
			ButtonText.text = PieceTypeString;
		}
	}

	public void LootTogglePressed(bool value)
	{		
		HasAllLootItems = value;
	}
	
	public void PieceTypePressed()
	{
		if (Debug.isDebugBuild)
		{
			// Steps through R, T, M, A and back to R. M and A both add a Monster, as Orc or
			// Goblin. R and T leave MonsterPieceType at its last value. Any other string changes
			// nothing but is still written to the label.
			switch (PieceTypeString)
			{
				case "R":
					PieceTypeString = "T";
					AddPieceType = BoardPiece.BaseType.Tree;
					break;
				case "T":
					PieceTypeString = "M";
					AddPieceType = BoardPiece.BaseType.Monster;
					MonsterPieceType = MonsterPieceScript.BaseType.Orc;
					break;
				case "M":
					PieceTypeString = "A";
					AddPieceType = BoardPiece.BaseType.Monster;
					MonsterPieceType = MonsterPieceScript.BaseType.Goblin;
					break;
				case "A":
					PieceTypeString = "R";
					AddPieceType = BoardPiece.BaseType.Rock;
					break;
				default:
					break;
			}
			
			ButtonText.text = PieceTypeString;
		}
	}
	
	public void ToggleSpellBonus()
	{
		// Flips the flag and shows "S" when it is on and "s" when it is off; unlike the other
		// handlers, it does not check for a debug build.
		if (SpellBonus)
		{
			SpellBonus = false;
			SpellBonusText.text = "s";
		}
		else
		{
			SpellBonus = true;
			SpellBonusText.text = "S";
		}
	}
	
	public void DebugSwapify()
	{
		if (Debug.isDebugBuild)
		{
			// The spell name is handed over before DebugActivatedSpell is called.
			BoardSpellController.Instance.DebugPieceAddSpell("Swapify");
			GameStateController.Instance.DebugActivatedSpell();
		}
	}
	
	public void PieceAddPressed()
	{
		if (Debug.isDebugBuild)
		{
			BoardSpellController.Instance.DebugPieceAddSpell("DebugAdd");
			GameStateController.Instance.DebugActivatedSpell();
		}
	}
}
