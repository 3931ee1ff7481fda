/*
 * Marks one hero entry in the carousel: its selection star is hidden on Awake and then toggled by
 * Select and Unselect.
 */
using UnityEngine;

public class HeroSelectionItem : MonoBehaviour {

	public string HeroName;

	// UI Elements
	public GameObject Icon;
	public GameObject SelectionStar;


	// Use this for initialization
	void Awake () {
		SelectionStar.SetActive (false);
	}

	public void Select() {
		SelectionStar.SetActive (true);
	}

	public void Unselect() {
		SelectionStar.SetActive (false);
	}
}
