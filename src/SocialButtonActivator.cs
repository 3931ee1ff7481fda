/*
 * Shows the listed buttons only while the social platform is logged in. It rechecks when enabled
 * and on every SocialManager.LoginChangedEvent, and forwards leaderboard and achievement presses
 * to SocialManager.
 */
using UnityEngine;
using System.Collections.Generic;


//--------------------------------------------------------

public class SocialButtonActivator : MonoBehaviour
{
    public List<GameObject> socialButtons;

    //--------------------------------------------------------

    void OnEnable()
    {
        // Reads SocialManager.Instance.LoginState, so SocialManager must exist and have set its
        // controller before this component is enabled.
        CheckSocialButtons();

        SocialManager.LoginChangedEvent += CheckSocialButtons;
    }

    void OnDisable()
    {
        // The event is static, so without this the handler would keep being called on disabled or
        // destroyed objects.
        SocialManager.LoginChangedEvent -= CheckSocialButtons;
    }

    //--------------------------------------------------------

    void CheckSocialButtons()
    {
        // Pending and NotLoggedIn both hide the buttons.
        bool isLoggedIn = SocialManager.Instance.LoginState == SocialController.eLoginState.LoggedIn;
                     
        foreach (GameObject btn in socialButtons)
        {
            btn.SetActive(isLoggedIn);
        }
    }

    //--------------------------------------------------------

    public void LadderButtonPressed()
    {
        SocialManager.Instance.ShowLeaderboards();
    }

    public void AchievementsButtonPressed()
    {
        SocialManager.Instance.ShowAchievements();
    }
}
