/*
 * Holds the list of kingdoms, each linking a game world to a loadable scene, its music and, once
 * loaded, the KingdomSceneData found in that scene. One scene-wide instance loads the hero's
 * starting kingdom in Start, registers merge sounds and plays random music that chains on to the
 * next track. A later kingdom switch takes two calls: LoadNextKingdom loads the new scene in the
 * background, then ChangeKingdom waits for its data, switches the sprites the properties serve and
 * raises KingdomChangedEvent. Six seconds later it unloads the old scene and starts the new
 * kingdom's music.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class KingdomResource
{
    public GameDefines.GameWorlds GameWorld;
    public SceneList.Scenes WorldScene;
    /// <summary>
    /// Null until the scene's load callback fills it; coroutines poll it to know the scene is
    /// ready, and it is set back to null when the scene is unloaded.
    /// </summary>
    public KingdomSceneData SceneData { get; set; }
    public AudioClip[] Music;
}


public class KingdomGameResourceManager : MonoBehaviour
{
    public static KingdomGameResourceManager Instance { get; private set; }    // Singleton

    public Sprite[] VillagePieces;
    public Sprite[] CastlePieces;
    public Sprite[] TowerPieces;
    public Sprite DungeonPiece;

    public static event System.Action KingdomChangedEvent;
    public static event System.Action InitialKingdomSetEvent;

    public List<KingdomResource> Kingdoms;

    // Merge sounds - Trees & Rocks
    public List<AudioClip> TreeMergeAudioList;
    public List<AudioClip> RockMergeAudioList;


    // Create Sounds
    public AudioClip VillageCreateSound;
    public AudioClip CityCreateSound;
    public AudioClip TowerCreateSound;
    public AudioClip DungeonCreateSound;

    // Swipes Sounds
    public List<AudioClip> SwipeAudioList;
    
    // Endgame Music
    public AudioClip EndgameMusic;

    /// <summary>
    /// Index into Kingdoms that the sprite properties and the music read; ChangeKingdom sets it at
    /// once, before CurrentKingdom changes.
    /// </summary>
    private int WhichKingdom;
    /// <summary>
    /// Switched only once the new kingdom's data exists; the previous value is the kingdom whose
    /// scene gets unloaded.
    /// </summary>
    private KingdomResource CurrentKingdom;

    private const int KingdomCount = 5;

    #region Properties

    public Sprite[] RockPieces
    {
        // These getters read the scene data of Kingdoms[WhichKingdom], so that kingdom must be
        // loaded first (see KingdomLoaded).
        get { return Kingdoms[WhichKingdom].SceneData.RockPieces; }
        set { }
    }

    public Sprite[] TreePieces
    {
        get { return Kingdoms[WhichKingdom].SceneData.TreePieces; }
        set { }
    }

    public Sprite GameBoard
    {
        get { return Kingdoms[WhichKingdom].SceneData.GameBoard; }
        set { }
    }
    public Sprite GameBoardBottom
    {
        get { return Kingdoms[WhichKingdom].SceneData.GameBoardBottom; }
        set { }
    }

    public bool KingdomLoaded { get { return Kingdoms[WhichKingdom].SceneData != null; } }

    #endregion

    #region MonoBehaviour

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        Instance = this;
        WhichKingdom = 0;
        // Kingdoms needs at least one entry; Start replaces this default with the hero's starting
        // world.
        CurrentKingdom = Kingdoms[WhichKingdom];
    }

    void Start()
    {
        // HeroGameResourceManager sets the starting world in its Awake, so it is ready here.
        GameDefines.GameWorlds kingdom = HeroGameResourceManager.Instance.GetHeroStartingWorld();

        WhichKingdom = GetKingdomIndex(kingdom);
        CurrentKingdom = Kingdoms[WhichKingdom];

        LoadInitialKingdom(CurrentKingdom);

        PlayKingdomMusic();
        SetKingdomAudio();
        AddResourceMergeAudio();
    }

    #endregion

    #region Kingdom management

    private void LoadInitialKingdom(KingdomResource kingdom)
    {
        // The name of the WorldScene enum value is used as the scene name.
        string sceneName = kingdom.WorldScene.ToString();

        System.Action retAction = () =>
            {
                // The first object returned for the scene must carry KingdomSceneData; it is
                // stored before InitialKingdomSetEvent fires, so listeners see KingdomLoaded as
                // true.
                GameObject go = GameSceneManager.Instance.GetFirstGameObjectFromScene(sceneName);
                KingdomSceneData data = go.GetComponent<KingdomSceneData>();
                kingdom.SceneData = data;

                if (InitialKingdomSetEvent != null)
                    InitialKingdomSetEvent();

            };

        GameSceneManager.Instance.AddScene(sceneName, retAction);
    }

    private void AddResourceMergeAudio()
    {
		for(int i=0; i<TreeMergeAudioList.Count; i++)
		{
			// Registered as "TreeMergeSfx" plus the list index, e.g. TreeMergeSfx0 to
			// TreeMergeSfx2 for three clips; GetTreeMergeSoundId builds the same names.
			string name = "TreeMergeSfx" + i.ToString();
			GameSoundController.AddSound(name, TreeMergeAudioList[i]);
		}

		for(int i=0; i<RockMergeAudioList.Count; i++)
		{
			string name = "RockMergeSfx" + i.ToString();
			GameSoundController.AddSound(name, RockMergeAudioList[i]);
		}
    }

    // Return the id of a random tree merge sound
    public string GetTreeMergeSoundId()
    {
        int count = TreeMergeAudioList.Count;
        // Integer Random.Range excludes the upper bound, so with three clips the index is 0, 1 or
        // 2, each matching a registered name.
        int which = UnityEngine.Random.Range(0, count);
        string name = "TreeMergeSfx" + which.ToString();

        return name;
    }

    public string GetRockMergeSoundId()
    {
        int count = RockMergeAudioList.Count;
        int which = UnityEngine.Random.Range(0, count);
        string name = "RockMergeSfx" + which.ToString();

        return name;
    }

    public AudioClip GetSwipeAudio()
    {
        int count = SwipeAudioList.Count;
        int which = UnityEngine.Random.Range(0, count);

        return SwipeAudioList[which];
    }

    // Called by the StoryScene to start spinning up the next kingdom.
    // The kingdom scene loads its prefab from resoruces and then adds it to the hierarchy
    // We need to find the object.
    public void LoadNextKingdom(GameDefines.GameWorlds world)
    {
        // A world that is not listed falls back to index 0 through GetKingdomIndex.
        int KingdomIndex = GetKingdomIndex(world);
        StartCoroutine(KingdomLoadCoroutine(Kingdoms[KingdomIndex]));
    }

    IEnumerator KingdomLoadCoroutine(KingdomResource newKingdom)
    {
        // Load the next kingdom in the background
        string newSceneName = newKingdom.WorldScene.ToString();

        System.Action retAction = () =>
        {
            GameObject go = GameSceneManager.Instance.GetFirstGameObjectFromScene(newSceneName);
            KingdomSceneData data = go.GetComponent<KingdomSceneData>();
            newKingdom.SceneData = data;
        };

        // The callback stores the scene data, and the loop below yields once per frame until then,
        // so the coroutine ends only after the load.
        GameSceneManager.Instance.AddScene(newSceneName, retAction);

        // wait until it's loaded
        while (newKingdom.SceneData == null)
            yield return null;

        Debug.Log("New Kingdom is loaded: " + newKingdom.GameWorld.ToString());

    }

    // Call this when the new Kingdom is loaded
    public void ChangeKingdom(GameDefines.GameWorlds world)
    {
        int KingdomIndex = GetKingdomIndex(world);

        // Asking for the current kingdom does nothing, so no scene is reloaded or unloaded.
        if (WhichKingdom == KingdomIndex)
            return;

        // Set before the wait, so the sprite properties read the new entry from here on;
        // LoadNextKingdom should have been called first so that its data arrives.
        WhichKingdom = KingdomIndex;

        StartCoroutine(KingdomChangeCoroutine(Kingdoms[WhichKingdom]));
    }

    IEnumerator KingdomChangeCoroutine(KingdomResource newKingdom)
    {
        // wait until it's loaded - do this in the StoryScreen first.
        while (newKingdom.SceneData == null)
            yield return null;


        KingdomResource oldKingdom = CurrentKingdom;
        CurrentKingdom = newKingdom;
        
        // Cause a change to the Visual elements
        if (KingdomChangedEvent != null)
            KingdomChangedEvent();

        // Waits six seconds after the change event before the old scene is unloaded and the music
        // switches.
        yield return new WaitForSeconds(6);

        GameSceneManager.Instance.UnloadScene(oldKingdom.WorldScene.ToString());
        // Clearing the data means a later switch back to this kingdom waits for its scene to load
        // again.
        oldKingdom.SceneData = null;
        PlayKingdomMusic();
        SetKingdomAudio();

    }

    private void aLoadInitialKingdom(KingdomResource kingdom)
    {
        string sceneName = kingdom.WorldScene.ToString();

        System.Action retAction = () =>
        {
            GameObject go = GameSceneManager.Instance.GetFirstGameObjectFromScene(sceneName);
            KingdomSceneData data = go.GetComponent<KingdomSceneData>();
            kingdom.SceneData = data;
            if (InitialKingdomSetEvent != null)
                InitialKingdomSetEvent();

        };

        GameSceneManager.Instance.AddScene(sceneName, retAction);
    }

    /// <summary>
    /// Searches the list for the world; logs an error and returns 0 when it is not there.
    /// </summary>
    private int GetKingdomIndex(GameDefines.GameWorlds world)
    {
        for (int i = 0; i < Kingdoms.Count; i++)
        {
            if (Kingdoms[i].GameWorld == world)
                return i;
        }
        Debug.LogError("Couldn't find the kindom: " + world.ToString());
        return 0;
    }

    #endregion

    #region Music Playback

    private void NextMusicTheme()
    {
        PlayKingdomMusic();
    }

    /// <summary>
    /// Picks a random track of the current kingdom and passes NextMusicTheme as the callback, which
    /// picks again from whichever kingdom is current at that time.
    /// </summary>
    private void PlayKingdomMusic()
    {
        // get a random theme for the current kingdom
        int count = Kingdoms[WhichKingdom].Music.Length;
        // Each kingdom's Music array must hold at least one clip.
        int which = UnityEngine.Random.Range(0, count);
        AudioClip music = Kingdoms[WhichKingdom].Music[which];

        // Play it
        SoundManager.Instance.PlayMusicOnce(music, NextMusicTheme);
    }

    #endregion

    #region Audio

    private void SetKingdomAudio()
    {

    }

    #endregion

}
