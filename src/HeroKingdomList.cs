/*
 * Maps hero names to their kingdom through an inspector-filled list, searched one entry at a time.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MenuKingdomData
{
    public string Name;
    public GameDefines.GameWorlds Kingdom;
}

public class HeroKingdomList : MonoBehaviour {

    public List<MenuKingdomData> HeroData;

    public GameDefines.GameWorlds GetHeroWorld(string heroName)
    {
        foreach(MenuKingdomData data in HeroData)
        {
            // The match is exact and case-sensitive. With no match, or an empty list, the result
            // is Grasslands.
            if(data.Name.Equals(heroName))
                return data.Kingdom;
        }
        return GameDefines.GameWorlds.Grasslands;
    }
}
