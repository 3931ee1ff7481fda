/*
 * Shows a share button for a limited time after milestones: a castle merge at level 40 or above,
 * four or more friends on the board, the fifth dragon slain, or the end of the game. Pressing it
 * opens a popup with a screenshot that can be posted to Facebook. ShowButton either starts
 * ShowButtonCoroutine, which counts buttonTime down, or extends a countdown already running.
 * SharePressed creates the popup, marks the game busy and captures the screen into createdTexture.
 * The popup's share event leads through a Facebook login to SendImage, which posts the PNG and a
 * message to me/photos. PostCallback then closes the popup and logs the outcome.
 */
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ImageShareController : MonoBehaviour
{
    public Button ShareButton = null;

    /// <summary>
    /// Holds the screenshot from getScreenshot. SendImage encodes it to PNG for the post.
    /// </summary>
    Texture2D createdTexture = null;

    public static ImageShareController Instance { get; private set; }

    private void Awake()
    {
        // Whichever instance runs Awake last becomes Instance.
        Instance = this;
    }

    public GameObject SharePopupWatermark = null;
    public GameObject SharePopupPrefab = null;
    ImageSharePopup SharePopup = null;

    /// <summary>
    /// The default display time in seconds for milestone triggers; the end of the game uses 120 s
    /// and the dragon milestone uses 40 s.
    /// </summary>
    public float ShowButtonTime = 30f;

    // Start is called before the first frame update
    void Start()
    {
        // In an offline game no events are subscribed and ActiveOverride stays false, so
        // milestones never fire and ShowButton only hides the button.
        if (GameController.Instance.IsOfflineGame)
            return;
        // When the account's FacebookShare system is off, the button is hidden now and ShowButton
        // keeps it hidden.
        ActiveOverride = AccountManager.Instance.GameSystemActive("FacebookShare");
        if (!ActiveOverride)
        {
            ShareButton.gameObject.SetActive(false);
        }
          
        GameEventsManager.Instance.villageMergeEvent += Instance_villageMergeEvent;
        PuzzleGameBoard.Instance.friendSpawnedEvent += Instance_friendSpawnedEvent;
        GameEventsManager.Instance.dragonSlayEvent += Instance_dragonSlayEvent;
    }

    public void ShowButtonEndGame()
    {
        ShowButton(120f);
    }

    void Instance_villageMergeEvent(int sub1, int sub2, int level, BoardPiece newPiece, GridCell cell)
    {
        
        if (level < 40)
        {
            
            return;
        }

        // The key ties the milestone to its castle level, so merging a second level-40 castle does
        // not show the button again while ShareNotificationData holds the key.
        string szt = "Castle" + level.ToString();

        
        if (ShareNotificationData.Instance.ContainsItem(szt))
        {
            return;
        }
            

        ShareNotificationData.Instance.AddItem(szt);
        ShowButton(ShowButtonTime);
    }

    void Instance_friendSpawnedEvent(GridCell cel)
    {
        // One hero cell is subtracted from the count: 5 hero cells give 4 friends, which qualifies
        // and records the key Friends4.
        int FriendCount = PuzzleGameBoard.Instance.CountAllCellsOfType(BoardPiece.BaseType.Hero) - 1;
        if (FriendCount < 4)
            return;

        string szFC = "Friends" + FriendCount.ToString();
        if (ShareNotificationData.Instance.ContainsItem(szFC))
        {
            return;
        }


        ShareNotificationData.Instance.AddItem(szFC);
        ShowButton(ShowButtonTime);
    }

    void Instance_dragonSlayEvent(BoardPiece obj)
    {
        if (GameStatsManager.Instance.MonstersDSlayed.Value < 5)
            return;

        // Only the exact count of 5 triggers the button, so later kills do not show it again.
        if (GameStatsManager.Instance.MonstersDSlayed.Value == 5)
        {
            ShowButton(40);
        }
    }

   

   

    void ButtonOff()
    {
        ShareButton.gameObject.SetActive(false);
        // Zeroing buttonTime also makes a running ShowButtonCoroutine leave its loop on its next
        // tick.
        buttonTime = 0f;
    }

    void ShowButton(float time)
    {
        if (!ActiveOverride)
        {
            ShareButton.gameObject.SetActive(false);
            return;
        }
            
        // While a countdown is running, the button stays visible and the remaining time becomes
        // the larger of the two: 10 s left plus a request for 30 becomes 30, while 100 s left
        // stays 100.
        if (buttonTime > 0f)
        {
            ShareButton.gameObject.SetActive(true);
            if (buttonTime < time)
                buttonTime = time;
            return;
        }
            
        StartCoroutine(ShowButtonCoroutine(time));
    }


    float buttonTime = 0f;
    bool ActiveOverride = false;

    IEnumerator ShowButtonCoroutine(float time)
    {
        ShareButton.gameObject.SetActive(true);
        buttonTime = time;

        // The count drops by 0.1 every 0.1 s of scaled game time, so a time of 30 keeps the button
        // up for about 30 seconds.
        while (buttonTime > 0f)
        {
            yield return new WaitForSeconds(0.1f);
            buttonTime -= 0.1f;
        }
        ButtonOff();
    }

    public void SharePressed()
    {
        // This busy entry is removed by ImageSharePopup when the popup is disabled or destroyed.
        GameStateController.Instance.AddToBusy("SharePopup");

        GameObject NewPopup = Instantiate(SharePopupPrefab);
        RectTransform PopupRectTransform = NewPopup.GetComponent<RectTransform>();
        PopupRectTransform.SetParent(gameObject.transform);
        PopupRectTransform.localPosition = new Vector3();
        PopupRectTransform.localScale = new Vector3(1f, 1f, 1f);
        PopupRectTransform.offsetMax = new Vector2(0f, 0f);
        PopupRectTransform.offsetMin = new Vector2(0f, 0f);

        SharePopup = NewPopup.GetComponent<ImageSharePopup>();
        SharePopup.SharePressedEvent += PopupSharePressed;
        SharePopup.BackPressedEvent += PopupBackPressed;

        // The share button is switched off before the capture, so it does not appear in the
        // screenshot.
        ButtonOff();
        ShareButton.gameObject.SetActive(false);
        StartCoroutine(getScreenshot());
    }

    public string ScreenshotName = "screenshot.png";
    private void PopupSharePressed()
    {
        DebugLogger.Log("ImageShareController PopupSharePressed");
        // This guard stops a second share press from starting another login while the first is
        // still pending.
        if (isProcessing)
            return;

        isProcessing = true;

        // LoginCallback receives the login result, and only a logged-in session goes on to upload.
        FB.LogInWithPublishPermissions(new List<string> { "publish_actions" } , LoginCallback);
    }

    private string LastResponse;
    private string Status;
    protected void LoginCallback(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            DebugLogger.Log("Logged in: ");
            DebugLogger.Log("Result: " + (result == null ? "null" : (result.Cancelled ? "cancelled" : "ok")));
            SendImage();   
        }
        else
        {
            DebugLogger.Log("LoginCallback: Is Not Logged in");
        }
        // The flag is cleared on both branches, so a failed or cancelled login can be retried.
        isProcessing = false;
    }

    protected void SendImage()
    {
        MenuManager.Instance.ShowPleaseWait();


        DebugLogger.Log("SendImage");
        // The PNG goes in the form field image; a SharePressed call must have run getScreenshot
        // first, or there is no texture to encode.
        byte[] imageData = createdTexture.EncodeToPNG();
        var wwwForm = new WWWForm();
        wwwForm.AddBinaryData("image", imageData, "InteractiveConsole.png");
        string SocialInclude = AccountManager.Instance.GetSocialPostInclude("Facebook");

        // The typed text and the account's social include are joined by a newline when both are
        // present, and either one is used alone when the other is empty. If both are empty, no
        // message field is sent.
        string message = SharePopup.InputTag.entry;
        if (message != string.Empty)
        {
            if (SocialInclude != string.Empty)
            {
                message = message + "\n" + SocialInclude;
            }
        }
        else
        {
            message = SocialInclude;
        }
        if (message != string.Empty)
        {
            wwwForm.AddField("message", message);
            DebugLogger.Log("message: " + message);
        }

        


      

        // PostCallback handles the reply and closes the popup.
        FB.API("me/photos", HttpMethod.POST, PostCallback, wwwForm);
    }

    protected void HandleResult(IResult result)
    {
        if (result == null)
        {
            this.LastResponse = "Null Response\n";
            DebugLogger.Log(this.LastResponse);
            return;
        }

        if (!string.IsNullOrEmpty(result.Error))
        {
            this.Status = "Error - Check log for details";
            this.LastResponse = "Error Response:\n" + result.Error;
        }
        else if (result.Cancelled)
        {
            this.Status = "Cancelled - Check log for details";
            this.LastResponse = "Cancelled Response:\n" + result.RawResult;
        }
        else if (!string.IsNullOrEmpty(result.RawResult))
        {
            this.Status = "Success - Check log for details";
            this.LastResponse = "Success Response:\n" + result.RawResult;
        }
        else
        {
            this.LastResponse = "Empty Response\n";
        }

        DebugLogger.Log(this.Status);
        DebugLogger.Log(this.LastResponse);
    }

    private void PopupBackPressed()
    {
        Destroy(SharePopup.gameObject);
        SharePopup = null;
    }

    IEnumerator ShareCoroutine()
    { 
        yield return null;
    }

    IEnumerator getScreenshot()
    {
        // The watermark is switched on before waiting for the end of the frame, so it is drawn
        // into the captured pixels, and it is hidden again afterwards.
        if (SharePopupWatermark)
        {
            SharePopupWatermark.SetActive(true);
        }

        // ReadPixels must run after rendering has finished, so the capture waits for the end of
        // the frame.
        yield return new WaitForEndOfFrame();

        float BorderTop = 0f;
        float BorderBottom = 0f;
        float BorderLeft = 0f;
        float BorderRight = 0f;

        // The borders are fractions of the screen. All are zero, so the capture is the full
        // screen; a left border of 0.1 on a 1920-wide screen would give a width of 1728 starting
        // at x 192.
        int resX = Mathf.RoundToInt(Screen.width - Screen.width * BorderLeft - Screen.width * BorderRight);
        int resY = Mathf.RoundToInt(Screen.height - Screen.height * BorderTop - Screen.height * BorderBottom);
        int startPosX =  Mathf.RoundToInt(Screen.width * BorderLeft);
        int startPosY =  Mathf.RoundToInt(Screen.height * BorderBottom);


        bool resOk = true;

        
        if (resX <= 0 || resY <= 0) { resOk = false; Debug.LogError("Invalid bounds!"); }

        if (resOk)
        {
            // Change these to change the size of the screenshot
            createdTexture = new Texture2D(resX, resY, TextureFormat.RGB24, false);
            // The pixels are copied from the screen into the texture, and Apply uploads them so
            // the sprite can display them.
            createdTexture.ReadPixels(new Rect(startPosX, startPosY, resX, resY), 0, 0);
            createdTexture.Apply();

            var newHeight = resY;
            var newWidth = resX;

            // The popup is activated here to show the new sprite, which is centred with 100 pixels
            // per unit.
            SharePopup.gameObject.SetActive(true);
            Sprite NewSprite = Sprite.Create(createdTexture, new Rect(0, 0, newWidth, newHeight), new Vector2(0.5f, 0.5f), 100);
            SharePopup.CaptureImage.sprite = NewSprite;
        }

        if (SharePopupWatermark)
        {
            SharePopupWatermark.SetActive(false);
        }

        yield return null;
    }

    private void PostCallback(IGraphResult result)
    {
        MenuManager.Instance.HidePleaseWait();
        // The wait indicator is hidden and the popup destroyed before the result is inspected, so
        // the popup closes on success, failure or a null result alike; the outcome is only logged.
        Destroy(SharePopup.gameObject);
        SharePopup = null;

        DebugLogger.Log("PostCallback");

        if (result == null)
        {
            LastResponse = "Null Response\n";
            Debug.Log(this.LastResponse);
            return;
        }

        if (!string.IsNullOrEmpty(result.Error))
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
        }
        else
        {
            LastResponse = "Empty Response\n";
        }

        DebugLogger.Log(Status);
        DebugLogger.Log(LastResponse);
        DebugLogger.Log(result.ToString());
    }

    /// <summary>
    /// Set while a Facebook login is pending, from PopupSharePressed until LoginCallback.
    /// </summary>
    bool isProcessing = false;

}
