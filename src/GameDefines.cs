/*
 * Groups the game's shared enums, conversions between them and their int or string forms, and
 * constant identifier strings. Direction runs 0 to 3 in the order Up, Right, Down, Left, and
 * GetDirection and GetIntDirection convert between the two forms. GetKingdom turns an enum name
 * back into a world and logs an error when nothing matches. GetKingdomName maps a world to a
 * bracketed key and returns TextHelpers.LocalizedText of that key.
 */
using TMPro;

using System;
using UnityEngine;

public class GameDefines : MonoBehaviour 
{
	/// <summary>
	/// Result codes that keep success apart from errors that were handled and errors that were not.
	/// </summary>
	public enum CallResponse
	{
		UnhandledError,
		Success,
		HandledError
	}

	public enum Direction
	{
		Up = 0,
		Right = 1,
		Down = 2,
		Left = 3
	}

	/// <summary>
	/// Explicit values keep each world's number fixed even if members are reordered.
	/// </summary>
	[Serializable]
	public enum GameWorlds
	{
		Grasslands = 0,
		Desert = 1,
		SnowAndIce = 2,
		HauntedWoods = 3,
		Lavaworld = 4
	}

	/// <summary>
	/// For example, 2 gives Down, while out-of-range input such as 4 or -1 also gives Up, so it
	/// can't be told apart from 0.
	/// </summary>
	public static Direction GetDirection(int which)
	{
		switch(which)
		{
			case 0:
				return Direction.Up;
			case 1:
				return Direction.Right;
			case 2:
				return Direction.Down;
			case 3:
				return Direction.Left;
		}

		return Direction.Up;	
	}

    /// <summary>
    /// The inverse of GetDirection; the 0 fallback is reached only for values cast in from outside
    /// 0 to 3.
    /// </summary>
    public static int GetIntDirection(Direction direction)
    {
        switch (direction)
        {
            case Direction.Up:
                return 0;
            case Direction.Right:
                return 1;
            case Direction.Down:
                return 2;
            case Direction.Left:
                return 3;
        }

        return 0;
    }

    /// <summary>
    /// For example, Right gives Left, and applying it twice returns the input.
    /// </summary>
    public static Direction GetOppositeDirection(Direction direction)
    {
        switch (direction)
        {
            case Direction.Up:
                return Direction.Down;
            case Direction.Right:
                return Direction.Left;
            case Direction.Down:
                return Direction.Up;
            case Direction.Left:
                return Direction.Right;
        }

        return Direction.Up;
    }

    /// <summary>
    /// Matching is against the exact enum name, so "desert" does not match: it logs an error and
    /// returns Grasslands.
    /// </summary>
    public static GameDefines.GameWorlds GetKingdom(string kingdomStr)
	{
		if (kingdomStr == GameDefines.GameWorlds.Grasslands.ToString())
		{
			return GameDefines.GameWorlds.Grasslands;
		}			
		else if (kingdomStr == GameDefines.GameWorlds.Desert.ToString())
		{
			return GameDefines.GameWorlds.Desert;
		}			
		else if (kingdomStr == GameDefines.GameWorlds.SnowAndIce.ToString())
		{
			return GameDefines.GameWorlds.SnowAndIce;
		}			
		else if (kingdomStr == GameDefines.GameWorlds.HauntedWoods.ToString())
		{
			return GameDefines.GameWorlds.HauntedWoods;
		}			
		else if (kingdomStr == GameDefines.GameWorlds.Lavaworld.ToString())
		{
			return GameDefines.GameWorlds.Lavaworld;
		}
		
		Debug.LogError("Kingdom not found: " + kingdomStr);
		return GameDefines.GameWorlds.Grasslands;
	}
	
	/// <summary>
	/// These localization keys are written out and not built from the enum names.
	/// </summary>
	public const string GrasslandsNameString = "[KINGDOM_GRASSLANDS]";
	public const string DesertNameString = "[KINGDOM_DESERT]";
	public const string SnowAndIceNameString = "[KINGDOM_MOUNTAINS]";
	public const string HauntedWoodsNameString = "[KINGDOM_HAUNTED]";
	public const string LavaworldNameString = "[KINGDOM_LAVA]";

	public static string GetKingdomName(GameDefines.GameWorlds kingdom)
	{
		// Starts with the Grasslands key so any value outside the five worlds still gets a name.
		string name = GrasslandsNameString;
		switch(kingdom)
		{
			case GameDefines.GameWorlds.Grasslands:
				name = GrasslandsNameString;
				break;
			case GameDefines.GameWorlds.Desert:
				name = DesertNameString;
				break;
			case GameDefines.GameWorlds.SnowAndIce:
				name = SnowAndIceNameString;
				break;
			case GameDefines.GameWorlds.HauntedWoods:
				name = HauntedWoodsNameString;
				break;
			case GameDefines.GameWorlds.Lavaworld:
				name = LavaworldNameString;
				break;
		}

		return TextHelpers.LocalizedText(name);
	}
	
	/// <summary>
	/// As const, these strings are copied into each caller at compile time.
	/// </summary>
	public const string kMiscIconsGemIconId = "GemIcon";
	public const string kMiscIconsTokenIconId = "TokenIcon";
    public const string kHeroAbilitySoundId = "AbilitySfx";
    public const string kKingdomFootstepsSoundId = "FootstepsSfx";
    public const string kTreeMergeSoundId = "TreeMergeSfx";
    public const string kRockMergeSoundId = "RockMergeSfx";
    public const string SpawnAtEdgeString = "SpawnAtEdge";
    public const string SingleCellShiftString = "SingleCellShift";
    public const string AddOnSlayString = "AddOnSlay";
    public const string HeroMonsterChargeString = "HeroMonsterCharge";
    public const string CurrentConfigurationString = "CurrentConfig";
    public const string BasicMonsterString = "BasicMonster";
    public const string Level5MonsterString = "Level5Monster";
    public const string Level10MonsterString = "Level10Monster";
    public const string SwapSpellString = "Swap";
    public const string TeleportSpellString = "Teleport";
    public const string ColumnSpellString = "Column";
    public const string RowSpellString = "Row";
    public const string MergeSpellString = "Merge";
    public const string BombSpellString = "Bomb";
    public const string CullSpellString = "Cull";
}
