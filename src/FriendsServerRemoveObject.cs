/*
 * Serializable payload naming both players' unique codes and the other player's account id.
 */
using System;
using PlayFab.Json;

[Serializable]
public class FriendsServerRemoveObject
{
    public string myUniqueCode;
    public string hisUniqueCode;
    public string hisAccountId;
}
