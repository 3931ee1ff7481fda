/*
 * Collects sound requests during a swipe and plays the single highest-priority one when the board
 * shifts. Each request replaces the stored one only if its priority is strictly higher than the
 * current one. A swipe start clears the stored sound and priority, and each shift plays the stored
 * sound and then resets, so later shifts in the same swipe play only sounds added afterwards.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A sound given either by a clip or by an id; a null clip means the id is played.
/// </summary>
public class SwipeSoundData
{
	public string Id;
	public AudioClip Clip;

	public SwipeSoundData (string id)
	{
		Id = id;
		Clip = null;
	}

	public SwipeSoundData(AudioClip clip)
	{
		Id = string.Empty;
		Clip = clip;
	}
}
public class SwipeSoundManager : MonoBehaviour
{
	public static SwipeSoundManager Instance {get; private set;}

	private List<string> IdList = new List<string>();
	private List<SwipeSoundData> DataList = new List<SwipeSoundData>();
	public const float FootstepsPriority = 0.1f;
	public const float ResourceMergePriority = 0.2f;
	public const float VillageMergePriority = 0.3f;
	public const float TowerMergePriority = 0.4f;
	public const float CityMergePriority = 0.5f;
	public const float DungeonMergePriority = 0.6f;
	public const float FriendAttackPriority = 0.8f;
	public const float HeroAttackPriority = 0.9f;

	/// <summary>
	/// Priority of the stored sound; 0 means nothing is waiting.
	/// </summary>
	private float CurrentPriority;
	private AudioClip AttackClip;

	private void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
	}

	// Use this for initialization
	void Start ()
	{
		PuzzleBoardController.Instance.startSwipeEvent += Instance_startSwipeEvent;
		PuzzleBoardController.Instance.swipeShiftingEvent += Instance_swipeShiftingEvent;
	}

	private void PlayOneSound(SwipeSoundData data)
	{
		if (data.Clip != null)
		{
			SoundManager.Instance.PlaySound(data.Clip);
		}
		else
		{
			GameSoundController.PlaySound(data.Id);
		}
		
	}

	private void Instance_swipeShiftingEvent(GameDefines.Direction direction)
	{
		// A shift with no request since the last reset plays nothing.
		if (CurrentPriority > 0)
		{
			SwipeSoundData data = DataList[0];
			if (DataList.Count > 1)
			{
				// One of the listed sounds is picked at random.
				int index = UnityEngine.Random.Range(0, DataList.Count);
				data = DataList[index];
			}
			PlayOneSound(data);
			CurrentPriority = 0;
			DataList.Clear();
		}
	}

	private void Instance_startSwipeEvent()
	{
		// Resets per swipe so a quiet shift from an earlier swipe cannot carry a sound over.
		DataList.Clear();
		IdList.Clear();
		CurrentPriority = 0;
	}

	public void AddSwipeSound(string id, float priority)
	{
		// Equal priority is rejected, so the first request at a given level wins: two 0.3 village
		// merges keep the first.
		if (priority <= CurrentPriority)
			return;
		SwipeSoundData data = new SwipeSoundData(id);
		DataList.Clear();
		DataList.Add(data);
		CurrentPriority = priority;
	}

	public void AddSwipeSound(AudioClip sound, float priority)
	{
		if (priority <= CurrentPriority)
			return;
		SwipeSoundData data = new SwipeSoundData(sound);
		DataList.Clear();
		DataList.Add(data);
		CurrentPriority = priority;
	}

	public void AddSwipeAttackSound(AudioClip sound)
	{
		AddSwipeSound(sound, HeroAttackPriority);
	}

	public void AddFriendAttackSound(AudioClip sound)
	{
		AddSwipeSound(sound, FriendAttackPriority);
	}
}
