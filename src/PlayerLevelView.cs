/*
 * Shows the player's level, experience progress and display name, fills them in at Start and
 * refreshes them from two events. Start subscribes to the hero level event and to AccountData's
 * static name event, and OnDestroy removes both so that a destroyed view is not called back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlayerLevelView : MonoBehaviour
{
    public TextMeshProUGUI PlayerLevelText;
    public StatBar ExperienceBar;
    public TextMeshProUGUI PlayerDisplayNameBackText;
    public TextMeshProUGUI PlayerDisplayNameText;
        
    // Use this for initialization
    void Start()
    {
        UpdatePlayerLevelText();
        UpdateExperienceBar();

        PlayerDisplayNameBackText.text = AccountData.Instance.UserInfo.DisplayName;
        PlayerDisplayNameText.text = AccountData.Instance.UserInfo.DisplayName;

        HeroData.Instance.heroLevelDataChangedEvent += new Action(Instance_heroLevelDataChangedEvent);
        AccountData.userDisplayNameChanged += new Action(Instance_displayNameChangedEvent);
    }

    void OnDestroy()
    {
        // Removing a newly built delegate works because delegates compare equal by target and
        // method.
        HeroData.Instance.heroLevelDataChangedEvent -= new Action(Instance_heroLevelDataChangedEvent);
        AccountData.userDisplayNameChanged -= new Action(Instance_displayNameChangedEvent);
    }

    void Instance_displayNameChangedEvent()
    {
        PlayerDisplayNameBackText.text = AccountData.Instance.UserInfo.DisplayName;
        PlayerDisplayNameText.text = AccountData.Instance.UserInfo.DisplayName;
    }

    void Instance_heroLevelDataChangedEvent()
    {
        UpdatePlayerLevelText();
        UpdateExperienceBar();
    }

    void UpdatePlayerLevelText()
    {
        // Either display field may be unset, in which case its updater does nothing.
        if (PlayerLevelText == null)
        {
            return;
        }

        PlayerLevelText.text = HeroData.Instance.LevelData.Level.ToString();
    }

    void UpdateExperienceBar()
    {
        if (ExperienceBar == null)
        {
            return;
        }

        // The bar measures progress within the current level: with previous 100, next 250 and
        // current 175 XP, Max is 150 and Current is 75.
        ExperienceBar.Max = HeroData.Instance.LevelData.NextXP - HeroData.Instance.LevelData.PreviousXP;
        ExperienceBar.Current = HeroData.Instance.LevelData.CurrentXP - HeroData.Instance.LevelData.PreviousXP;
    }    
}
