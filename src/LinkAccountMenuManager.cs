/*
 * Lets an unlinked player attach an email and password to the current device account. Update
 * switches between the unregistered and registered panels every frame according to
 * AccountData.HasValidEmail. When the account is registered, it also refreshes the email and
 * link-password labels. LinkButtonPressed validates the input fields and then asks the account
 * manager to link. On success, the reply stores the email and password locally and grants a
 * reward. A countdown field controls how long the success text stays visible.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using TMPro;

public class LinkAccountMenuManager : MenuScreen
{
	public GameObject UnregisteredObject;
	public GameObject RegisteredObject;
    public TextMeshProUGUI userEmail;
    public TextMeshProUGUI userPassword;
    public TmProTextInputHelper newEmail;
    public TmProTextInputHelper newPassword;
	public CellMenuName curvedName;

    public GameObject SuccessText;

    /// <summary>
    /// Seconds left to show SuccessText. Update counts it down by Time.deltaTime and shows the text
    /// only while it is above zero.
    /// </summary>
    float successTextTime = 0f;

    //----------------------------------------------------
    void Start()
    {
        userEmail.text = AccountData.Instance.ServerAccount.Email;
        userPassword.text = AccountData.Instance.UserInfo.LinkPassword;
    }

    //----------------------------------------------------
    void Update()
    {
        // Runs every frame, so the panels follow the account state without any event subscription.
        if (AccountData.Instance.HasValidEmail())
        {
            UnregisteredObject.SetActive(false);
            RegisteredObject.SetActive(true);

            userEmail.text = AccountData.Instance.ServerAccount.Email;
            userPassword.text = AccountData.Instance.UserInfo.LinkPassword;
        }
        else
        {
            UnregisteredObject.SetActive(true);
            RegisteredObject.SetActive(false);
        }

        if (successTextTime>0f)
        {
            // The countdown can go below zero by up to one frame's delta; the visibility test
            // below treats any value of zero or less as hidden.
            successTextTime-=Time.deltaTime;
        }

        SuccessText.SetActive(successTextTime>0f);
    }

    //----------------------------------------------------
    void OnDisable()
    {
        curvedName.RemoveMenuName();
    }

    //----------------------------------------------------
	void MenuOpening()
	{
		curvedName.SetDetailsName();
	}

    //----------------------------------------------------
    public void LinkButtonPressed()
    {
        // Any connection state other than exactly True makes the button do nothing.
        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
        {
            return;
        }
        
        // Both fields must be non-empty before anything is sent; no format checking is done here.
        if (newEmail.entry==null || newEmail.entry==string.Empty)
        {
            return;
        }

        if (newPassword.entry == null || newPassword.entry == string.Empty)
        {
            return;
        }

        
        Debug.Log("Linking this device to: "+newEmail.entry);

        // Hides the please-wait overlay on both outcomes. On success it updates the login email,
        // stores the link password, refreshes both labels and grants the success reward. A failure
        // changes nothing on screen.
        System.Action<bool> response = delegate(bool result)
        {
            MenuManager.Instance.HidePleaseWait();
            if (result)
            {
                // The email is written through UpdateLoginEmail and then read back from
                // ServerAccount for the label, so the label shows whatever that method stores.
                AccountData.Instance.UpdateLoginEmail(newEmail.entry);
                AccountData.Instance.UserInfo.LinkPassword = newPassword.entry;
                userEmail.text = AccountData.Instance.ServerAccount.Email;
                userPassword.text = AccountData.Instance.UserInfo.LinkPassword;
                RewardsController.Instance.AddSuccessReward();
            }
            else
            {
            }
        };

        MenuManager.Instance.ShowPleaseWait();
        // The response delegate is the only path that hides the please-wait overlay shown just
        // before this call.
        AccountManager.Instance.LinkDeviceWithUsernamePassword(newEmail.entry,newPassword.entry,response);
    }

    //----------------------------------------------------
    public void LinkGoogleButtonPressed()
    {
    }

    //----------------------------------------------------
    public void LinkFacebookButtonPressed()
    {
    }
}
