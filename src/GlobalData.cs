/*
 * Plain containers for the player's overall level progress and for one hero's level progress and
 * play counts. They start at level 1 with zero XP and a first XP threshold of 30 for the player
 * and 6 for a hero.
 */
using UnityEngine;

public class PlayerLevelData
{
    public int CurrentXP;
    public int Level;
    public int Bonus;
    public int PreviousXP;
    public int NextXP;

    public PlayerLevelData()
    {
        CurrentXP = 0;
        Level = 1;
        Bonus = 0;
        PreviousXP = 0;
        NextXP = 30;
    }
}

public class HeroLevelData
{
    public int CurrentXP;
    public int Level;
    public int Bonus;
    public int PreviousXP;
    public int NextXP;

    public int Games;
    public int Monsters;
    public int Dragons;
    public int QuestsCompleted;
    public int QuestProgression;
    public int PlatinumProgression;

    public HeroLevelData()
    {
        CurrentXP = 0;
        Level = 1;
        Bonus = 0;
        PreviousXP = 0;
        NextXP = 6;

        Games = 0;
        Monsters = 0;
        Dragons = 0;
        QuestsCompleted = 0;
        QuestProgression = 0;
        PlatinumProgression = 0;
    }
}
