/*
 * Wraps the AdMob rewarded video singleton behind the IAdController interface used by
 * AdvertisingController. Initialise subscribes to the ad's events and starts the first load. A
 * private state field (NotLoaded, Loading, Loaded, Showing) is moved by those event handlers, so
 * only one load request is in flight at a time. ShowRewardedVideo stores the caller's callback.
 * The close handler turns the rewarded flag into Complete or Skipped, hands it to that callback
 * once, and then starts loading the next ad.
 */
using UnityEngine;

using GoogleMobileAds.Api;

public class AdMobAdController : MonoBehaviour, IAdController
{
    private string adUnitId;
    private RewardBasedVideoAd rewardBasedVideo;
    private System.Action<AdvertisingController.AdResult> adResultAction;
    private bool wasRewarded;
    private eAdLoadState adState;

    public string NetworkName { get { return AdvertisingController.AdMobAdsNetworkName; } }

    public void Initialise()
    {
        Debug.Log("AdMob Initialise");

        adUnitId = "YOUR_ADMOB_REWARDED_AD_UNIT_ID";
        rewardBasedVideo = RewardBasedVideoAd.Instance;
        rewardBasedVideo.OnAdLoaded += RewardBasedVideo_OnAdLoaded;
        rewardBasedVideo.OnAdFailedToLoad += RewardBasedVideo_OnAdFailedToLoad;
        rewardBasedVideo.OnAdOpening += RewardBasedVideo_OnAdOpening;
        rewardBasedVideo.OnAdStarted += RewardBasedVideo_OnAdStarted;
        rewardBasedVideo.OnAdRewarded += RewardBasedVideo_OnAdRewarded;
        rewardBasedVideo.OnAdClosed += RewardBasedVideo_OnAdClosed;
        rewardBasedVideo.OnAdLeavingApplication += RewardBasedVideo_OnAdLeavingApplication;
        // State must be NotLoaded before LoadNextAd runs, since that method does nothing in any
        // other state.
        adState = eAdLoadState.NotLoaded;
        LoadNextAd();
    }
    
    public bool RewardedVideoIsReady()
    {
        // A cached Loaded state answers without asking the SDK; otherwise a positive SDK answer is
        // cached too.
        if (adState == eAdLoadState.Loaded) return true;

        bool isLoaded = rewardBasedVideo.IsLoaded();

        if (isLoaded) adState = eAdLoadState.Loaded;
        Debug.Log("AdMob RewardedVideoIsReady: " + isLoaded);
        return isLoaded;
    }
    
    public void ShowRewardedVideo(System.Action<AdvertisingController.AdResult> resultAction)
    {
        // Cleared on each show so that a reward from an earlier ad cannot turn this one into
        // Complete.
        wasRewarded = false;
        if (rewardBasedVideo.IsLoaded())
        { 
            Debug.Log("AdMob ShowRewardedVideo Loaded");
            this.adResultAction = resultAction;
            adState = eAdLoadState.Showing;
            rewardBasedVideo.Show();
        }
        else
        {
            Debug.Log("AdMob ShowRewardedVideo NotLoaded");
            // The callback is invoked before this method returns and is not stored, so
            // ReturnResult ignores any later events.
            resultAction(AdvertisingController.AdResult.NotReady);
        }        
    }

    private void ReturnResult(AdvertisingController.AdResult result)
    {
        // Clearing the callback after use means a result reaches the caller once; events that
        // arrive with no pending show are ignored.
        if (this.adResultAction == null) return;

        this.adResultAction(result);
        this.adResultAction = null;
    }

    private void LoadNextAd()
    {
        // From Loading, Loaded or Showing this does nothing, so a new load only starts after the
        // state has been reset to NotLoaded.
        if (adState == eAdLoadState.NotLoaded)
        {
            Debug.Log("AdMob LoadNextAd");
            AdRequest request = new AdRequest.Builder().Build();
            adState = eAdLoadState.Loading;
            rewardBasedVideo.LoadAd(request, adUnitId);
        }
    }

    private void RewardBasedVideo_OnAdLeavingApplication(object sender, System.EventArgs e)
    {
        Debug.Log("AdMob RewardBasedVideo_OnAdLeavingApplication");
    }

    private void RewardBasedVideo_OnAdClosed(object sender, System.EventArgs e)
    {
        Debug.Log("AdMob RewardBasedVideo_OnAdClosed");
        // Closing is what ends a show: the reward event, if it fired, has set wasRewarded, and
        // otherwise the close counts as Skipped. This class never reports Failed.
        if (wasRewarded)
        {
            ReturnResult(AdvertisingController.AdResult.Complete);
        }
        else
        {
            ReturnResult(AdvertisingController.AdResult.Skipped);
        }
        adState = eAdLoadState.NotLoaded;
        LoadNextAd();
    }

    private void RewardBasedVideo_OnAdRewarded(object sender, Reward e)
    {
        wasRewarded = true;
        Debug.Log("AdMob RewardBasedVideo_OnAdRewarded");
    }

    private void RewardBasedVideo_OnAdStarted(object sender, System.EventArgs e)
    {
        Debug.Log("AdMob RewardBasedVideo_OnAdStarted");
    }

    private void RewardBasedVideo_OnAdOpening(object sender, System.EventArgs e)
    {
        Debug.Log("AdMob RewardBasedVideo_OnAdOpening");
    }

    private void RewardBasedVideo_OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        Debug.Log("AdMob RewardBasedVideo_OnAdFailedToLoad");
        // Resetting to NotLoaded lets LoadNextAd issue a new request straight away, so each
        // failure leads directly to another attempt.
        adState = eAdLoadState.NotLoaded;
        LoadNextAd();
    }

    private void RewardBasedVideo_OnAdLoaded(object sender, System.EventArgs e)
    {
        Debug.Log("AdMob RewardBasedVideo_OnAdLoaded");
        adState = eAdLoadState.Loaded;
    }

    private enum eAdLoadState
    {
        NotLoaded,
        Loading,
        Loaded,
        Showing
    }
}
