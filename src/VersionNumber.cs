/*
 * Keeps one instance alive across scenes and builds the version string once, then caches it.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionNumber : MonoBehaviour
{
    public static VersionNumber Instance { get; private set; }

    public bool ShowVersionInformation;

    public int Year;
    public int Month;
    public int Day;
    public string DayVersion;

    private string version = null;
    public string Version
    {
        get
        {
            if (version == null)
            {
                if (ShowVersionInformation)
                {
                    // Order is prefix, Year, dot, Month, dot, Day, then DayVersion appended with
                    // no separator.
                    version = string.Format("{2}{0}.{1}.{3}{4}", Year, Month, prefix, Day.ToString(), DayVersion);
                }
                else
                {
                    // A single space is cached instead of an empty string when version display is
                    // off.
                    version = " ";
                }
            }
            return version;
        }
    }

    private string prefix;

    void Awake()
    {
        // singleton pattern
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            Instance = this;
            // Survives scene loads, so the cached version is built once per run.
            DontDestroyOnLoad(gameObject);
        }
        // prefix must be set before Version is first read, because the string is cached on that
        // read; the log below is that first read.
        prefix = Debug.isDebugBuild ? "d " : "r ";
        Debug.Log(string.Format("Currently running version is {0}", Version));
    }
}
