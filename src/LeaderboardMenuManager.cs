/*
 * Drives a leaderboard screen through a small state machine that advances once per frame. The
 * buttons choose a board type (friends, top or around the user) or a statistic, then set the state
 * back to NewList. Entering NewList asks LeaderboardData to create the board if it has none and
 * shows a please-wait overlay. Each frame in NewList checks LeaderboardData until that statistic
 * and type are populated, then hands the entries to the list view and moves to DisplayingList,
 * which hides the overlay. The curved title is set when the menu opens or shows, and is removed on
 * disable or half a second after hiding.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardMenuManager : MenuScreen
{
    /// <summary>
    /// Initialising is the enum's default value, so the machine starts there even before
    /// MenuOpening runs and moves to NewList on the first Update.
    /// </summary>
    public enum BoardState
    {
        Initialising,
        NewList,
        DisplayingList
    }

    public CellMenuName leaderboardTitle;
    public LeaderboardList LeaderboardList;
    public GameObject FriendsBackingObject;
    public GameObject GlobalBackingObject;

    string StatisticString;
    LeaderboardData.BoardType ShowType;
    BoardState state;

    // Use this for initialization
    void Start()
    {
        StatisticString = "TotalScore";
        ShowType = LeaderboardData.BoardType.Friends;

        FriendsBackingObject.SetActive(true);
        GlobalBackingObject.SetActive(false);
    }
    
    // Update is called once per frame
    void Update()
    {
        UpdateState();
    }

    void OnDisable()
    {
        leaderboardTitle.RemoveMenuName();
    }

    public void MenuOpening()
    {
        leaderboardTitle.name = "Total Score";
        leaderboardTitle.SetDetailsName();
        SetState(BoardState.Initialising);
    }

    public override void MenuIsShowing()
    {
        leaderboardTitle.SetDetailsName();
    }

    public override void MenuIsHiding()
    {
        StartCoroutine(RemoveNameCoroutine());
    }

    IEnumerator RemoveNameCoroutine()
    {
        yield return new WaitForSeconds(0.5f);
        leaderboardTitle.RemoveMenuName();
    }

    void UpdateState()
    {
        switch(state)
        {
            case BoardState.Initialising:
                {
                    SetState(BoardState.NewList);
                }
                break;
            case BoardState.NewList:
                {
                    // This is checked every frame, and nothing changes until data for the current
                    // statistic and board type arrives, so a slow or failed fetch leaves the
                    // screen in NewList.
                    if (LeaderboardData.Instance.IsPopulated(StatisticString, ShowType))
                    {
                        List<LeaderboardEntry> list = LeaderboardData.Instance.GetLeaderboardType(StatisticString, ShowType);
                        LeaderboardList.SetList(list);
                        SetState(BoardState.DisplayingList);
                    }
                    
                }
                break;
            case BoardState.DisplayingList:
                {
                    // waiting
                }
                break;
        }
    }

    void SetState(BoardState newState)
    {
        state = newState;
        switch(state)
        {
            case BoardState.Initialising:
                {
                }
                break;
            case BoardState.NewList:
                {
                    // The overlay is shown only when a board has to be created; an existing but
                    // unpopulated board waits without it. In both cases the overlay is hidden on
                    // entering DisplayingList.
                    if (!LeaderboardData.Instance.HasLeaderboard(StatisticString))
                    {
                        LeaderboardData.Instance.CreateLeaderboard(StatisticString, LeaderboardList.ListCount);
                        MenuManager.Instance.ShowPleaseWait();
                    }
                }
                break;
            case BoardState.DisplayingList:
                {
                    MenuManager.Instance.HidePleaseWait();
                }
                break;
        }
    }

    public void ShowLeaderboard(string stat, string name)
    {
        if (LeaderboardData.Instance.HasLeaderboard(stat))
        {
        }
    }

    /// <summary>
    /// Switching the board type keeps the current statistic. Only the top and friends buttons swap
    /// the backing objects; the around-user button leaves them as they are.
    /// </summary>
    public void TopListButtonPressed()
    {
        ShowType = LeaderboardData.BoardType.Top;
        SetState(BoardState.NewList);

        FriendsBackingObject.SetActive(false);
        GlobalBackingObject.SetActive(true);
    }

    public void UserListButtonPressed()
    {
        ShowType = LeaderboardData.BoardType.AroundUser;
        SetState(BoardState.NewList);
    }

    public void FriendsListButtonPresses()
    {
        ShowType = LeaderboardData.BoardType.Friends;
        SetState(BoardState.NewList);

        FriendsBackingObject.SetActive(true);
        GlobalBackingObject.SetActive(false);
    }


    /// <summary>
    /// The three Top buttons change the statistic but keep the current board type.
    /// </summary>
    public void Top1Pressed()
    {
        StatisticString = "GamesPlayed";
        SetState(BoardState.NewList);
    }

    public void Top2Pressed()
    {
        StatisticString = "FinalScore";
        SetState(BoardState.NewList);
    }

    public void Top3Pressed()
    {
        StatisticString = "LootTotal";
        SetState(BoardState.NewList);
    }


}
