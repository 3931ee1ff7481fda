/*
 * Plain data for one leaderboard row: rank, name, score, PlayFab id, and whether the row is the
 * player's or a friend's.
 */
using UnityEngine;

public class LeaderboardEntry
{
    public int      Position;
    public string   DisplayName;
    public int      Value;
    public string   PlayfabId;
    public bool     IsPlayer = false;
    public bool     IsFriend = false;
}
