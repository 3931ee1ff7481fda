/*
 * Persistent scene loader: a single instance survives scene changes and runs coroutines that load
 * or unload scenes additively. Depending on the overload, it signals completion through a per-call
 * Action or through the additiveSceneLoadedEvent and sceneUnloadedEvent events.
 * HeroGameResourceManager can veto unloading whenever that instance exists. Full scene changes go
 * through the Loading scene: ChangeScene stores the target name in the static SceneToLoad and,
 * after a delay, loads Loading by name. Awake seeds SceneToLoad from FirstSceneToLoad, so
 * ChangeScene without a scene argument uses that until another target is set.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// This sits in the welcome scene, an all scenes will carry over to the next
/// </summary>
public class GameSceneManager : MonoBehaviour
{
    public static GameSceneManager Instance { get; private set; }

    public event Action<string> additiveSceneLoadedEvent;
    public event Action<string> sceneUnloadedEvent;

    public const float defaultDelayTime = 0.5f;

    public static string SceneToLoad;

    public SceneList.Scenes FirstSceneToLoad;

    //----------------------------------

    /// <summary>
    /// Created on Initialisation, sorts out the need for awake/start
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            // Duplicate copies destroy themselves before they can overwrite SceneToLoad.
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);

        SceneToLoad = FirstSceneToLoad.ToString();
    }

    public void AddScene(string sceneName, Action completeAction)
    {
        // If already loaded
        if (SceneManager.GetSceneByName(sceneName).isLoaded)
        {
            // A scene that is already loaded completes synchronously, inside this call, not on a
            // later frame.
            completeAction.Invoke();
            return;
        }

        // Otherwise load it
        StartCoroutine(LoadSceneAdditive(sceneName, completeAction));
    }

    IEnumerator LoadSceneAdditive(string sceneName, Action completeAction)
    {
        // Now we load the new scene on top
        AsyncOperation async = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive); 
        // With activation allowed, isDone becomes true only after the scene is activated, so the
        // callback can already see the scene's objects.
        async.allowSceneActivation = true;

        while (async.isDone == false)
        {
            // Yields one frame per check; completion runs on the first frame that sees isDone.
            yield return null;
        }

        completeAction.Invoke();
    }

    public void AddScene(string sceneName)
    {
        // If already loaded
        if (SceneManager.GetSceneByName(sceneName).isLoaded)
        {
            // The event also fires when nothing was loaded, so listeners treat an already present
            // scene the same as a newly loaded one.
            if (additiveSceneLoadedEvent != null)
                additiveSceneLoadedEvent(sceneName);
            return;
        }

        // Otherwise load it
        StartCoroutine(LoadSceneAdditive(sceneName));
    }

    IEnumerator LoadSceneAdditive(string sceneName)
    {
        // Now we load the new scene on top
        AsyncOperation async = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        async.allowSceneActivation = true;

        while (async.isDone == false)
        {
            yield return null;
        }

        // Scene loaded event
        if (additiveSceneLoadedEvent != null)
            additiveSceneLoadedEvent(sceneName);
    }

    public void UnloadScene(string sceneName)
    {
        if (HeroGameResourceManager.Instance != null)
        {
            // A veto returns quietly: no coroutine starts and sceneUnloadedEvent does not fire.
            if (!HeroGameResourceManager.Instance.CanUnloadScene(sceneName))
                return;
        }

        StartCoroutine(UnloadSceneCoroutine(sceneName));
    }

    IEnumerator UnloadSceneCoroutine(string sceneName)
    {
        Scene scene = SceneManager.GetSceneByName(sceneName);
        // A scene that is not loaded skips the unload but still raises sceneUnloadedEvent.
        if (scene.isLoaded)
        {
            AsyncOperation async = SceneManager.UnloadSceneAsync(sceneName);
            while (async.isDone == false)
            {
                yield return null;
            }
        }

        if (sceneUnloadedEvent != null)
            sceneUnloadedEvent(sceneName);
    }

    public void UnloadScene(string sceneName, Action completeAction)
    {
        if (HeroGameResourceManager.Instance != null)
        {
            // A veto here also means completeAction is never called.
            if (!HeroGameResourceManager.Instance.CanUnloadScene(sceneName))
                return;
        }

        StartCoroutine(UnloadSceneActionCoroutine(sceneName, completeAction));
    }

    IEnumerator UnloadSceneActionCoroutine(string sceneName, Action completeAction)
    {
        Scene scene = SceneManager.GetSceneByName(sceneName);
        if (scene.isLoaded)
        {
            AsyncOperation async = SceneManager.UnloadSceneAsync(sceneName);
            while (async.isDone == false)
            {
                yield return null;
            }
        }

        // The event is raised before completeAction, so event listeners see the unload first.
        if (sceneUnloadedEvent != null)
            sceneUnloadedEvent(sceneName);

        if (completeAction != null)
            completeAction();
    }

    public GameObject GetFirstGameObjectFromScene(string sceneName)
    {
        Scene scene = SceneManager.GetSceneByName(sceneName);
        if (!scene.isLoaded)
            return null;

        GameObject[] rootGameObjects = scene.GetRootGameObjects();
        return rootGameObjects[0];
    }

    /// <summary>
    /// Changes scenes to the scene inputed in the parameters, after a delay of the time inputed
    /// </summary>
    /// <param name="loadScene">Scene to load</param>
    /// <param name="delayTime">Delay time in seconds before loading commences</param>
    public void ChangeScene(SceneList.Scenes loadScene, float delayTime = defaultDelayTime)
    {
        SceneToLoad = loadScene.ToString();

        // Invoke finds the method by its name string, so renaming CallChangeScene breaks this
        // without a compile error. Each call schedules its own load, so repeated calls load
        // Loading repeatedly.
        Invoke("CallChangeScene", delayTime);
    }

    public void ChangeScene(float delayTime = defaultDelayTime)
    {
        // Uses whatever SceneToLoad already holds, for example FirstSceneToLoad's name if nothing
        // has changed it since Awake.
        Invoke("CallChangeScene", delayTime);
    }

    void CallChangeScene()
    {
        // LoadScene defaults to single mode, which replaces every scene; this object survives
        // because of DontDestroyOnLoad, and SceneToLoad survives because it is static.
        SceneManager.LoadScene(SceneList.Scenes.Loading.ToString());
    }
}
