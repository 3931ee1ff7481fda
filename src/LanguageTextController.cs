/*
 * Loads localized strings for the chosen language from JSON text assets into one key-to-text table
 * and answers lookups by key. A persistent instance reads the saved language index, builds the
 * table, and refreshes every TextLocalizerTMPro when the language changes or debug mode is
 * toggled. Lookups initialize on demand, so calls made before Start still find a filled table.
 */
using System;
using System.Collections.Generic;
using PlayFab.Json;
using TMPro;
using UnityEngine;

[Serializable]
public class LanguageEntrySource
{
    public string language;
    public List<TextAsset> sourceList;
}
public class LanguageEntry
{
    public string key;
    public string entry;
}

public class LanguageTextController : MonoBehaviour
{
    const string kLanguagePreferenceKey = "kGameLanguage";
    public static LanguageTextController Instance { get; private set; }

    [HideInInspector]
    public int CurrentGameLanguage;
    public List<LanguageEntrySource> Languages;
    private Dictionary<string, string> Entries;


    private bool Initialized = false;

    #region UnityMessage

    /// <summary>
    /// The first instance survives scene loads, and any later duplicate destroys its own game
    /// object.
    /// </summary>
    void Awake()
    {
        //Instance stuff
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

        Initialized = false;
    }
    void Start()
    {
        Initialize();
    }

    private bool DebugText = false;
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Backspace))
        {
            DebugText = !DebugText;
            UpdateAllText();
        }
    }
    
    private void Initialize()
    {
        if (Initialized)
            return;
        //Deal with server data
        if (AccountManager.Instance != null)
            AccountManager.Instance.GetServerUniqueKey(kLanguagePreferenceKey);

        CurrentGameLanguage = LocalUserData.Instance.GetLanguage();

        SetNewLanguage(CurrentGameLanguage);

        Initialized = true;
    }
    #endregion

    #region LanguageHelperFunction
    /// <summary>
    /// Returns false without doing anything when the language is already current; otherwise it
    /// rebuilds the table, saves the choice and refreshes all text.
    /// </summary>
    public bool PlayerChangeLanguage(int language)
    {
        if (language == CurrentGameLanguage)
            return false;
        CurrentGameLanguage = language;
        SetNewLanguage(CurrentGameLanguage);
        LocalUserData.Instance.SetLanguage(language);

        UpdateAllText();
        return true;
    }

    /// <summary>
    /// The index selects an entry in Languages and must be in range; when several source files
    /// share a key, the first file listed wins.
    /// </summary>
    private void SetNewLanguage(int language)
    {
        Entries = new Dictionary<string, string>();
        for (int i = 0; i < Languages[language].sourceList.Count; i++)
        {
            Dictionary<string, string> deserializedEntries = JsonWrapper.DeserializeObject<Dictionary<string, string>>(Languages[language].sourceList[i].text);

            foreach (var key in deserializedEntries.Keys)
            {
                if (!Entries.ContainsKey(key))
                    Entries.Add(key, deserializedEntries[key]);
            }
        }
    }

    private void UpdateAllText()
    {
        //TMP
        TextLocalizerTMPro[] TMPTexts = FindObjectsOfType<TextLocalizerTMPro>();
        for(int i = 0; i < TMPTexts.Length; i++)
        {
            TMPTexts[i].UpdateText();
        }
    }
    //TMP
    public string Text(string key)
    {
        if (!Initialized)
            Initialize();
        // In debug mode, keys not starting with '[' come back unchanged and bracketed keys found
        // in the table come back as themselves; any other key missing from the table, in either
        // mode, comes back with a leading asterisk, e.g. "[X]" gives "*[X]".
        if(DebugText)
        {
            if (key[0] != '[')
                return key;
            else if (Entries.ContainsKey(key))
            {
                return key;
            }
            else
                return "*" + key;
        }
        else
        {
            if (Entries.ContainsKey(key))
            {
                return Entries[key];
            }
            else
                return "*" + key;
        }
    }
    #endregion
}
