/*
 * Chooses between the Unity Ads and AdMob controllers for rewarded videos and turns their
 * callbacks into one result for the caller. Start initialises both controllers, registers them by
 * network name and picks an active and a fallback controller. A strategy read from title data
 * under "AdvertisingStrategy" can change that pick whenever title data changes. ShowRewardedVideo
 * sends the request to the active controller, or to the fallback when the active one is not ready.
 * A coroutine then waits frame by frame until the shared result field leaves Waiting and calls the
 * caller back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using PlayFab;
using PlayFab.Json;



/// <summary>
/// Deserialised from title data; depending on Strategy, the two ints are either compared or used as
/// weights to choose a network.
/// </summary>
public class AdStrategyClass
{
    public string Strategy;
    public int AdMobAds;
    public int UnityAds;
}



public class AdvertisingController : MonoBehaviour
{
    // Singleton - place any other manager data inside this class
    public static AdvertisingController Instance { get; private set; }

    public AdMobAdController AdMob;

    // used to handle the return of an ad interaction
    public enum AdResult { Waiting, Complete, NotReady, Skipped, Failed };
    private AdResult adResult;
    
    private System.Action<AdResult> adResultAction;

    // used to select a network to use for interactions
    public static string UnityAdsNetworkName = "UnityAds";
    public static string AdMobAdsNetworkName = "AdMobAds";
    public static string kAdStrategyKey = "AdvertisingStrategy";
    private AdStrategyClass adStrategy;
    private IAdController activeController;
    private IAdController fallbackController;
    private Dictionary<string, IAdController> adControllers = new Dictionary<string, IAdController>();

    public bool RewardedVideoIsReady
    {
        get
        {
            // activeController is set by SelectAdNetwork in Start, so this property needs Start to
            // have run.
            if (activeController.RewardedVideoIsReady())
                return true;

            return fallbackController == null ? false : fallbackController.RewardedVideoIsReady();
        }
    }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    void Start()
    {
        UnityAdController unityController = new UnityAdController();
        unityController.Initialise();

        AdMob.Initialise();

        adControllers.Add(unityController.NetworkName, unityController);
        adControllers.Add(AdMob.NetworkName, AdMob);

        // TitleData's Awake runs before any Start, so the singleton exists here when its object is
        // in the scene.
        if (TitleData.Instance != null) TitleData.titleDataChangedEvent += TitleData_titleDataChangedEvent;

        SelectAdNetwork();
    }

    private void TitleData_titleDataChangedEvent()
    {
        adStrategy = JsonWrapper.DeserializeObject<AdStrategyClass>(TitleData.Instance.GetValueAsString(kAdStrategyKey));
        SelectAdNetwork();
    }

    private void SelectAdNetwork()
    {
        if (adStrategy == null) // default to using AdMob
        {
            SetNetwork(AdMobAdsNetworkName);
            return;
        }

        switch (adStrategy.Strategy)
        {
            case "preferred":
                {
                    // Ties go to Unity Ads: with AdMobAds 2 and UnityAds 2 the comparison is
                    // false.
                    string selectedController = (adStrategy.AdMobAds > adStrategy.UnityAds) ? AdMobAdsNetworkName : UnityAdsNetworkName;
                    SetNetwork(selectedController);
                    break;
                }
            case "exclusive":
                string selectedController2 = (adStrategy.AdMobAds > adStrategy.UnityAds) ? AdMobAdsNetworkName : UnityAdsNetworkName;
                SetNetwork(selectedController2);
                // SetNetwork has just set a fallback; clearing it here makes ShowRewardedVideo use
                // only the chosen network.
                fallbackController = null;
                break;
            default:
                {
                    int randomMax = adStrategy.AdMobAds + adStrategy.UnityAds;
                    // Weighted pick: with AdMobAds 3 and UnityAds 1, Range(0, 4) yields 0 to 3.
                    // Values 0, 1 and 2 choose AdMob, so AdMob wins three times in four.
                    int selector = Random.Range(0, randomMax);
                    string selectedController = (selector < adStrategy.AdMobAds) ? AdMobAdsNetworkName : UnityAdsNetworkName;
                    SetNetwork(selectedController);
                    break;
                }
        }
    }

    private void SetNetwork(string whichNetwork)
    {
        // Every controller other than the named one becomes the fallback, with the last one seen
        // winning. If the name is absent, activeController keeps its old value.
        foreach (KeyValuePair<string, IAdController> controller in adControllers)
        {
            if (controller.Key == whichNetwork)
            {
                activeController = controller.Value;
            }
            else
            {
                fallbackController = controller.Value;
            }
        }
    }
    
    public void ShowRewardedVideo(System.Action<AdResult> resultAction)
    {
        adResult = AdResult.Waiting;

        if (activeController.RewardedVideoIsReady() || fallbackController == null)
        {
            activeController.ShowRewardedVideo(AdResultAction);

            // Re-selecting after each show lets the weighted strategy pick again for the next
            // video; "exclusive" also clears the fallback again.
            SelectAdNetwork();
        }
        else
        {
            fallbackController.ShowRewardedVideo(AdResultAction);
        }

        // If the controller answered at once, for example with NotReady, adResult is already set
        // and the coroutine calls back before this method returns.
        StartCoroutine(WaitRewardedCoRoutine(resultAction));
    }

    private void AdResultAction(AdResult result)
    {
        adResult = result;
    }

    IEnumerator WaitRewardedCoRoutine(System.Action<AdResult> resultAction)
    {
        while (adResult == AdResult.Waiting)
        {
            yield return null;
        }

        resultAction(adResult);
    }
}
