/*
 * Adapts Unity Ads rewarded video to IAdController. Initialise sets up the Advertisement SDK once
 * per process through a static flag. ShowRewardedVideo shows the "rewardedVideo" placement with a
 * result callback. That callback maps the SDK's Finished, Skipped and Failed results to
 * AdvertisingController's result values for the stored caller action.
 */
using UnityEngine;

using UnityEngine.Advertisements;

public class UnityAdController : IAdController
{
    /*
     * The Unity AdClient for showing adverts to game users and rewarding them for interacting with ads
     */
    [SerializeField]
    private bool testMode = false;

    private static string androidGameId = "YOUR_UNITY_ADS_ANDROID_GAME_ID";
    private static string iosGameId = "YOUR_UNITY_ADS_IOS_GAME_ID";

    private System.Action<AdvertisingController.AdResult> adResultAction;

    public string NetworkName
    {
        get
        {
            return AdvertisingController.UnityAdsNetworkName;
        }
    }

    private static bool initialised = false;
    public void Initialise()
    {
        // The flag is static, so a second instance skips setup too.
        if (initialised) return;

        string gameId = null;

        if (!testMode)
        {
            // Test mode is forced on in debug builds and otherwise keeps its set value.
            testMode = Debug.isDebugBuild;
        }

        gameId = androidGameId; // android, ignore ios
        if (Advertisement.isSupported)
        {
            if (!Advertisement.isInitialized)
            {
                Advertisement.Initialize(gameId, testMode);
            }
        }
        // Set even when the platform is unsupported, so Initialise does not try again.
        initialised = true;
    }
    
    public bool RewardedVideoIsReady()
    {
        return Advertisement.IsReady("rewardedVideo");
    }

    public void ShowRewardedVideo(System.Action<AdvertisingController.AdResult> resultAction)
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            adResultAction = resultAction;

            ShowOptions options = new ShowOptions();
            options.resultCallback = HandleAdResult;
            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            // Called at once and not stored, so HandleAdResult has nothing to deliver for this
            // request.
            resultAction(AdvertisingController.AdResult.NotReady);
        }
    }

    private void HandleAdResult(ShowResult result)
    {
        // Result values other than the three listed are not passed to the caller.
        switch (result)
        {
            case ShowResult.Finished:
                adResultAction(AdvertisingController.AdResult.Complete);
                break;
            case ShowResult.Skipped:
                adResultAction(AdvertisingController.AdResult.Skipped);
                break;
            case ShowResult.Failed:
                adResultAction(AdvertisingController.AdResult.Failed);
                break;
        }
    }
}
