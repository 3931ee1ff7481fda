/*
 * Tracks load state and a reference count for each hero's data scene, loads and unloads those
 * scenes through GameSceneManager, and exposes the loaded HeroSceneData. InitHeroSceneList must
 * run first: it creates one HeroSceneStat per GameHeroes value and marks the player's hero as
 * KeepLoaded, and the other methods index that dictionary directly. AddHeroScene and
 * RemoveHeroScene form a counted pair, and a request that arrives during a load or unload waits in
 * a coroutine and then retries. The story scene is loaded separately to capture the hero story
 * object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lookups below match an entry by Name or by its data scene's enum name.
/// </summary>
[Serializable]
public class HeroAsset
{
    public string Name;
    public GameDefines.GameWorlds StartingWorld;
    [SerializeField]
    public SceneList.Scenes HeroStoryScene;
    public SceneList.Scenes HeroDataScene;

    public Color HeroColor;
}

/// <summary>
/// One mutable record per hero, shared by reference with the load and unload callbacks and
/// coroutines, so their updates land in the same object the dictionary holds.
/// </summary>
public class HeroSceneStat
{
    public enum eStat
    {
        Unloaded,
        Loading,
        Loaded,
        Unloading
    }
    public eStat Status = eStat.Unloaded;
    public bool KeepLoaded = false;

    public HeroSceneData SceneData = null;

    public int RefCount = 0;
}

public class HeroAssetManager: MonoBehaviour
{
    public HeroAsset[] HeroAssetList;

    [HideInInspector]
    public GameObject HeroStoryObject;

    /// <summary>
    /// Keyed by GameHeroes enum names; a name passed to the methods below must be a key here, and
    /// the scene methods also need a HeroAsset with that Name.
    /// </summary>
    private Dictionary<string, HeroSceneStat> HeroSceneList = new Dictionary<string, HeroSceneStat>();

    private string HeroName;

    public void InitHeroSceneList(string PlayerHeroName)
    {

        System.Array SceneArray = System.Enum.GetValues(typeof(HeroData.GameHeroes));

        foreach (var scene in SceneArray)
        {
            string sceneName = scene.ToString();
            HeroSceneStat newStat = new HeroSceneStat();
            newStat.Status = HeroSceneStat.eStat.Unloaded;
            newStat.KeepLoaded = false;
            newStat.SceneData = null;
            newStat.RefCount = 0;

            // A KeepLoaded entry makes RemoveHeroScene return early, so the player's hero scene is
            // never unloaded through this class.
            if (sceneName.Equals(PlayerHeroName))
            {
                newStat.KeepLoaded = true;
            }

            HeroSceneList.Add(sceneName, newStat);
        }
       
        HeroName = PlayerHeroName;
    }

    public void InitHeroStoryScene()
    {
        HeroAsset heroData = GetHeroAsset(HeroName);
        string storySceneName = heroData.HeroStoryScene.ToString();
        // Runs once the story scene has loaded and reads the story object from that scene's first
        // root object.
        Action loadSceneFinished = () => {
            GameObject sceneRoot = GameSceneManager.Instance.GetFirstGameObjectFromScene(storySceneName);
            HeroStorySceneData storySceneData = sceneRoot.GetComponent< HeroStorySceneData>();
            HeroStoryObject = storySceneData.GetHeroStory();
        };

        GameSceneManager.Instance.AddScene(storySceneName, loadSceneFinished);
    }

    public void InitHeroScene()    
    {
        AddHeroScene(HeroName);
    }

	public bool HeroAssetLoaded(string name)
	{
		HeroSceneStat stat = HeroSceneList[name];
		return (stat.Status == HeroSceneStat.eStat.Loaded);
	}

    public HeroSceneData GetHeroData(string name)
    {
        HeroSceneStat stat = HeroSceneList[name];
        return stat.SceneData;
    }

    public GameObject GetHeroVictoryObject()
    {
        HeroAsset heroData = GetHeroAsset(HeroName);
        string storySceneName = heroData.HeroStoryScene.ToString();
        GameObject sceneRoot = GameSceneManager.Instance.GetFirstGameObjectFromScene(storySceneName);
        HeroStorySceneData storySceneData = sceneRoot.GetComponent< HeroStorySceneData>();
        return storySceneData.GetHeroVictoryGameObject();
    }

    public HeroAsset GetHeroAsset(string heroName)
    {
        foreach (var heroAsset in HeroAssetList)
        {
            if (heroAsset.Name == heroName)
                return heroAsset;
        }

        return null;
    }

    public HeroAsset GetHeroAssetFromSceneName(string sceneName)
    {
        foreach (var heroAsset in HeroAssetList)
        {
            if (heroAsset.HeroDataScene.ToString() == sceneName)
                return heroAsset;
        }

        return null;
    }

    public bool CanUnloadScene(string sceneName)
    {
        HeroAsset curHero = GetHeroAsset(HeroName);
        string playerSceneName = curHero.HeroDataScene.ToString();

        // Only the current player's data scene is refused.
        if (playerSceneName.Equals(sceneName))
            return false;

        return true;
    }

    public void RemoveHeroScene(string name)
    {
        HeroSceneStat stat = HeroSceneList[name];

        //Keep Hero loaded
        if (stat.KeepLoaded)
            return;

        switch (stat.Status)
        {
            case HeroSceneStat.eStat.Loaded:
                // Counts above 1 just drop by one; the last release starts the unload.
                if (stat.RefCount > 1)
                {
                    stat.RefCount--;
                }
                else
                {
                    RemoveHeroLoaded(name);
                }
                break;
            case HeroSceneStat.eStat.Unloaded:
                stat.RefCount = 0;
                break;
            case HeroSceneStat.eStat.Unloading:
                stat.RefCount--;
                break;
            case HeroSceneStat.eStat.Loading:
                // A remove during loading waits for the load to finish and then runs through the
                // Loaded path.
                StartCoroutine(RemoveHeroLoadingCoroutine(name));
                break;
        }
    }

    private void RemoveHeroLoaded(string name)
    {
        HeroSceneStat stat = HeroSceneList[name];
        HeroAsset curHero = GetHeroAsset(name);
        string heroSceneName = curHero.HeroDataScene.ToString();

        Action unloadSceneFinished = () => {

            stat.SceneData = null;
            // Unloading resets the count to zero whatever requests arrived meanwhile.
            stat.RefCount = 0;
            stat.Status = HeroSceneStat.eStat.Unloaded;   
        };

        // Marked before the unload call so requests in the meantime take the Unloading paths.
        stat.Status = HeroSceneStat.eStat.Unloading;
        GameSceneManager.Instance.UnloadScene(heroSceneName, unloadSceneFinished);
    }

    private IEnumerator RemoveHeroLoadingCoroutine(string name)
    {
        HeroSceneStat stat = HeroSceneList[name];
        while (stat.Status == HeroSceneStat.eStat.Loading)
        {
            yield return null;
        }

        RemoveHeroScene(name);
    }

	public void AddHeroScene(string name)
	{
        HeroSceneStat stat = HeroSceneList[name];

        switch (stat.Status)
        {
            case HeroSceneStat.eStat.Loaded:
                stat.RefCount += 1;
                break;
            case HeroSceneStat.eStat.Unloaded:
                AddHeroUnloaded(name);
                break;
            case HeroSceneStat.eStat.Unloading:
                StartCoroutine(AddHeroUnloadingCoroutine(name));
                       break;
            case HeroSceneStat.eStat.Loading:
                // The load callback later adds one more for the request that started the load:
                // request A starts it at 0, request B here makes 1, the callback makes 2, so two
                // removes bring it to unload.
                stat.RefCount += 1;
                break;
        }
	}

    private void AddHeroUnloaded(string name)
    {
        HeroSceneStat stat = HeroSceneList[name];
        HeroAsset curHero = GetHeroAsset(name);
        string heroSceneName = curHero.HeroDataScene.ToString();

        Action loadSceneFinished = () => {

            GameObject sceneRoot = GameSceneManager.Instance.GetFirstGameObjectFromScene(heroSceneName);
            HeroSceneData sceneData = sceneRoot.GetComponent<HeroSceneData>();

            stat.SceneData = sceneData;
            stat.RefCount += 1;
            stat.Status = HeroSceneStat.eStat.Loaded;
        };
        // Set before AddScene so a second request during the load only counts instead of loading
        // the scene twice.
        stat.Status = HeroSceneStat.eStat.Loading;

        GameSceneManager.Instance.AddScene(heroSceneName, loadSceneFinished);

    }

    private IEnumerator AddHeroUnloadingCoroutine(string name)
    {
        HeroSceneStat stat = HeroSceneList[name];
        // Waits until the unload completes, then retries; AddHeroScene then finds Unloaded and
        // loads the scene again.
        while (stat.Status == HeroSceneStat.eStat.Unloading)
        {
            yield return null;
        }

        AddHeroScene(name);
    }
}
