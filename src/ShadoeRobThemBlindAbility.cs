/*
 * Rob Them Blind clears nothing: it plays stab effects over the hero's cell to award one gem and
 * then one token, and when the running ability came from the player's hero it summons a cloned
 * friend hero onto a random free cell before signalling completion.
 */
using UnityEngine;
using System.Collections;

public class ShadoeRobThemBlindAbility : HeroAbility {

	public AudioClip ShadoePoofSound;
	public AudioClip ShadoeStabSound;
	public GameObject SummonShadoeEffect;

	/// <summary>
	/// Always false, so AbilityWillRemovePieces never reports this ability as removing pieces.
	/// </summary>
	public static bool CanClearPieces()
	{
		return false;
	}

	/// <summary>
	/// Returning true means ActivateAbilityStartAction never routes this ability to NoPieces.
	/// </summary>
	public override bool DoPieceSelection()
	{
		// there will always be pieces
		return true;
	}

	public override void StartAbility()
	{
		StartCoroutine(GiveGemsCoroutine());
	}

	private IEnumerator GiveGemsCoroutine()
	{
		// Each counter drives one pass of effect, 0.2 s pause, award and 0.7 s pause, so one gem
		// and one token take about 1.8 s.
		int gems = 1;
		int tokens = 1;

		BoardPiece piece = PuzzleGameBoard.Instance.GetHeroCell().Piece;
		while (gems > 0) {
			GameObject abilityEffect = Instantiate(EffectPrefab) as GameObject;
			EffectsController.Instance.PlayHeroAbilityEffectOverPiece(piece.Cell, abilityEffect);
			SoundManager.Instance.PlaySound(ShadoeStabSound);
			yield return new WaitForSeconds(0.2f);
			PlayerBonusAwardController.Instance.GivePlayerGem(piece, 1);
			yield return new WaitForSeconds(0.7f);
			gems--;
		}

		while (tokens > 0) {
			GameObject abilityEffect = Instantiate(EffectPrefab) as GameObject;
			EffectsController.Instance.PlayHeroAbilityEffectOverPiece(piece.Cell, abilityEffect);
			SoundManager.Instance.PlaySound(ShadoeStabSound);
			yield return new WaitForSeconds(0.2f);
			PlayerBonusAwardController.Instance.GivePlayerToken(piece, 1, true);
			yield return new WaitForSeconds(0.7f);
			tokens--;
		}

		// Reads the entry StartAbility took from the queue; friend-triggered entries, queued with
		// HeroActivated false, skip the summon, as does a board with no free cell.
		if (HeroAbilityController.Instance.CurrentActiveAbility.HeroActivated) {
			GridCell summonCell = PuzzleGameBoard.Instance.GetRandomFreeCell();
			if (summonCell != null) {
				GameObject effect = Instantiate(SummonShadoeEffect) as GameObject;
				EffectsController.Instance.PlayEffectOverCell(effect, summonCell, false);
				SoundManager.Instance.PlaySound(ShadoePoofSound);
				yield return new WaitForSeconds(0.4f);
				string friendHero = HeroGameResourceManager.Instance.PrepareClonedHeroFriend();
				HeroGameResourceManager.Instance.FriendWasActivated(friendHero);
				GameObject clonedFriend = PieceTypeController.Instance.GetFriendPiece(friendHero);
				BoardPiece pieceToAdd = clonedFriend.GetComponent<BoardPiece>();
				// The friend's piece goes into the chosen cell, then the FriendsSummoned stat is
				// incremented and a 2 s wait runs before completion is signalled.
				summonCell.SetPiece(pieceToAdd, true);
				GameStatsManager.Instance.FriendsSummoned.Value++;
				yield return new WaitForSeconds(2);
			}
		}

		CompletedAbility();
	}
}
