/*
 * Holds a hero's prefabs and attack sound clips, plays a random clip through SwipeSoundManager as
 * a hero or friend attack sound, and instantiates new hero or friend objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroGameAsset : MonoBehaviour
{
	public GameObject HeroPrefab;
	public GameObject FriendPrefab;

	public List<AudioClip> AttackSounds;

	public void PlayAttackSound()
	{
		int attackSounds = AttackSounds.Count;
		// The integer Random.Range excludes its upper bound, so the index runs from 0 to Count -
		// 1; AttackSounds must hold at least one clip.
		int sndIndex = Random.Range(0, attackSounds);

		AudioClip clip = AttackSounds[sndIndex];

		SwipeSoundManager.Instance.AddSwipeAttackSound(clip);
	}

	public void PlayFriendAttackSound()
	{
		int attackSounds = AttackSounds.Count;
		int sndIndex = Random.Range(0, attackSounds);

		AudioClip clip = AttackSounds[sndIndex];

		SwipeSoundManager.Instance.AddFriendAttackSound(clip);
	}

	public GameObject GetNewHeroObject()
	{
		GameObject obj = GameObject.Instantiate(HeroPrefab);

		return obj;
	}

	public GameObject GetNewFriendObject()
	{
		GameObject obj = GameObject.Instantiate(FriendPrefab);
		
		return obj;
	}
}
