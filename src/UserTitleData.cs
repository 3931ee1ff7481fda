/*
 * Keeps the player's editable title data locally and queues the keys that need sending back.
 * UpdateUserData and RemoveUserData change the dictionary and record changed or removed keys.
 * GetChangedDataForServer and GetRemovedKeys drain those queues in batches. ServerUpdateUserData
 * replaces the dictionary with server data and raises a static event.
 */
using System.Collections.Generic;
using UnityEngine;

using PlayFab;
using PlayFab.ClientModels;

public class UserData
{
    public string AccountId;
    public Dictionary<string, string> Data;

    public UserData(string id, Dictionary<string, string> data)
    {
        this.AccountId = id;
        this.Data = data;
    }
}

public class UserTitleData : MonoBehaviour
{
    // Singleton - place any other manager data inside this class
    public static UserTitleData Instance { get; private set; }

    [HideInInspector]
    public UserData userTitleData;
    [HideInInspector]
    public bool dataChanged;
    /// <summary>
    /// An ordered queue with no duplicates; entries are consumed from the front.
    /// </summary>
    private List<string> keysChanged = new List<string>();
    private List<string> keysRemoved = new List<string>();

    // Observer events
    public static event System.Action<Dictionary<string, string>> userTitleDataChangedEvent;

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

    public Dictionary<string, string> GetChangedDataForServer()
    {
        Dictionary<string, string> data = new Dictionary<string, string>();

		// When 10 or more keys are queued, 9 are taken per call; otherwise all are taken. With 12
		// queued, 9 are sent, 3 remain, and dataChanged stays true for another call.
		var max = keysChanged.Count < 10 ? keysChanged.Count : 9; // safety limit on keys (should be 10)
        for (int i = 0; i < max; i++)
        {
            string key = keysChanged[0];
            // A key removed after being changed is still dequeued but left out of the batch, since
            // it is no longer in Data.
            if (userTitleData.Data.ContainsKey(key))
            {
                if (data.ContainsKey(key))
                {
                    data[key] = userTitleData.Data[key];
                }
                else
                {
                    data.Add(key, userTitleData.Data[key]);
                }
            }

            keysChanged.RemoveAt(0);
        }

        dataChanged = keysChanged.Count > 0;
        return data;
    }

    public List<string> GetRemovedKeys()
    {
        // Null, not an empty list, means there is nothing to remove; the returned list is a copy
        // and the queue is cleared.
        if (keysRemoved.Count == 0) return null;

        List<string> removed = new List<string>(keysRemoved);
        keysRemoved.Clear();
        return removed;
    }

    public void RemoveUserData(string key)
    {
        if (userTitleData == null || userTitleData.Data == null) return;

        if (!userTitleData.Data.ContainsKey(key)) return;

        userTitleData.Data.Remove(key);

        if (keysRemoved.Contains(key)) return;
        keysRemoved.Add(key);
    }

    public void UpdateUserData(string key, string value)
    {
        if(userTitleData == null || userTitleData.Data == null )return;

        
        // Setting a key to its current value queues nothing.
        if (userTitleData.Data.ContainsKey(key) && !userTitleData.Data[key].Equals(value))
        { 
            if (!keysChanged.Contains(key)) keysChanged.Add(key);

            userTitleData.Data[key] = value;
            dataChanged = true;
        }

        if (!userTitleData.Data.ContainsKey(key))
        {
            if (!keysChanged.Contains(key)) keysChanged.Add(key);
            // Re-adding a removed key cancels its pending removal.
            keysRemoved.Remove(key);

            userTitleData.Data.Add(key, value);
            dataChanged = true;
        }
    }
    
    public void ServerUpdateUserData(Dictionary<string, string> data)
    {
        // The change and removal queues are kept, so local edits not yet sent stay pending.
        if (userTitleData == null)
        {
            userTitleData = new UserData("local", data);
        }
        else
        {
            userTitleData.Data = data;
        }

        if (userTitleDataChangedEvent != null) userTitleDataChangedEvent(data);
    }
}
