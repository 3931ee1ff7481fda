/*
 * Keeps one persistent object holding sprite and audio arrays set in the inspector; it survives
 * scene loads through DontDestroyOnLoad, and duplicates destroy themselves.
 */
using UnityEngine;

public class GameAssetList : MonoBehaviour
{
	public static GameAssetList Instance
	{
		get;
		private set;
	}

	public Sprite[] Sprites;
	public AudioClip[] Audio;

	private void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}

		Instance = this;
		DontDestroyOnLoad(gameObject);
	}
}
