/*
 * Fills a TableView with the player's friends plus one empty slot while there are fewer than ten.
 * Data-change events and MenuOpening only set doUpdate, and Update reloads the table at most once
 * per frame from that flag. Update also switches between the unregistered and registered views
 * every frame. The add, remove and leaderboard actions instantiate prefabs and hand them to
 * MenuManager only when the connection is up. The header name is claimed on showing and released
 * half a second after hiding, or on disable.
 */
using System.Collections;
using System.Collections.Generic;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Tacticsoft;
using System;
using PlayFab;
using PlayFab.Json;
using DataModel;


public class FriendsMenuManager : MenuScreen, ITableViewDataSource
{
    public TableView tableView;
    public FriendCell cellPrefab;
    public TextMeshProUGUI userFriendCode;
    public float prefabHeight = 70f;

    public GameObject UnregisteredObject;
    public GameObject RegisteredFriendInfoObject;

    // Header Stuff
    public CellMenuName curvedName;

    public GameObject AddFriendPrefab;
    public GameObject LeaderboardPrefab;
    public GameObject RemoveFriendPrefab;

    private bool doUpdate;

    // Use this for initialization
    void Start()
    {
        // Set before any reload, so the table asks this class for its row count and cells.
        tableView.dataSource = this;
        userFriendCode.text = AccountData.Instance.UserInfo.UniqueUserName;

        // Both handlers only raise the flag, so several changes in one frame cause a single
        // ReloadData.
        FriendsListData.friendsListDataChangedEvent += FriendsListChanged;
        AccountData.uniqueUsernamePasswordChangedEvent += Instance_usernamePasswordChangedEvent;
        doUpdate = true;
    }

    void Instance_usernamePasswordChangedEvent()
    {
        doUpdate = true;
    }

    void FriendsListChanged()
    {
        doUpdate = true;
    }

    // Update is called once per frame
    void Update()
    {
        // Runs every frame, so the two views follow the username state without an event.
        UpdateRegistered();

        if (doUpdate)
        {
            tableView.ReloadData();
            doUpdate = false;
        }
    }

    void MenuOpening()
    {
        UpdateRegistered();

        doUpdate = true;
        curvedName.SetDetailsName();
        userFriendCode.text = AccountData.Instance.UserInfo.UniqueUserName;
    }

    private void MenuShowing()
    {
       tableView.ReloadData();
    }

    public override void MenuIsShowing()
    {
        curvedName.SetDetailsName();
    }

    public override void MenuIsHiding()
    {
        StartCoroutine(RemoveNameCoroutine());
    }

    IEnumerator RemoveNameCoroutine()
    {
        // The name is released after half a second rather than at once, so it stays drawn for that
        // long after hiding starts.
        yield return new WaitForSeconds(0.5f);
        curvedName.RemoveMenuName();
    }

    private void OnDisable()
    {
        curvedName.RemoveMenuName();
    }

    void UpdateRegistered()
    {
        if (AccountData.Instance.HasUniqueUsername() == false)
        {
            UnregisteredObject.SetActive(true);
            RegisteredFriendInfoObject.SetActive(false);
        }
        else
        {
            UnregisteredObject.SetActive(false);
            RegisteredFriendInfoObject.SetActive(true);
        }
    }

    public void ButtonAddPressed()
    {
        // The connection must report exactly True; any other state ignores the press without
        // feedback.
        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
        {
            return;
        }
        GameObject newGo = Instantiate(AddFriendPrefab) as GameObject;
        MenuManager.Instance.AttachNewMenu(newGo);

        MenuManager.Instance.PushMenu(newGo.GetComponent<Animator>());
    }

    public void ButtonRemovePressed(GameFriendInfo friendData)
    {
        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
        {
            return;
        }
        // The popup receives the friend's data before it is attached and opened.
        GameObject newGo = Instantiate(RemoveFriendPrefab) as GameObject;
        RemoveFriendConfirmPopup confirm = newGo.GetComponent<RemoveFriendConfirmPopup>();
        confirm.SetFriendData(friendData);
        MenuManager.Instance.AttachNewMenu(newGo);
        MenuManager.Instance.OpenPopup(newGo.GetComponent<Animator>());
    }

    public int GetNumberOfRowsForTableView(TableView tableView)
    {

        // Players without a unique username get no rows at all.
        if (AccountData.Instance.HasUniqueUsername() == false)
        {
            return 0;
        }

        // Do we need a 10th Friend button
        int allowed = GameFriendsData.Instance.Friends.Count;

        // For example, 3 friends give 4 rows, the last being the empty slot, while 10 or more
        // friends give exactly the friend count.
        if (allowed < 10)
            allowed++;

        return allowed;
    }

    public float GetHeightForRowInTableView(TableView tableView, int row)
    {
        return prefabHeight;
    }

    public TableViewCell GetCellForRowInTableView(TableView tableView, int row)
    {
        // Reuses a cell the table has set aside when one is available, and otherwise instantiates
        // a new one from the prefab.
        FriendCell cell = tableView.GetReusableCell(cellPrefab.reuseIdentifier) as FriendCell;
        if (cell == null)
        {
            cell = Instantiate(cellPrefab) ;
        }

        // Is it a valid friend
        if (row < GameFriendsData.Instance.Friends.Count)
        {
            GameFriendInfo gameFriend = GameFriendsData.Instance.GetFriendByIndex(row);
            cell.UpdateNofacebook(gameFriend.DisplayName, gameFriend.HeroLevel, gameFriend.HeroName);
            cell.FriendData = gameFriend;
        }
        else
        {
            cell.UpdateNoFriend();
        }
        // Every cell, friend or empty, gets a reference to this menu.
        cell.FriendsMenu = this;
        return cell;
    }

    public void CellBeingRemovedFromTableView(TableViewCell tableView)
    {
    }

    public void LeaderboardPressed()
    {
        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
        {
            return;
        }

        GameObject newGo = Instantiate(LeaderboardPrefab) as GameObject;
        MenuManager.Instance.AttachNewMenu(newGo);

        MenuManager.Instance.PushMenu(newGo.GetComponent<Animator>());
    }
}
