/*
 * Defines the data objects used for friends: a pair of unique codes sent in a server query, and a
 * friend request record with an id, timestamp, type and result.
 */
using System;
using Facebook.Unity;
using PlayFab;
using PlayFab.Json;
using PlayFab.Internal;
using UnityEngine;

public class FriendsServerQueryObject
{
    [SerializeField]
    public string myUniqueCode;
    [SerializeField]
    public string hisUniqueCode;

    /// <summary>
    /// The first code is the caller's own and the second is the other player's.
    /// </summary>
    public FriendsServerQueryObject(string myCode, string hisCode)
    {
        this.myUniqueCode = myCode;
        this.hisUniqueCode = hisCode;
    }
}
[System.Serializable]
public class FriendRequestObject
{
    public string UniqueId;
    public int TimeStamp;
    public string Type;
    public string Result;
}
