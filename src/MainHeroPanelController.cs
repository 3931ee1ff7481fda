/*
 * Fills the main hero panel for the selected hero. It shows either the locked or the unlocked
 * panel, puts the name key on the matching name cell and, for unlocked heroes, shows a star sprite
 * for quest progress. SetHero stores the hero name and caches its data, and LanguageChanged later
 * reuses that name, so SetHero should run first when heroes exist. With no heroes loaded, the
 * unlocked panel shows a fixed fallback name and no stars. Names are removed from both cells when
 * the menu closes, or half a second after it starts hiding.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DataModel;
using I2.Loc;
using UnityEngine.UI;
using TMPro;

public class MainHeroPanelController : MonoBehaviour {
	public GameObject UnlockedPanel;
	public GameObject LockedPanel;

	public CellMenuName UnlockedName;
	public CellMenuName LockedName;

	public Image CompleteStarsImage;
	public Image CompletePlatStarsImage;

	public TextMeshProUGUI PlatCountText;
	public TextMeshProUGUI PlatCount2Text;
	public List<Sprite> CompletionSprites;

	private string currentSelectionHeroName;
	private HeroDataModel heroData;

	public void MainMenuOpening() {
	}

	public void LanguageChanged() {
		// This fallback name is used only when HeroData reports zero heroes.
		string name = "Ivee";
		if (HeroData.Instance.NumHeroes > 0) {
			// currentSelectionHeroName has no value until SetHero has run.
			heroData = HeroData.Instance.HeroDataWithName (currentSelectionHeroName);
			name = heroData.nameKey;
		}

		if (HeroData.Instance.NumHeroes == 0) {
			UnlockedName.thisName = name;
			UnlockedName.SetDetailsName();
		} else {
			if (heroData.locked) {
				LockedName.thisName = name;
				LockedName.SetDetailsName();
			} else {
				UnlockedName.thisName = name;
				UnlockedName.SetDetailsName();
			}
		}
	}

	public void MainMenuClosing() {
    UnlockedName.RemoveMenuName();
    LockedName.RemoveMenuName();
	}

	public void MainMenuIsHiding() {
		StartCoroutine (RemoveNameCoroutine ());
	}

	private IEnumerator RemoveNameCoroutine() {
		yield return new WaitForSeconds (0.5f);
    UnlockedName.RemoveMenuName();
    LockedName.RemoveMenuName();
	}

	public void MainMenuIsShowing() {
	}

	public void SetHero(string heroName) {
		currentSelectionHeroName = heroName;

		string name = "Ivee";
		if (HeroData.Instance.NumHeroes > 0) {
			heroData = HeroData.Instance.HeroDataWithName (currentSelectionHeroName);
			name = heroData.nameKey;
		}

		if (HeroData.Instance.NumHeroes == 0) {
			UnlockedPanel.SetActive (true);
			LockedPanel.SetActive (false);
			SetStarsEnabled (false);

			UnlockedName.thisName = name;
			UnlockedName.SetDetailsName ();

		} else {
			// Star counts come from the hero's quest and platinum progression through
			// HeroData.CalculateHeroLevelStars.
			HeroLevelData levelData = HeroData.Instance.GetHeroLevelData (currentSelectionHeroName);
			int starCount = HeroData.CalculateHeroLevelStars (levelData.QuestProgression);
			int platCount = HeroData.CalculateHeroLevelStars (levelData.PlatinumProgression);

			if (heroData.locked) {
				LockedName.thisName = name;
				LockedName.SetDetailsName ();

				UnlockedPanel.SetActive (false);
				LockedPanel.SetActive (true);
				// Locked heroes show no stars, whatever their progress.
				SetStarsEnabled (false);
			} else {
				UnlockedName.thisName = name;
				UnlockedName.SetDetailsName ();

				UnlockedPanel.SetActive (true);
				LockedPanel.SetActive (false);

				ShowStars (starCount, platCount);
			}
		}
	}

	private void SetStarsEnabled(bool enabled) {
		CompleteStarsImage.enabled = enabled;
	}

	private void SetPlatStarsEnabled(bool enabled) {
		CompletePlatStarsImage.gameObject.SetActive(enabled);
	}

	private void ShowStars(int count, int platCount) {
		if (count == 0) {
			SetStarsEnabled(false);
		} else {
			SetStarsEnabled(true);
			// A count of 1 picks the first sprite, so CompletionSprites needs an entry for each
			// possible count.
			CompleteStarsImage.sprite = CompletionSprites[count - 1];
		}

		// The platinum image is hidden on every call.
		SetPlatStarsEnabled (false);
	}
}
