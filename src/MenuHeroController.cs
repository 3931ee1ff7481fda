/*
 * Holds a per-hero table of name, home world and animator for a menu sprite. SetHero swaps the
 * animator to match a name, and GetHeroWorld looks up a hero's world. The sprite starts hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One inspector row linking a hero name to its world and animator controller.
/// </summary>
[Serializable]
public class MenuHeroData
{
    public string Name;
    public GameDefines.GameWorlds Kingdom;
    public RuntimeAnimatorController HeroAnimator;
}

public class MenuHeroController : MonoBehaviour
{
    public List<MenuHeroData> HeroData;
    private SpriteRenderer HeroRenderer;

    // Use this for initialization
    void Start()
    {
        this.HeroRenderer = this.GetComponent<SpriteRenderer>();
        // Starts hidden; nothing here turns it back on.
        this.HeroRenderer.enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void BringHeroOn()
    {

    }

    public void MoveHeroOff()
    {

    }

    public GameDefines.GameWorlds GetHeroWorld(string heroName)
    {
        // First match by exact name wins.
        foreach (MenuHeroData mhd in this.HeroData)
        {
            if (mhd.Name.Equals(heroName))
            {
                return mhd.Kingdom;
            }
        }

        // Unknown names fall back to Grasslands.
        return GameDefines.GameWorlds.Grasslands;
    }

    public void SetHero(string heroName)
    {
        Animator anim = this.GetComponent<Animator>();
        foreach (MenuHeroData mhd in this.HeroData)
        {
            // An unknown name leaves the current animator controller in place.
            if (mhd.Name.Equals(heroName))
            {
                anim.runtimeAnimatorController = mhd.HeroAnimator;
            }
        }
    }
}
