/*
 * Drives the end-of-game score panel. It shows or hides the headings and score texts together,
 * writes one heading to every copy, and formats the score and bonus numbers with commas. It also
 * spawns sparkle effects under the pop-star container, using only the assigned scene references
 * and no state of its own.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class EndGameScoreController : MonoBehaviour {
   public List<TextMeshProUGUI> HeadingList;
   public TextMeshProUGUI       Score;
   public TextMeshProUGUI       BonusScore;
   public GameObject            PopStarContainer;
   public GameObject            ScoreSparkPrefab;

   public void SetAllActive(bool active) {
      foreach (TextMeshProUGUI proText in HeadingList)
      {
         proText.gameObject.SetActive(active);
      }

      Score.gameObject.SetActive(active);
      BonusScore.gameObject.SetActive(active);
   }

   public void SetHeading(string text) {
      foreach (TextMeshProUGUI proText in HeadingList)
      {
         proText.text = text;
      }
   }

   public void SetScore(int score) {
      Score.text = TextHelpers.CommaSeparatedNumber(score);
   }
   public void SetBonus(int bonus) {
      // The bonus line joins the localized label and the grouped number with a single space.
      BonusScore.text = TextHelpers.LocalizedText("[BONUS]") + " " + TextHelpers.CommaSeparatedNumber(bonus);
   }

   public void DoScoreSparkle() {
      // Spawns three sparkles in PopStarContainer's local space: right at x 34..46, left at the
      // negated value of a fresh draw, centre at x 0, each with its own y between -12 and 12;
      // nothing spawns without a prefab.
      if (ScoreSparkPrefab == null) return;

      // right
      float xpos = Random.Range(34.0f, 46.0f);
      float ypos = Random.Range(12.0f, -12.0f);
      var sparkle = (GameObject)Instantiate(ScoreSparkPrefab);
      sparkle.transform.SetParent(PopStarContainer.gameObject.transform);
      sparkle.transform.localPosition = new Vector3(xpos, ypos, 0);

      // left
      xpos = Random.Range(34.0f, 46.0f);
      ypos = Random.Range(12.0f, -12.0f);
      sparkle = (GameObject)Instantiate(ScoreSparkPrefab);
      sparkle.transform.SetParent(PopStarContainer.gameObject.transform);
      sparkle.transform.localPosition = new Vector3(-xpos, ypos, 0);

      // center
      ypos = Random.Range(12.0f, -12.0f);
      sparkle = (GameObject)Instantiate(ScoreSparkPrefab);
      sparkle.transform.SetParent(PopStarContainer.gameObject.transform);
      sparkle.transform.localPosition = new Vector3(0, ypos, 0);
   }
}
