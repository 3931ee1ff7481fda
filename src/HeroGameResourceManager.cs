/*
 * Keeps one scene-wide instance that picks the game hero, finds its starting kingdom and forwards
 * requests for portraits, sounds, prefabs and scene checks to a child HeroAssetManager. Awake sets
 * the hero name and starting kingdom, and Start then sets up the hero scenes and fills the pool of
 * friend names. Friend names move through four lists: available, queued as next, active in play,
 * and unloading. Each random pick first returns at most one unloading name to the available pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroGameResourceManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later copy destroys its own GameObject, so Instance stays on the
    /// first one.
    /// </summary>
    public static HeroGameResourceManager Instance { get; private set; }            // Singleton

    /// <summary>
    /// Used as the hero name when no AccountManager instance exists, for example when this scene is
    /// started directly.
    /// </summary>
    public const string kDefaultHeroFriend = "Ivee";

    public AudioClip EnterBuildingSound;

    private HeroAssetManager HeroAssetManager;

    [HideInInspector]
    public string HeroName;                                                         // The game hero
    public GameDefines.GameWorlds StartingKingdom { get; private set; }             // The starting kingdom for the chosen Hero.

    // Dynamic Hero friend management

    private List<string> FriendsActive = new List<string>(); // The heros that are actually in the game.  ( a Hero Object will be active)
    /// <summary>
    /// Names handed out by PrepareRandomFriend or PrepareClonedHeroFriend that FriendWasActivated
    /// has not yet moved to FriendsActive.
    /// </summary>
    private List<string> NextFriends = new List<string>();   // The current list of EXTRA Heroes around
    /// <summary>
    /// Pool that random picks draw from; filled from HeroData.GameHeroes minus the hero, and
    /// refilled from FriendsUnloading.
    /// </summary>
    private List<string> FriendsAvailable = new List<string>();
    /// <summary>
    /// Names whose hero scenes were removed; CheckUnloadingFriends returns them to FriendsAvailable
    /// one at a time, oldest first.
    /// </summary>
    private List<string> FriendsUnloading = new List<string>();

	public ImageAssetContainer ScrollList;

    #region Monobehaviour

    void Awake()
    {
        // A second manager removes itself and returns before touching any state, leaving the first
        // instance in charge.
        if (Instance != null && Instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        Instance = this;

        // HeroAssetManager must sit on this object or a child; the lookup below and every
        // forwarding method depend on it.
        HeroAssetManager = GetComponentInChildren<HeroAssetManager>();

        // For now make sure the hero name is set and valid

        string heroname = kDefaultHeroFriend;                       // Should default to a friend hero in case we boot the game here.
        if (AccountManager.Instance != null)
        {
            heroname = HeroData.Instance.CurrentHeroName;
        }

        HeroName = heroname;

        // Get the starting kingdom
        HeroAsset hero = HeroAssetManager.GetHeroAsset(HeroName);
        // Set in Awake so that KingdomGameResourceManager can read it from its own Start.
        StartingKingdom = hero.StartingWorld;
    }

    void Start()
    {
        HeroAssetManager.InitHeroSceneList(HeroName);
        HeroAssetManager.InitHeroStoryScene();
        HeroAssetManager.InitHeroScene();

        // Generate the list of hero friends
        GenerateHeroAndFriendList();

        // The handler only logs the name of each unloaded scene.
        GameSceneManager.Instance.sceneUnloadedEvent += Instance_sceneUnloadedEvent;
    }

    void Instance_sceneUnloadedEvent(string sceneName)
    {
        Debug.Log("Removing scene: " + sceneName);
    }

    #endregion

    #region Sounds

    public void PlayEnterBuildingSound()
    {
        SoundManager.Instance.PlaySound(EnterBuildingSound);
    }

    #endregion

    #region Hero Friend management

    /// <summary>
    /// Every GameHeroes value whose name differs from HeroName becomes a friend, so the chosen hero
    /// is never a random pick; "Shadoe" is then added if it is not already there.
    /// </summary>
    private void GenerateHeroAndFriendList()
    {
        // Create a list of all heros except for the main one
        System.Array values = System.Enum.GetValues(typeof(HeroData.GameHeroes));
        foreach (object val in values)
        {
            string mf = val.ToString();
            if (!mf.Equals(HeroName))
            {
                FriendsAvailable.Add(val.ToString());
            }
        }

        // Add exceptions - heroes that are not implemented yet!
        if (!FriendsAvailable.Contains("Shadoe"))
            FriendsAvailable.Add("Shadoe");
    }
    public GameObject GetHeroStory()
    {
        return HeroAssetManager.HeroStoryObject;
    }
    public GameObject GetHeroVictoryObject()
    {
        return HeroAssetManager.GetHeroVictoryObject();
    }


    public bool GameHeroAssetLoaded(string name)
    {
        return HeroAssetManager.HeroAssetLoaded(name);
    }
    // Returns a Hero PORTRAIT for a specific Hero.
    public Sprite GetHeroPortrait(string name)
    {
        HeroSceneData heroData = HeroAssetManager.GetHeroData(name);

        if (heroData == null)
            return null;

        return heroData.HeroPortrait;
    }
    // This is the Sound that atarts playing when the player taps the LaunchQuest button
    public float PlayHeroStartQuestSound()
    {
        // Returns the clip length in seconds so the caller can wait for it; returns 0 and plays
        // nothing when the hero has no scene data.
        HeroSceneData heroData = HeroAssetManager.GetHeroData(HeroName);

        if (heroData == null)
            return 0f;

        SoundManager.Instance.PlaySound(heroData.StartQuestSound);
        return heroData.StartQuestSound.length;
    }
    // This is a cool Sound too.
    public void PlayFriendJoinHeroSound(string name)
    {
        HeroSceneData heroData = HeroAssetManager.GetHeroData(name);

        if (heroData == null)
            return;

        SoundManager.Instance.PlaySound(heroData.FriendJoinSound);
    }
    public GameObject GetHeroGameAsset(string name)
    {
        HeroSceneData heroData = HeroAssetManager.GetHeroData(name);

        if (heroData == null)
            return null;

        // Each call instantiates a new copy of the prefab, which the caller then owns.
        GameObject go = (GameObject)Instantiate(heroData.HeroGameAssetPrefab);

        return go;
    }

    public GameDefines.GameWorlds GetHeroStartingWorld()
    {
        return StartingKingdom;
    }
    
    public Sprite GetScrollPiece()
    {
        // The scroll sprite is chosen by the next spell that BoardSpellController holds.
        return ScrollList.GetImageAsset(BoardSpellController.Instance.NextSpell);
    }
  	
    #endregion

    public GameObject GetHeroAbilityObject(string name)
    {
        HeroSceneData heroData = HeroAssetManager.GetHeroData(name);

        if (heroData == null)
            return null;

        GameObject go = (GameObject)Instantiate(heroData.HeroAbilityPrefab);

        // Assign
        HeroAbility ability = go.GetComponent<HeroAbility>();
        // The prefab must carry a HeroAbility component; the new ability is tagged with the name
        // it was created for.
        ability.HeroName = name;

        return go;
    }
    public Color GetHeroColor(string name)
    {
        HeroAsset hero = HeroAssetManager.GetHeroAsset(name);
        return hero.HeroColor;
    }

    public bool CanUnloadScene(string sceneName)
    {
        return HeroAssetManager.CanUnloadScene(sceneName);
    }
    #region Dynamic Hero Friend Management

    /// <summary>
    /// Picks a random available friend, or one from GetNoneAvailableFriend when the pool is empty,
    /// removes it from FriendsAvailable, queues it in NextFriends and asks for its hero scene.
    /// Example: with available [A, B] and nothing unloading, a pick of B leaves [A] and queues B.
    /// </summary>
    public string PrepareRandomFriend()
    {
        string friend = GetRandomFriend();
        bool btest = false;
        while(btest == false)
        {
            btest = true;
            if(friend == string.Empty)
            {
                friend = GetNoneAvailableFriend();
            }
        }

        // The fallback can return a name that is already active or queued, which is not in
        // FriendsAvailable.
        if (FriendsAvailable.Contains(friend))
            FriendsAvailable.Remove(friend);

        NextFriends.Add(friend);
        HeroAssetManager.AddHeroScene(friend);
        return friend;
    }

    public string PrepareClonedHeroFriend()
    {
        // Queues the main hero's own name; unlike a random friend, no AddHeroScene call is made.
        string friend = HeroName;//Clone hero hero
        NextFriends.Add(friend);
        return friend;
    }

    public void FriendWasActivated(string friendName)
    {
        // Remove takes only the first match, so a name queued twice stays queued once.
        NextFriends.Remove(friendName);
        if (!FriendsActive.Contains(friendName)) // Shouldn't be but doesn't hurt.
            FriendsActive.Add(friendName);
    }

    public bool IsFriendResourcesReady(string friendName)
    {
        return HeroAssetManager.HeroAssetLoaded(friendName);
    }

    /// <summary>
    /// Takes the friend out of play, asks the asset manager to remove its scene, and keeps the name
    /// in FriendsUnloading until a later pick returns it to the pool.
    /// </summary>
    public void RemoveFriendFromResources(string friendName)
    {
        FriendsActive.Remove(friendName);
        HeroAssetManager.RemoveHeroScene(friendName);
        if(!FriendsUnloading.Contains(friendName))
            FriendsUnloading.Add(friendName);
    }

    private string GetRandomFriend()
    {
        // Each pick first moves at most one unloading name back into the pool.
        CheckUnloadingFriends();

        if (FriendsAvailable.Count == 0)
            return string.Empty;

        int whichFriend = Random.Range(0, FriendsAvailable.Count);
        return FriendsAvailable[whichFriend];
    }
    private string GetNoneAvailableFriend()
    {
        // Drains every unloading name back into the pool before trying another random pick.
        while(FriendsUnloading.Count > 0)
        {
            CheckUnloadingFriends();
        }

        string requestFriend = GetRandomFriend();
        if (requestFriend != string.Empty)
            return requestFriend;

        // if we still didn't get a friend clone one of the existing friends!
        List<string> pool = FriendsActive.Count > 0 ? FriendsActive : NextFriends;
        int whichFriend = Random.Range(0, pool.Count);
        return pool[whichFriend];
    }

    private void CheckUnloadingFriends()
    {
        if (FriendsUnloading.Count == 0)
            return;

        // Oldest unloading name first; a name already in FriendsAvailable is not added twice.
        string friendName=FriendsUnloading[0];
        FriendsUnloading.RemoveAt(0);

        if(!FriendsAvailable.Contains(friendName))
            FriendsAvailable.Add(friendName);
    }


    #endregion
}
