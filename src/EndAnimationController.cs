/*
 * Plays the end-of-game screen's animator states by name and switches on or off the objects each
 * stage needs. Separate methods play the drop and slide-in sounds through the sound manager. The
 * end game presentation calls Idle, ShowGameOver, StartScoreSequence and the bonus steps in order
 * as its states advance.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndAnimationController : MonoBehaviour
{
	public GameObject GameOverTextObject;
	public Image AlphaBacking;
	public GameObject GameScoreObject;
	public GameObject PanelBackdrop;
	public Image HeroImage;
	public GameObject StarburstObject;

	public AudioClip HeroDropSound;
	public AudioClip ScoreDropSound;
	public AudioClip BonusSlideInSound;

	private Animator EndGameAnimator;

	private void Awake()
	{
		// The Animator must sit on the same object, because every state method below uses it.
		EndGameAnimator = GetComponent<Animator>();
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void Idle()
	{
		EndGameAnimator.Play("Idle");
	}

	public void ShowGameOver(BoardPiece piece)
	{
		StarburstObject.SetActive(false);
		GameOverTextObject.SetActive(true);
		AlphaBacking.gameObject.SetActive(true);
		// The backing is reset to fully transparent white before the clip plays.
		AlphaBacking.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

		// Offline games use a separate game over clip.
		if (GameController.Instance.IsOfflineGame)
		{
			EndGameAnimator.Play("OfflineGameOver");
		}
		else
		{
			EndGameAnimator.Play("gameOver");
		}

	}

	public void StartScoreSequence()
	{
		HeroImage.gameObject.SetActive(true);
		PanelBackdrop.SetActive(true);
		EndGameAnimator.Play("Start");
	}

	public void PlayHeroDropSound()
	{
		SoundManager.Instance.PlaySound(HeroDropSound);
	}

	public void DoGameScore()
	{
		GameOverTextObject.SetActive(false);
		// SetParent keeps the score object's world position while moving it under the backdrop.
		GameScoreObject.transform.SetParent(PanelBackdrop.transform);
		EndGameAnimator.Play("GameScore");
		StarburstObject.SetActive(true);
	}

	public void PlayGameScoreDropSound()
	{
		SoundManager.Instance.PlaySound(ScoreDropSound);
	}

	public void DoHeroBonus()
	{
		EndGameAnimator.Play("HeroBonus");
	}

	public void PlaySlideInSound()
	{
		SoundManager.Instance.PlaySound(BonusSlideInSound);
	}

	public void DoLevelBonus()
	{
		EndGameAnimator.Play("LevelBonus");
	}

	public void DoEndLevelBonus()
	{
		EndGameAnimator.Play("EndLevelBonus");
	}

	public void DoExitEndGame()
	{
		EndGameAnimator.Play("ExitEndGame");
	}
	public void DoFinish()
	{
		EndGameAnimator.Play("Finish");
	}


}
