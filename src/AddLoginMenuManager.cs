/*
 * Shows the player's login details: Start copies the server account's email and the user info's
 * link password into two text labels once, so later changes to either value are not shown until
 * the object starts again.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using DataModel;
using TMPro;

public class AddLoginMenuManager : MonoBehaviour
{
    public TextMeshProUGUI userEmail;
    public TextMeshProUGUI userPassword;

    //----------------------------------------------------
    void Start()
    {
        userEmail.text = AccountData.Instance.ServerAccount.Email;
        userPassword.text = AccountData.Instance.UserInfo.LinkPassword;
    }

    //----------------------------------------------------
    public void AddFacebook()
    {
    }

    //----------------------------------------------------
    public void AddGoogle()
    {
    }

    //----------------------------------------------------
    public void AddPlayfab()
    {
    }
}
