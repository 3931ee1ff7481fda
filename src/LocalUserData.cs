/*
 * Keeps one LocalGameUserData record (load count, language, device identifier, email, password and
 * social string) and saves it as JSON in a store chosen by platform. Getters call CheckLoaded,
 * which loads the record lazily: in the Windows editor and on Android it comes from PlayerPrefs
 * through a string cache, and on iPhone it comes from the keychain. If nothing is stored, a fresh
 * record is built from the device identifier. Setters only change the record and set dataChanged,
 * and Update writes the whole record back when that flag is set. Setters write to gameUserData
 * directly, so CheckLoaded must already have run through some getter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PlayFab.Json;

/// <summary>
/// Serializable so JsonUtility.FromJson can fill these public fields, whose names are the JSON
/// keys.
/// </summary>
[Serializable]
public class LocalGameUserData
{
    public int GameLoadCount;
    public int Language;
    public string DeviceIdentifier;
    public string Email;
    public string Password;
    public string Social;

    /// <summary>
    /// Builds the record used when nothing is stored. Only the device identifier carries a value,
    /// and the strings start empty rather than null.
    /// </summary>
    public LocalGameUserData(string id)
    {
        GameLoadCount = 0;
        Language = 0;
        DeviceIdentifier = id;
        Email = string.Empty;
        Password = string.Empty;
        Social = string.Empty;
    }
}

public class LocalUserData : IGameData
{
    /// <summary>
    /// The first Awake sets this. A later instance returns without replacing it.
    /// </summary>
    public static LocalUserData Instance { get; private set; }

    /// <summary>
    /// Base name only: the stored key comes from AccountManager.GetServerUniqueKey, and
    /// SetString/GetString also prefix it with ServerTitleId.
    /// </summary>
    private const string kGamePrefs = "kTQUserData";

    private LocalGameUserData gameUserData;
    /// <summary>
    /// Set by the setters, by SetString/GetString and when a fresh record is created. Cleared by
    /// Update after it writes.
    /// </summary>
    private bool dataChanged;

    // PlayerPrefs Clones
    private Dictionary<string, int> IntEntries = new Dictionary<string, int>();
    private Dictionary<string, float> FloatEntries = new Dictionary<string, float>();
    /// <summary>
    /// Keyed by the fully prefixed key, so repeated GetString calls skip PlayerPrefs.
    /// </summary>
    private Dictionary<string, string> StringEntries = new Dictionary<string, string>();

    public void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            return;
        }
    }

    public void Start()
    {

    }

    public void Update()
    {
        if (!dataChanged)
        {
            return;
        }

        // Derives the same key that CheckLoaded reads, so a saved record is found on the next
        // load.
        string key2 = AccountManager.Instance.GetServerUniqueKey(kGamePrefs);
        string data2 = JsonWrapper.SerializeObject(gameUserData);
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
        {
            // SetString adds the ServerTitleId prefix, updates the cache and sets dataChanged.
            // PlayerPrefs.Save then flushes to disk.
            SetString(key2, data2, serverSpecificKey: true);
            PlayerPrefs.Save();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            KeyChainBinding.SetKeyChainData(key2, data2);
        }
        // This must follow SetString, which sets the flag again. It is cleared on every platform,
        // including those with no branch above.
        dataChanged = false;
    }

    /// <summary>
    /// Does nothing once a record is loaded. In the editor or on Android with no AccountManager, it
    /// returns and leaves gameUserData null, so a later call retries.
    /// </summary>
    private void CheckLoaded()
    {
        if (gameUserData != null)
        {
            return;
        }

        // Check if we have the user data
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            Debug.Log("WindowsEditor!!!!!!");
            if (AccountManager.Instance == null)
                return;

            string key2 = AccountManager.Instance.GetServerUniqueKey(kGamePrefs);
            // If the key is missing, GetString stores and returns the empty default, which leads
            // to the fresh-record branch below.
            string @string = GetString(key2, string.Empty, serverSpecificKey: true);
            if (string.IsNullOrEmpty(@string))
            {
                gameUserData = new LocalGameUserData(SystemInfo.deviceUniqueIdentifier);
                // Makes the next Update persist the new record.
                dataChanged = true;
            }
            else
            {
                gameUserData = JsonUtility.FromJson<LocalGameUserData>(@string);
            }
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            if (AccountManager.Instance == null)
                return;

            string key2 = AccountManager.Instance.GetServerUniqueKey(kGamePrefs);
            string @string = GetString(key2, string.Empty, serverSpecificKey: true);
            if (string.IsNullOrEmpty(@string))
            {
                gameUserData = new LocalGameUserData(SystemInfo.deviceUniqueIdentifier);
                dataChanged = true;
            }
            else
            {
                gameUserData = JsonUtility.FromJson<LocalGameUserData>(@string);
            }
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            string account, data;
            // The keychain read takes no key. An empty account counts as nothing stored, and the
            // data is parsed only when an account is present.
            KeyChainBinding.GetKeyChainData(out account, out data);
            if (string.IsNullOrEmpty(account))
            {
                gameUserData = new LocalGameUserData(SystemInfo.deviceUniqueIdentifier);
                dataChanged = true;
            }
            else
            {
                gameUserData = JsonUtility.FromJson<LocalGameUserData>(data);
            }
        }
    }

    public int GetGameLoadCount()
    {
        CheckLoaded();
        return gameUserData.GameLoadCount;
    }

    public void SetGameLoadCount(int count)
    {
        gameUserData.GameLoadCount = count;
        dataChanged = true;
    }

    public int GetLanguage()
    {
        CheckLoaded();
        // The only getter that copes with a failed load; it returns language 0.
        if (gameUserData == null)
            return 0;
        return gameUserData.Language;
    }

    public void SetLanguage(int language)
    {
        gameUserData.Language = language;
        dataChanged = true;
    }

    public string GetDeviceIdentifier()
    {
        CheckLoaded();
        return gameUserData.DeviceIdentifier;
    }

    public string GetEmail()
    {
        CheckLoaded();
        return gameUserData.Email;
    }

    public void SetEmail(string email)
    {
        gameUserData.Email = email;
        dataChanged = true;
    }

    public string GetPassword()
    {
        CheckLoaded();
        return gameUserData.Password;
    }

    public void SetPassword(string password)
    {
        gameUserData.Password = password;
        dataChanged = true;
    }

    public string GetSocial()
    {
        CheckLoaded();
        return gameUserData.Social;
    }

    public void SetSocial(string social)
    {
        gameUserData.Social = social;
        dataChanged = true;
    }

    #region PlayerPrefsClone
    /// <summary>
    /// Example: ServerTitleId "T" and key "K" give the entry "TK" in both the cache and
    /// PlayerPrefs. Add is used only for a new key and the indexer for an existing one.
    /// </summary>
    private void SetString(string key, string value, bool serverSpecificKey = false)
    {
        if (serverSpecificKey)
            key = AccountManager.Instance.ServerTitleId + key;

        if (!StringEntries.ContainsKey(key))
            StringEntries.Add(key, value);
        else
            StringEntries[key] = value;

        PlayerPrefs.SetString(key, value);
        dataChanged = true;
    }

    /// <summary>
    /// Lookup order is the cache, then PlayerPrefs (whose result is cached), then the default. The
    /// default is written to PlayerPrefs but not to the cache, and it also sets dataChanged.
    /// </summary>
    private string GetString(string key, string defaultValue, bool serverSpecificKey = false)
    {
        if (serverSpecificKey)
            key = AccountManager.Instance.ServerTitleId + key;

        if (StringEntries.ContainsKey(key))
            return StringEntries[key];
        if (PlayerPrefs.HasKey(key))
        {
            string entry = PlayerPrefs.GetString(key);
            StringEntries.Add(key, entry);
            return entry;
        }
        PlayerPrefs.SetString(key, defaultValue);
        dataChanged = true;

        return defaultValue;
    }
    #endregion
}
