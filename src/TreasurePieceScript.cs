/*
 * Treasure piece behaviour: goblin-made treasure animations and loot coins.
 * DoGoblinTreasureCreation hides the piece, then runs one of two coroutines depending on whether
 * LootData reports the checked item. Both place the piece at the generating cell, glide it to its
 * own cell while the shadow grows, and play an effect until it finishes or pieces snap. The magnet
 * path then flies the piece toward the hero, scores the chest and removes the piece from its cell.
 * It finishes through EndTreasureEffect, which spawns coins and destroys the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TreasurePieceScript : MonoBehaviour
{

    public enum BaseType
    {
		Chest = 0,
		Gem
    }

	public BaseType TreasureType;
	public GameObject LootCoinPrefab;
	public SpriteRenderer ShadowRenderer;
	
	const string kOpenAnimParamName = "Open";
	/// <summary>
	/// Animator parameter id for the Open name, hashed once in Start.
	/// </summary>
	int openAnimParamId;

	// loot from chest
	public int AwardedLoot { get; set; }

	BoardPiece boardPiece;
	
	
    // Use this for initialization
    void Start()
    {
		openAnimParamId = Animator.StringToHash(kOpenAnimParamName);
    }

    // Update is called once per frame
    void Update()
    {
    }
	
	
	void PieceDestroyed()
	{
		Vector3 lp = transform.localPosition;
		// A destroyed treasure is moved 20 lower in z.
		lp.z -= 20.0f;
		transform.localPosition = lp;
	}

    void DoOneLootCoin(int loot)
    {
        // Uses boardPiece, so that field must already be set, as DoGoblinTreasureCreation does.
        GameObject lootGO = EffectsController.Instance.StartLootEffect(boardPiece, null);

        LootCoinController lootCoinController = lootGO.GetComponent<LootCoinController>();
        lootCoinController.LootAddToDisplay = loot;
        lootCoinController.StartLoot();
    }
	
	public void StartLootEffect()
	{
	}

	public void EndTreasureEffect()
	{
		// set the amount being looted
        DoLoot();
		
		// destroy me
		Object.Destroy(gameObject);
	}
	
	void DoLoot()
    {
        // separate coins for each 2
        if (LootCoinPrefab != null && AwardedLoot > 0)
        {
            // Example: AwardedLoot 7 gives three coins of 2 and then one coin of 1. AwardedLoot
            // ends at the remainder, 1, not at 0.
            for (int num = AwardedLoot / 2; num > 0; num--)
            {
                DoOneLootCoin(2);
                AwardedLoot -= 2;
            }

            if (AwardedLoot > 0)
            {
                DoOneLootCoin(AwardedLoot);
            }
        }
	}



    public void DoGoblinTreasureCreation(GridCell genCel)
    {
        // Cached here, before either coroutine or DoOneLootCoin reads it.
        boardPiece = gameObject.GetComponent<BoardPiece>();
        boardPiece.SetInvisible();

        if(LootData.Instance.HasLootItem("loot_11"))
        {
            StartCoroutine(TreasureMagnetCoroutine(genCel));
            return;
        }

        StartCoroutine(GoblinTreasureCoroutine(genCel));
    }

    IEnumerator TreasureMagnetCoroutine(GridCell genCell)
    {
		boardPiece = gameObject.GetComponent<BoardPiece>();
		boardPiece.IsBusy++;
		
		
        // Starts at the generating cell's position and then moves to the piece's own cell.
        genCell.SetPiecePosToCelPos(boardPiece);
        ShadowRenderer.enabled = false;

        yield return new WaitForSeconds(GameConfig.Instance.PieceMoveTime / 3.0f); // bit of a delay, so we still see the piece swapping

        Vector3 target = boardPiece.GetPieceCellPos(boardPiece.Cell);
        float distance = Vector3.Distance(transform.position, target);
        // Time grows with distance: 1000 units takes 0.4 s. The shadow's delay of time minus 0.3
        // makes its 0.3 s growth end with the move.
        float time = distance * 0.0004f;

        iTween.MoveTo(gameObject, iTween.Hash("position", boardPiece.GetPieceCellPos(boardPiece.Cell),
            "islocal", true, "time", time, "easeType", "easeInOutCubic"));

        ShadowRenderer.gameObject.transform.localScale = new Vector3(0,0,1);
        float delay = time - 0.3f;
        ShadowRenderer.enabled = true;
        iTween.ScaleTo(ShadowRenderer.gameObject, iTween.Hash("scale", new Vector3(0.8f,0.7f,1), "islocal", true, "delay", delay, "time", 0.3f));

        GameObject effect = EffectsController.Instance.StartGoblinTreasureEffect(boardPiece);
        effect.transform.SetParent(boardPiece.transform);

        Animator animator = effect.GetComponent<Animator>();
        SkeletonBonesController bonesController = effect.GetComponent<SkeletonBonesController>();
        animator.speed = 0.55f; 

        // Stops waiting early if pieces snap, so a snap cuts the effect short.
        while(!bonesController.IsFinished && !GameStateController.Instance.DoPiecesSnap())
            yield return null;

        iTween.Stop(ShadowRenderer.gameObject);
        iTween.Stop(gameObject);

        Object.Destroy(effect.gameObject);

        // PiecesCanSnap is true only while the piece flies toward the hero; it is set false again
        // afterwards.
        GameStateController.Instance.ClearPendingSwipes();
        GameConfig.Instance.PiecesCanSnap = true;
        if(!GameStateController.Instance.DoPiecesSnap())
        {
            gameObject.transform.localPosition = boardPiece.GetPieceCellPos(boardPiece.Cell);
            boardPiece.SetVisible();
            // st a little in front when we have the half-way in perspective portion of the board
            Vector3 lp = gameObject.transform.localPosition;
            lp.z -= 30.0f;
            gameObject.transform.localPosition = lp;

            GridCell heroCel = PuzzleGameBoard.Instance.GetHeroCell();
            target = boardPiece.GetPieceCellPos(heroCel);
            target.z -= 30.0f;
            distance = Vector3.Distance(transform.position, target);

            // Half the per-unit factor of the first move: 1000 units takes 0.2 s.
            time = distance * 0.0002f;
            iTween.MoveTo(gameObject, iTween.Hash("position", target,
                "islocal", true, "time", time, "easeType", "easeInQuad"));

            // Polls every 0.05 s so that a snap during the flight ends it at once.
            while(time > 0.0f)
            {
                yield return new WaitForSeconds(0.05f);
                time -= 0.05f;
                if(GameStateController.Instance.DoPiecesSnap())
                    time = 0.0f;
            }
            iTween.Stop(gameObject);
        }
        GameConfig.Instance.PiecesCanSnap = false;

        // do chest loot (scored before aniem because it was taking so long)
        int treasureScore = GameScoringController.Instance.GetChestScoreAmount();
        GameStatsManager.Instance.ScoreTotal.Value += treasureScore;
		AwardedLoot = treasureScore;

        GameSoundController.PlaySound("PickupChest");

		// Released before the piece leaves its cell and EndTreasureEffect destroys the object,
		// which ends this coroutine.
		boardPiece.IsBusy--;
		
        // clean up      
        boardPiece.RemovePieceFromCell();
		
		EndTreasureEffect();
    }

    IEnumerator GoblinTreasureCoroutine(GridCell genCell)
    {
		boardPiece = gameObject.GetComponent<BoardPiece>();
		boardPiece.IsBusy++;
		
		
        genCell.SetPiecePosToCelPos(boardPiece);
        ShadowRenderer.enabled = false;

        yield return new WaitForSeconds(GameConfig.Instance.PieceMoveTime / 3.0f); // bit of a delay, so we still see the piece swapping

        Vector3 target = boardPiece.GetPieceCellPos(boardPiece.Cell);
        float distance = Vector3.Distance(transform.position, target);
        float time = distance * 0.0004f;

        iTween.MoveTo(gameObject, iTween.Hash("position", boardPiece.GetPieceCellPos(boardPiece.Cell),
            "islocal", true, "time", time, "easeType", "easeInOutCubic"));

        ShadowRenderer.gameObject.transform.localScale = new Vector3(0,0,1);
        float delay = time - 0.3f;
        ShadowRenderer.enabled = true;
        iTween.ScaleTo(ShadowRenderer.gameObject, iTween.Hash("scale", new Vector3(0.8f,0.7f,1), "islocal", true, "delay", delay, "time", 0.3f));

        GameObject effect = EffectsController.Instance.StartGoblinTreasureEffect(boardPiece);
        effect.transform.SetParent(boardPiece.transform);

        Animator animator = effect.GetComponent<Animator>();
        SkeletonBonesController bonesController = effect.GetComponent<SkeletonBonesController>();
        animator.speed = 0.55f; 

        while(!bonesController.IsFinished && !GameStateController.Instance.DoPiecesSnap())
            yield return null;

        iTween.Stop(gameObject);
        // The plain path always ends with the piece on its cell and its shadow at full scale,
        // whatever the tweens reached.
        gameObject.transform.localPosition = boardPiece.GetPieceCellPos(boardPiece.Cell);

        iTween.Stop(ShadowRenderer.gameObject);
        ShadowRenderer.enabled = true;
        ShadowRenderer.gameObject.transform.localScale = new Vector3(0.8f,0.7f,1);

        Object.Destroy(effect.gameObject);
	
		boardPiece.SetVisible();
        boardPiece.IsBusy--;

    }

}
