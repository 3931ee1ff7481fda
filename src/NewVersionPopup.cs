/*
 * Tells the player a newer app version exists, shows its id and can open the store link. When the
 * critical version is not met, the back button is hidden and the critical-update text is shown.
 */
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;


public class NewVersionPopup : MenuScreen
{
    public GameObject BackButton;
    public TMPro.TextMeshProUGUI Body;
    public TMPro.TextMeshProUGUI Version;
    public CellMenuName titleCurvedName;

    // Use this for initialization
    void Start()
    {
        if (!AccountData.Instance.HasLatestCriticalVersion)
        {
            BackButton.SetActive(false);
            Body.text = TextHelpers.LocalizedText("[UPDATE_CRITICAL]");
        }
        else
        {
            Body.text = TextHelpers.LocalizedText("[UPDATE_AVAILABLE]");
        }

        Version.text = AccountData.Instance.AppInfo.latestId;
    }

    void OnDisable()
    {
        titleCurvedName.RemoveMenuName();
    }

    void MenuOpening()
    {
        titleCurvedName.SetDetailsName();
    }

    /// <summary>
    /// Opens the store page without closing the popup.
    /// </summary>
    public void UpdatePressed()
    {
        string URL = AccountData.Instance.AppInfo.storeURL;
        Application.OpenURL(URL);
    }

    public void BackPressed()
    {
        MenuBaseCloseCurrentPopup();
    }
}
