/*
 * One story paragraph: its chapter number, text, one or two graphics, and a type that names the
 * kingdom the story moves to or marks the end of the story.
 */
using UnityEngine;

[System.Serializable]
public class HeroParagraph {

    public int Chapter;

    // the new kingdom to update the backgrounds and play music and sounds
    public ParagraphType type;

    public string paragraph;
    public GameObject graphic, graphic2;

    public enum ParagraphType
    {
        Grasslands, Desert, SnowAndIce, HauntedWoods, Lavaworld, EndStory
    }

    /// <summary>
    /// Maps the paragraph type to the world of the same name; EndStory and any unlisted value give
    /// Grasslands.
    /// </summary>
    public GameDefines.GameWorlds Kingdom()
    {
        switch (type)
        {
            case ParagraphType.Grasslands: return GameDefines.GameWorlds.Grasslands;
            case ParagraphType.Desert: return GameDefines.GameWorlds.Desert;
            case ParagraphType.SnowAndIce: return GameDefines.GameWorlds.SnowAndIce;
            case ParagraphType.HauntedWoods: return GameDefines.GameWorlds.HauntedWoods;
            case ParagraphType.Lavaworld: return GameDefines.GameWorlds.Lavaworld;
        }
        return GameDefines.GameWorlds.Grasslands;
    }
}
