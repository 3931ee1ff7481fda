/*
 * Plays a fixed firework sound sequence through the shared SoundManager once the object starts: a
 * crack at 0.6 s, then bangs at 1.5 s, 1.7 s and 1.9 s after Start.
 */
using UnityEngine;
using System.Collections;

public class FireworksClusterSoundScript : MonoBehaviour {

	public AudioClip FireworksCrackSound; 
	public AudioClip FireworksBangSound; 

	// Use this for initialization
	private void Start () {
		StartCoroutine(DoSoundsCoRoutine());
	}
	
	private IEnumerator DoSoundsCoRoutine() {
		yield return new WaitForSeconds(0.6f);
		SoundManager.Instance.PlaySound(FireworksCrackSound);
		yield return new WaitForSeconds(0.9f);
		SoundManager.Instance.PlaySound(FireworksBangSound);
		yield return new WaitForSeconds(0.2f);
		SoundManager.Instance.PlaySound(FireworksBangSound);
		yield return new WaitForSeconds(0.2f);
		SoundManager.Instance.PlaySound(FireworksBangSound);
	}
}
