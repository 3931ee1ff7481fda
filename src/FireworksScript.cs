/*
 * Each DoOneFirework call plays the bang and picks a random prefab from FireworksPrefabs. It then
 * places the firework under the scoring controller at a random spot with its scale reset to 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class FireworksScript : MonoBehaviour {
	public AudioClip BangSound;
	public List<GameObject> FireworksPrefabs;
	
	public void DoOneFirework() {
		SoundManager.Instance.PlaySound(BangSound);
		// Integer Random.Range excludes the maximum, so the index runs from 0 to Count-1; an empty
		// list makes the indexer throw.
		int randomIndex = Random.Range(0, FireworksPrefabs.Count);
		GameObject prefab = FireworksPrefabs[randomIndex];
		
		GameObject fireworks = (GameObject)Instantiate(prefab);
		fireworks.transform.SetParent(GameScoringController.Instance.gameObject.transform);
		fireworks.transform.localScale = new Vector3(1,1,1);
		float posX = Random.Range(-160f, 160f);
		float posY = Random.Range(-63f, 220f);
		fireworks.transform.localPosition = new Vector3(posX, posY, 0);
	}
}
