/*
 * Runs the post-game screen with two timed rewards, a free gift and a rewarded ad for gems, plus a
 * continue button. Update reads both cooldowns from TimedEventManager every frame, showing each
 * button only when it is ready and a countdown otherwise. Claims go through cloud scripts behind a
 * please-wait overlay. When a claim succeeds with pending rewards, the gem sound plays and virtual
 * currency is fetched again; player data is refreshed in either case. Continue is ignored for the
 * first 0.1 s after Start, then replaces this menu with a new instance of the next-menu prefab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using TMPro;

public class PostGameMenuManager : MenuScreen
{
    const string kOpenTransitionName = "Open";
    const string kHideTransitionName = "Hide";
    public GameObject nextMenuPrefab;
    public Button FreeGiftButton;
    public TextMeshProUGUI FreeGiftTimeText;
    public Button ViewAdButton;
    public TextMeshProUGUI NextAdTimeText;
    public CellMenuName curvedName;
    public AudioClip MenuMusic;
    public AudioClip GemRewardSound;

    /// <summary>
    /// Stays false until InitMenusCoroutine finishes, and ContinuePressed does nothing while it is
    /// false.
    /// </summary>
    private bool isFinished;

    void Start()
    {
        isFinished = false;

        UpdateFreeGift();
        UpdateAdWait();

        StartCoroutine(InitMenusCoroutine());

        SoundManager.Instance.PlayMusic(MenuMusic);
    }

    void Update()
    {
        UpdateFreeGift();
        UpdateAdWait();
    }

    void OnDisable()
    {
        curvedName.RemoveMenuName();
    }

    IEnumerator InitMenusCoroutine()
    {
        yield return new WaitForSeconds(0.1f);

        isFinished = true;
    }

    void MenuOpening()
    {
        curvedName.SetDetailsName();
    }

    // ViewAdButton
    public void EarnGemsPressed()
    {
        // Requires the connection state to be exactly True. When no video is ready, only a
        // NotReady analytics event is sent.
        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True) {
            return;
        }

        if (AdvertisingController.Instance.RewardedVideoIsReady) {
            SoundManager.Instance.StopMusic();
            AdvertisingController.Instance.ShowRewardedVideo(HandleShowResult);
        } else {
            AnalyticsController.Instance.ClaimedWatchAd("NotReady", "None", 0);
        }
    }

    private void HandleShowResult(AdvertisingController.AdResult result)
    {
        SoundManager.Instance.PlayMusic(MenuMusic);
        // Music was stopped before the ad, so it restarts for every result. Complete and Failed
        // both attempt the claim, while Skipped does not.
        switch (result)
        {
            case AdvertisingController.AdResult.Complete:
                Debug.Log("The ad was successfully shown.");
                ClaimAdvertisingReward();
                AnalyticsController.Instance.ClaimedWatchAd("Complete", "Gems", 10);
                break;
            case AdvertisingController.AdResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                AnalyticsController.Instance.ClaimedWatchAd("Skipped", "None", 0);
                break;
            case AdvertisingController.AdResult.Failed:
                Debug.Log("The ad failed to be shown.");
                ClaimAdvertisingReward();
                AnalyticsController.Instance.ClaimedWatchAd("Failed", "None", 0);
                break;
        }
    }

    public void ClaimAdvertisingReward()
    {
        // Refuses while more than 0.1 s of the gems-ad cooldown remains, a looser limit than the
        // 0.01 s that UpdateAdWait uses to show the button.
        if (TimedEventManager.Instance.Remaining(PostGameData.kGemsAdViewId).TotalSeconds > 0.1)
        {
            return;
        }

        AccountManager.CloudScriptResponseDelegate onDone = delegate(Dictionary<string, string> data, bool result)
        {
            if (result)
            {
                if (RewardsController.Instance.HasRewards)
                {
                    SoundManager.Instance.PlaySound(GemRewardSound);
                    ShowRewards();
                }
            }
            // These lines run on failure too, so the overlay shown below is always hidden once the
            // script answers.
            GameAccountController.Instance.UpdatePlayerUserData();
            MenuManager.Instance.HidePleaseWait();
        };
        AccountManager.Instance.RunCloudScript("ClaimAdvertisingReward", "Gems", onDone);
        MenuManager.Instance.ShowPleaseWait();
    }

    // FreeGiftButton
    public void ClaimFreeGiftBonus()
    {
        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True) {
            return;
        }

        // Applies the same 0.1 s cooldown test as the ad claim, but against the free-gift timer.
        if (TimedEventManager.Instance.Remaining(PostGameData.kFreeGiftId).TotalSeconds > 0.1)
        {
            return;
        }

        AccountManager.CloudScriptResponseDelegate onDone = delegate(Dictionary<string, string> data, bool result)
        {
            if (result)
            {
                if (RewardsController.Instance.HasRewards)
                {
                    // gemReward is optional: a missing key skips the analytics event, and a value
                    // that fails to parse as an unsigned integer is reported as 0.
                    if (data.ContainsKey("gemReward")) {
                        uint gemReward = 0;
                        UInt32.TryParse(data["gemReward"], out gemReward);
                        AnalyticsController.Instance.ClaimedFreeGift("Gems", (int)gemReward);
                    }
                    ShowRewards();
                    SoundManager.Instance.PlaySound(GemRewardSound);
                }
            }
            GameAccountController.Instance.UpdatePlayerUserData();
            MenuManager.Instance.HidePleaseWait();
        };
        AccountManager.Instance.RunCloudScript("ClaimFreeGiftBonus", null, onDone);
        MenuManager.Instance.ShowPleaseWait();
    }

    void Rewardsfinished()
    {
        // Hides the rewards menu object supplied by RewardsController.
        RewardsMenu rewardsMenu = RewardsController.RewardsMenu();
        rewardsMenu.gameObject.SetActive(false);
    }

    void ShowRewards()
    {
        // Fetches only the user's virtual currency again, with no completion callback.
        List<AccountManager.eAccountDataPayload> payloads = new List<AccountManager.eAccountDataPayload>();
        payloads.Add(AccountManager.eAccountDataPayload.UserVirtualCurrency);
        AccountManager.Instance.GetCombinedAccountInfo(payloads, null);
    }

    public void ContinuePressed()
    {
        if (!isFinished)
        {
            return;
        }

        // The next menu is created fresh from the prefab each time continue is accepted.
        GameObject newMenu = Instantiate(nextMenuPrefab);
        MenuManager.Instance.AttachNewMenu(newMenu);
        MenuManager.Instance.ChangeMenu(newMenu.GetComponent<Animator>());
    }

    public void UpdateAdWait()
    {
        TimeSpan timeRemaining = TimedEventManager.Instance.Remaining(PostGameData.kGemsAdViewId);
        bool rewardVideoReady = AdvertisingController.Instance.RewardedVideoIsReady;
        if (timeRemaining.TotalSeconds < 0.01 && rewardVideoReady)
        {
            ViewAdButton.gameObject.SetActive(true);
            ViewAdButton.enabled = true;
            NextAdTimeText.text = TextHelpers.LocalizedText("[READY]");
        }
        else
        {
            ViewAdButton.enabled = false;
            ViewAdButton.gameObject.SetActive(false);
            if (rewardVideoReady) {
                // Only reached with at least 0.01 s left; hours are unpadded and limited to
                // TimeSpan's 0 to 23 component.
                NextAdTimeText.text = timeRemaining.Hours.ToString() + ":" + GetNumberText(timeRemaining.Minutes) + ":" + GetNumberText(timeRemaining.Seconds);
            } else {
                NextAdTimeText.text = " ";
            }
        }
    }

    public void UpdateFreeGift()
    {
        TimeSpan timeRemaining = TimedEventManager.Instance.Remaining(PostGameData.kFreeGiftId);
        // Unlike the ad button, the free gift depends only on its timer. Under 0.01 s it shows as
        // ready; otherwise it is hidden with a countdown, such as 2:07:09 for 2 h 7 min 9 s.
        if (timeRemaining.TotalSeconds < 0.01)
        {
            FreeGiftButton.gameObject.SetActive(true);
            FreeGiftButton.enabled = true;
            FreeGiftTimeText.text = TextHelpers.LocalizedText("[READY]");
        }
        else
        {
            FreeGiftButton.enabled = false;
            FreeGiftButton.gameObject.SetActive(false);
            FreeGiftTimeText.text = timeRemaining.Hours.ToString() + ":" + GetNumberText(timeRemaining.Minutes) + ":" + GetNumberText(timeRemaining.Seconds);
        }
    }
    

    string GetNumberText(int number)
    {
        string text = string.Empty;
        // Pads to two digits: 7 gives 07, and 45 stays 45.
        if (number > 9)
        {
            text = number.ToString();
        }
        else
        {
            text = "0" + number.ToString();
        }
        return text;
    }
}
