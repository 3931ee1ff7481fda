/*
 * Singleton heart display for the dragon. Setting DragonObject shows or hides the hearts and
 * refills them, and LateUpdate keeps the display on the dragon's local position. UpdateHealth
 * swaps full and empty sprites.
 */
using UnityEngine;
using System.Collections.Generic;

public class DragonHealthScript : MonoBehaviour {
	public Sprite		FullHealthSprite;
	public Sprite		EmptyHealthSprite;
	public List<SpriteRenderer> HeartList;
	
	public static DragonHealthScript Instance { get; private set; }
	private GameObject _DragonObject;
	public GameObject DragonObject {
		get {	
			return _DragonObject;
		}	
		set {
			_DragonObject = value;
			SetActivateHealth();
		}
	}
	
	void Awake() {

		// A duplicate is destroyed and does not replace Instance.
		if (Instance != null && Instance != this) {
			Destroy(this.gameObject);
			return;
		}
		Instance = this;		
		DragonObject = null;
		CheckPlatinum();
		
	}	
	
	private void CheckPlatinum() {
		if (!HeroData.Instance.PlatinumGame) {
			return;
		}
		Vector3 pos = new Vector3(-66f, 97f, 0);
		// In a platinum game the hearts are laid out 44 apart from x -66, giving -66, -22, 22 and
		// 66 for four hearts.
		for (int i=0;i<HeartList.Count;i++) {
			HeartList[i].transform.localPosition = pos;
			pos.x += 44f;
			
		}
	}
	
	void LateUpdate() {
		if (this._DragonObject != null) {
			this.gameObject.transform.localPosition = this._DragonObject.transform.localPosition;
		}
	}
	
	public void UpdateHealth(int health) {
		for (int i = 0; i < HeartList.Count; i++) {
			// Heart i is full when health is at least i + 1; health 2 fills hearts 0 and 1 and
			// empties the rest.
			if (health < (i+1)) {
				HeartList[i].sprite = EmptyHealthSprite;
			} else {
				HeartList[i].sprite = FullHealthSprite;
			}
		}
	}
	
	private void SetActivateHealth() {
		
		int activateHealth = 3;
		if (HeroData.Instance.PlatinumGame) {
			activateHealth = 4;
		}	
		// HeartList must hold at least 3 hearts, or 4 in a platinum game; passing activateHealth +
		// 1 below fills every heart up to that count.
		for (int i=0; i<activateHealth; i++) {
			HeartList[i].gameObject.SetActive(this._DragonObject != null);		
		}
		UpdateHealth(activateHealth + 1);
		
		if (this.DragonObject != null) {
			this.gameObject.transform.localPosition = this._DragonObject.transform.localPosition;
		}
	}

}
