/*
 * Holds the title's key/value data from the server and raises a static event when it changes, but
 * only when AccountData reports the latest critical version. The getters read from that dictionary
 * and fall back to a given default when a key is missing or cannot be converted.
 */
using System.Collections.Generic;
using UnityEngine;

using PlayFab;
using PlayFab.ClientModels;

public class TitleData : MonoBehaviour
{
    // Singleton - place any other manager data inside this class
    public static TitleData Instance { get; private set; }

    /// <summary>
    /// Null until ServerUpdateTitleData runs, so the getters need that call first.
    /// </summary>
    private Dictionary<string, string> Data;

    // Observer events
    public static event System.Action titleDataChangedEvent;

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

    public void ServerUpdateTitleData(Dictionary<string, string> data)
    {
        Data = data;

        // AccountData is told before the version check, so it sees every update even when the
        // event is held back.
        AccountData.Instance.TitleDataChanged();

        if (!AccountData.Instance.HasLatestCriticalVersion) return;

        if (titleDataChangedEvent != null) titleDataChangedEvent();
    }
    
    public string GetValueAsString(string key, string defaultOut = "")
    {
        if (Data.ContainsKey(key))
        {
            return Data[key];
        }
        return defaultOut;
    }

    public int GetValueAsInt(string key, int defaultOut = 0)
    {
        int value;
        if (KeyValueDataHelpers.ResultsToInt32(Data, key, out value))
            defaultOut = value;
        return defaultOut;
    }

    public float GetValueAsFloat(string key, float defaultOut = 0.0f)
    {
        float value;
        if (KeyValueDataHelpers.ResultsToFloat(Data, key, out value))
            defaultOut = value;
        return defaultOut;
    }
}
