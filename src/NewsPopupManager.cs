/*
 * Shows one news item from TitleNewsData and, for items carrying a reward, claims it through the
 * NewsRead cloud script before closing. ViewNewsitem chooses between the plain and reward layouts.
 * BackPressed either marks the item viewed and closes, or routes to ClaimPressed when a reward is
 * attached. The claim callback refreshes virtual currency when rewards are pending, marks the item
 * viewed and closes the popup.
 */
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Request body sent to the NewsRead cloud script, carrying the news item's reward id.
/// </summary>
public class NewsRewardClaimObject
{
    [SerializeField]
    public string rewardId;

    public NewsRewardClaimObject(string id)
    {
        rewardId = id;
    }
}


public class NewsPopupManager : MenuScreen
{
    public CellMenuName titleCurvedName;

    public GameObject NoRewardObject;
    public TMPro.TextMeshProUGUI NoRewardBody;
    public GameObject RewardObject;
    public TMPro.TextMeshProUGUI RewardBody;
    public TMPro.TextMeshProUGUI RewardCount;
    public GameObject BackButtonObject;

    string NewsId;
    GameNewsDataObject NewsItem;

    bool isClaiming = false;

    void OnDisable()
    {
        titleCurvedName.RemoveMenuName();
    }

    void MenuOpening()
    {
        titleCurvedName.SetDetailsName();
    }

    public void ViewNewsitem(string newsId)
    {
        NewsId = newsId;
        NewsItem = TitleNewsData.Instance.GetGameNewsObject(NewsId);

        // BackPressed then takes its no-reward branch, since NewsItem is null, marking the id
        // viewed and closing.
        if (NewsItem == null)
        {
            // no news item found, close menu
            BackPressed();
            return;
        }

        if (NewsItem.rewardCount > 0)
        {
            // Hides the back button for reward items; a back press on them would start the claim
            // anyway.
            BackButtonObject.SetActive(false);
            NoRewardObject.SetActive(false);
            RewardObject.SetActive(true);

            RewardBody.text = GetLocalisedBody();
            RewardCount.text = "x" + NewsItem.rewardCount;
        }
        else
        {
            BackButtonObject.SetActive(true);
            NoRewardObject.SetActive(true);
            RewardObject.SetActive(false);
            NoRewardBody.text = GetLocalisedBody();
        }
    }

    public void BackPressed()
    {
        if (NewsItem != null && NewsItem.rewardCount > 0)
        {
            ClaimPressed();
        }
        else
        {
            TitleNewsData.Instance.DidViewNewsItem(NewsId);
            MenuBaseCloseCurrentPopup();
        }
    }

    public void ClaimPressed()
    {
        if (isClaiming)
        {
            return;
        }
        // Blocks repeat taps; the flag is never reset because the popup closes in the callback.
        isClaiming = true;

        // When rewards are pending after the script returns, asks AccountManager for fresh virtual
        // currency before closing.
        AccountManager.CloudScriptResponseDelegate LoadSucceeded = (Dictionary<string, string> data, bool result) =>
        {
            MenuManager.Instance.HidePleaseWait();
            if (RewardsController.Instance.HasRewards)
            {
                List<AccountManager.eAccountDataPayload> types = new List<AccountManager.eAccountDataPayload>();
                types.Add(AccountManager.eAccountDataPayload.UserVirtualCurrency);
                AccountManager.Instance.GetCombinedAccountInfo(types, null);
            }

            TitleNewsData.Instance.DidViewNewsItem(NewsId);
            MenuBaseCloseCurrentPopup();
        };

        NewsRewardClaimObject request = new NewsRewardClaimObject(NewsItem.newsRewardId);

        AccountManager.Instance.RunCloudScript("NewsRead", request, LoadSucceeded);
        MenuManager.Instance.ShowPleaseWait();
    }

    string GetLocalisedBody()
    {
        // Starts from the English body, so any language without its own case falls back to
        // English.
        string body = NewsItem.bodyEN;
        switch (LanguageTextController.Instance.CurrentGameLanguage)
        {
            case TextHelpers.GameLanguage.English:
                body = NewsItem.bodyEN;
                break;
            case TextHelpers.GameLanguage.French:
                body = NewsItem.bodyFR;
                break;
            case TextHelpers.GameLanguage.Italian:
                body = NewsItem.bodyIT;
                break;
            case TextHelpers.GameLanguage.German:
                body = NewsItem.bodyGE;
                break;
            case TextHelpers.GameLanguage.Spanish:
                body = NewsItem.bodySP;
                break;
        }
        return body;
    }



}
