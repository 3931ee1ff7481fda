/*
 * Drives a star-progress badge: a normal star count is shown as a sprite picked from a list, and a
 * platinum count is shown as text on its own badge. Start saves the badge's resting local position
 * and scale, and the zoom-out methods restore them, so Start must run before any zoom-out.
 * ShowStarSparkle pops the badge up, spawns a sparkle and plays a sound. It then updates either
 * the platinum or the normal stars, depending on HeroData's platinum flag, and settles the badge
 * at scale 2. The zoom-in methods move the badge to y 25 at scale 2, either tweened over 0.6
 * seconds or snapped at once.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HeroProgressionDisplay : MonoBehaviour {

	public GameObject ProgressObject;
	public Image 	  CompletionImage;
	public Image      PlatinumCompletionImage;
	public TMPro.TextMeshProUGUI PlatCountText;

	public List<Sprite> CompletionStars;

	public GameObject StarSparkleObject;

	public AudioClip SparkleSound;

	private Vector3 localPos;
	private Vector3 localScale;

	private int currentCount;
	private int currentPlatinumCount;

	// Use this for initialization
	void Start () {
		localPos = ProgressObject.transform.localPosition;
		localScale = ProgressObject.transform.localScale;
	}

	public void ShowStars(int count) {
		Debug.Log ("ShowStars: " + count);

		currentCount = count;

		// Zero hides the image instead of indexing element -1.
		if (count == 0) {
			CompletionImage.enabled = false;
		} else {
			// The sprite index is count minus one, so a count of 3 shows element 2. The list needs
			// a sprite for each count up to the highest one passed in.
			CompletionImage.sprite = CompletionStars[count - 1];
			CompletionImage.enabled = true;
		}
	}

	public void ShowPlatinumStars(int count) {
		Debug.Log ("ShowPlatinumStars: " + count);
		currentPlatinumCount = count;

		// Zero hides the whole platinum badge object. Any other count shows the badge with the
		// number as text.
		if (count == 0) {
			PlatinumCompletionImage.gameObject.SetActive (false);
		} else {
			PlatinumCompletionImage.gameObject.SetActive (true);
			PlatCountText.text = count.ToString ();

		}
	}

	public void ShowStarSparkle(int count) {
		Debug.Log ("ShowStarSparkle: " + count);
		// Without a sparkle prefab there is no pop animation and no star update, so the displayed
		// count stays as it was.
		if (StarSparkleObject == null) {
			return;
		}
		
		StartCoroutine (PopIncrementStars(count));
	}

	private IEnumerator PopIncrementStars(int count) {

		Debug.Log ("PopIncrementStars: " + count);

		// The pop scales the badge up to 2.4 over 0.1 seconds. The tween is then stopped so it
		// cannot run alongside the shrink-back tween that follows.
		iTween.ScaleTo(ProgressObject, iTween.Hash("scale", new Vector3(2.4f, 2.4f, 1f), "islocal", true, "time", 0.1f));
		yield return new WaitForSeconds(0.1f);
		iTween.Stop(ProgressObject);

		if (StarSparkleObject != null) {
			GameObject SparkleObject = Instantiate (StarSparkleObject);
			SparkleObject.transform.SetParent (ProgressObject.transform);
			SparkleObject.transform.localPosition = new Vector3 (0, 0, -20);
		}
		SoundManager.Instance.PlaySound (SparkleSound);

		if (HeroData.Instance.PlatinumGame) {
			ShowPlatinumStars (count);
		} else {
			ShowStars (count);
		}

		// The badge settles at scale 2, the zoomed-in scale, not at the resting scale saved in
		// Start.
		iTween.ScaleTo(ProgressObject, iTween.Hash("scale", new Vector3(2f, 2f, 1f), "islocal", true, "time", 0.1f));
		yield return new WaitForSeconds(0.1f);
		iTween.Stop(ProgressObject);


	}

	public float ZoomInStarsImage() {
		Debug.Log ("ZoomInStarsImage.");

		iTween.MoveTo(ProgressObject, iTween.Hash("position", new Vector3(localPos.x, 25f, 0), "islocal", true, "time", 0.6f, "easeType", "easeInOutCubic"));
		iTween.ScaleTo(ProgressObject, iTween.Hash("scale", new Vector3(2f, 2f, 1f), "islocal", true, "time", 0.6f, "easeType", "easeInOutCubic"));
        // The returned value equals the tween time, so callers can wait until the zoom has
        // finished.
        return 0.6f;
	}

	public void ZoomInSnap() {
		Debug.Log ("ZoomInSnap.");

		iTween.Stop(ProgressObject);

		ProgressObject.transform.localPosition = new Vector3(localPos.x, 25f, 0);
		ProgressObject.transform.localScale = new Vector3(2f, 2f, 1f);
	}

	public float ZoomOutStarsImage() {
		Debug.Log ("ZoomOutStarsImage.");

		// Stopping first cancels any pop or zoom-in tween that is still running before the badge
		// is tweened back.
		iTween.Stop(ProgressObject);

		iTween.MoveTo(ProgressObject, iTween.Hash("position", localPos, "islocal", true, "time", 0.6f, "easeType", "easeInOutCubic"));
		iTween.ScaleTo(ProgressObject, iTween.Hash("scale", localScale, "islocal", true, "time", 0.6f, "easeType", "easeInOutCubic"));
		return 0.6f;
	}

	public void ZoomOutSnap() {
		Debug.Log ("ZoomOutSnap.");

		iTween.Stop(ProgressObject);

		ProgressObject.transform.localPosition = localPos;
		ProgressObject.transform.localScale = localScale;
	}
}
