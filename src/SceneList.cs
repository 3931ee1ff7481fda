/*
 * Lists the game's scenes. None is last, so its value, 30, equals the number of named scenes.
 * Inserting or reordering entries changes the integer values of the entries that follow.
 */
using UnityEngine;

public class SceneList : MonoBehaviour
{
	[System.Serializable]
	public enum Scenes
	{
		Landing,
		Loading,
		BuilderGame,
		IveeStory,
		BlaydeStory,
		BurnieStory,
		QuivaStory,
		ShadoeStory,
		EntaeyceStory,
		BearSarkStory,
		SummerStory,
		GrassKingdom,
		DesertKingdom,
		MountainsKingdom,
		HauntedKingdom,
		LavaKingdom,
		IveeHero,
		BlaydeHero,
		BurnieHero,
		QuivaHero,
		ShadoeHero,
		EntaeyceHero,
		BearSarkHero,
		SummerHero,
		GlayciaStory,
		SkrullStory,
		SparklezStory,
		GlayciaHero,
		SkrullHero,
		SparklezHero,
		None
	}
}
