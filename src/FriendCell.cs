/*
 * A friends-list table cell that shows either an empty placeholder or a friend's name, level and
 * hero icon. The button handlers forward to the FriendsMenu property, so it must be assigned
 * before the buttons are used. RemovePressed passes along whatever FriendData the cell holds.
 */
using System.Collections.Generic;
using Tacticsoft;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FriendCell : TableViewCell
{
    public GameObject NoFriendObject;
    public GameObject NonFacebookObject;
    /// <summary>
    /// These are lists so the same name or level can appear in several text objects; each one gets
    /// the same value.
    /// </summary>
    public List<TextMeshProUGUI> FriendUsernames;
    public List<TextMeshProUGUI> FriendLevels;
    public Image HeroIconImage;
    public TextMeshProUGUI TributeState;
    [HideInInspector]
    public GameFriendInfo FriendData;


    public FriendsMenuManager FriendsMenu { get; set; }




    public void UpdateNoFriend()
    {
        NoFriendObject.SetActive(true);
        NonFacebookObject.SetActive(false);
    }

    public void UpdateNofacebook(string username, int level, string heroName)
    {
        NoFriendObject.SetActive(false);
        NonFacebookObject.SetActive(true);
        SetUsername(username);
        SetLevel(level);

        var heroIconImage = ImageContainerManager.Instance.GetImageAsset("HeroIcons", heroName);
        // A hero name with no icon falls back to the "Ivee" icon rather than leaving the sprite
        // empty.
        if (heroIconImage == null)
        {
            heroIconImage = ImageContainerManager.Instance.GetImageAsset("HeroIcons", "Ivee");
        }

        HeroIconImage.sprite = heroIconImage;
    }

    public void AddFriendPressed()
    {
        FriendsMenu.ButtonAddPressed();
    }

    public void RemovePressed()
    {
        FriendsMenu.ButtonRemovePressed(FriendData);
    }

    void SetUsername(string username)
    {
        foreach (var usernameText in FriendUsernames)
        {
            usernameText.text = username;
        }
    }

    void SetLevel(int level)
    {
        foreach (var friendLevel in FriendLevels)
        {
            friendLevel.text = "Level " + level.ToString();
        }
    }

    void UpdateTributeState()
    {
        TributeState.text = "No Tribute";
    }

}
