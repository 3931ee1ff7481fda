using DeltaDNA;
using UnityEngine;

public class DeltaDNAController : MonoBehaviour
{
	/// <summary>
	/// Deployment environment keys for the data collection and analytics platform
	/// </summary>
	public const string ENVIRONMENT_KEY_DEV = "YOUR_DEV_ENVIRONMENT_KEY";
	public const string ENVIRONMENT_KEY_LIVE = "YOUR_LIVE_ENVIRONMENT_KEY";

	/// <summary>
	/// Resources to use with the SDK
	/// </summary>
	public const string COLLECT_URL = "http://collectyourslot.deltadna.net/collect/api";
    public const string ENGAGE_URL = "http://engageyourslot.deltadna.net";
    public const string ENGAGE_TEST_URL = "http://www.deltadna.net/qa/engage";

	public static DeltaDNAController Instance { get; private set; }

	private void Awake()
	{
        // if the singleton hasn't been initialized yet
        if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	// Use this for initialization
	private void Start()
	{
	    // Debug builds send to the dev environment with a fixed client version. Other builds use
	    // the live key and Application.version.
	    if (Debug.isDebugBuild)
	    {
	        // The logging level and ClientVersion are set before StartSDK in both branches. Both
	        // branches log at DEBUG.
	        DDNA.Instance.SetLoggingLevel(DeltaDNA.Logger.Level.DEBUG);
	        DDNA.Instance.ClientVersion = "1.1.0";
			DDNA.Instance.StartSDK(ENVIRONMENT_KEY_DEV, COLLECT_URL, ENGAGE_URL);
        }
	    else
	    {
	        DDNA.Instance.SetLoggingLevel(DeltaDNA.Logger.Level.DEBUG);
	        DDNA.Instance.ClientVersion = Application.version;

			DDNA.Instance.StartSDK(ENVIRONMENT_KEY_LIVE, COLLECT_URL, ENGAGE_URL);
		}
	}
}
