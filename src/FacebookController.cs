/*
 * Wraps the Facebook SDK in one persistent instance. Awake claims the static Instance, keeps the
 * object across scenes and starts SDK initialisation. Login asks for read permissions and reports
 * a bool through the caller's callback. Login and HandleResult share the IsBusy flag: Login sets
 * it and HandleResult clears it, so only one login request is in flight at a time. HandleResult
 * records a status and response text for each result, and only the login callback decides
 * IsLoggedIn and AccessToken.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;

//----------------------------------

public class FacebookController : MonoBehaviour
{
    //--------------------------------------------------------
    public static FacebookController Instance { get; private set; }
    
    public bool IsLoggedIn { get; private set; }

    public AccessToken AccessToken { get; private set; }

    private bool IsBusy { get; set; }

    private string LastResponse;
    private string Status;

    private Texture2D LastResponseTexture { get; set; }

    //--------------------------------------------------------
    
	void Awake ()
    {
        // Initialise static instance
        if (Instance == null)
            Instance = this;
        else if (Instance != this)
        {
            // A second copy arriving with a later scene destroys itself, so Instance and the SDK
            // init stay single; return skips the rest of Awake for that copy.
            Destroy(gameObject);
            return;
        }

        // Make sure this object transfers across the scenes
        DontDestroyOnLoad(gameObject);

        // Initialising facebook web api
        FB.Init(InitComplete);
    }

    void InitComplete()
    {
        Debug.Log("FB init complete");
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    //--------------------------------------------------------

    public void Login(Action<bool> resultAction)
    {
        // While a request is pending, further calls return at once and their resultAction is never
        // invoked.
        if (IsBusy)
            return;
        IsBusy = true;

        FacebookDelegate<ILoginResult> loginResult = (result) =>
        {
            // Runs first so that IsBusy is cleared even when result is null or the login failed.
            HandleResult(result);

            // Success needs all four checks: a non-null result, no error text, not cancelled, and
            // a token. For example, a cancelled dialog gives false even though it has no error.
            bool success = result != null && string.IsNullOrEmpty(result.Error) && !result.Cancelled && result.AccessToken != null;
            if (success)
            {
                // Only success writes these, so a failed later login leaves an earlier IsLoggedIn
                // and AccessToken in place.
                IsLoggedIn = true;
                AccessToken = result.AccessToken;
            }

            if (resultAction != null)
                resultAction.Invoke(success);
        };

        FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email", "user_friends" }, loginResult);
    }

    //--------------------------------------------------------

    void HandleResult(IResult result)
    {
        IsBusy = false;

        //some basic error checking
        if (result == null)
        {
            LastResponse = "Null Response\n";
            Debug.LogError(LastResponse);
            return;
        }

        //looking for errors in the response, and presenting it different from a successful call
        LastResponseTexture = null;
		
        // Checks run in the order error, cancelled, raw text, so a result carrying both an error
        // and raw text is recorded as an error.
        if (!string.IsNullOrEmpty (result.Error))
        {
            Status = "Error - Check log for details";
            LastResponse = "Error Response:\n" + result.Error;
        }
        else if (result.Cancelled)
        {
            Status = "Cancelled - Check log for details";
            LastResponse = "Cancelled Response:\n" + result.RawResult;
        }
        else if (!string.IsNullOrEmpty(result.RawResult))
        {
            Status = "Success - Check log for details";
            LastResponse = "Success Response:\n" + result.RawResult;

            Debug.Log("Facebook Login success");
        }
        else
        {
            LastResponse = "Empty Response\n";
        }
        Debug.Log(result.ToString());
    }
}
