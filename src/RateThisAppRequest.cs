/*
 * Asks the player to rate the app. Back records the current time under the RateTheAppRequest
 * timestamp key. Never and Rate mark the app as rated and flag the general player data as changed,
 * and Rate also opens the rating URL.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using UnityEngine;
using UnityEngine.UI;

public class RateThisAppRequest : MenuScreen
{
    const string kRateTheAppTimeKey = "RateTheAppRequest";
    public CellMenuName titleCurvedName;

    void OnDisable()
    {
        titleCurvedName.RemoveMenuName();
    }

    void MenuOpening()
    {
        titleCurvedName.SetDetailsName();
    }

    public void BackPressed()
    {
        PlayerDataGameTimestamps.Instance.SetTimestamp(kRateTheAppTimeKey, DateTime.Now);
        MenuBaseCloseCurrentPopup();
    }

    /// <summary>
    /// Unlike Back, stores no timestamp.
    /// </summary>
    public void NeverPressed()
    {
        MenuBaseCloseCurrentPopup();
        AccountUserData.Instance.generalPlayerData.AppRated = true;
        AccountUserData.Instance.generalPlayerDataChanged = true;
    }

    public void RatePressed()
    {
        Application.OpenURL(AccountData.Instance.AppInfo.rateURL);
        AccountUserData.Instance.generalPlayerData.AppRated = true;
        AccountUserData.Instance.generalPlayerDataChanged = true;
        MenuBaseCloseCurrentPopup();
    }
}
