/*
 * Keeps a local copy of the player's read-only title data from the server and raises a static
 * event with the new dictionary on each update. GetData returns an empty string when no data has
 * arrived or the key is missing.
 */
using System.Collections.Generic;
using UnityEngine;

using PlayFab;
using PlayFab.ClientModels;

public class UserReadOnlyTitleData : MonoBehaviour
{
    // Singleton - place any other manager data inside this class
    public static UserReadOnlyTitleData Instance { get; private set; }

    public UserData userReadOnlyTitleData;

    // Observer events
    public static event System.Action<Dictionary<string, string>>  userReadOnlyTitleDataChangedEvent;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this.gameObject);
    }

    public string GetData(string key)
    {
        if (userReadOnlyTitleData == null) return string.Empty;

        if (userReadOnlyTitleData.Data.ContainsKey(key))
        {
            return userReadOnlyTitleData.Data[key];
        }
        return string.Empty;
    }

    public void ServerUpdateUserReadOnlyData(Dictionary<string, string> data)
    {
        if (userReadOnlyTitleData == null )
        {
            // The first update creates the holder with the id "local"; later updates only replace
            // its dictionary.
            userReadOnlyTitleData = new UserData("local", data);
        }
        else
        {
            userReadOnlyTitleData.Data = data;
        }

        if (userReadOnlyTitleDataChangedEvent != null) userReadOnlyTitleDataChangedEvent(data);
    }
}
