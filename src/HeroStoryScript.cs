/*
 * Holds a hero's story paragraphs and switches which chapter graphic is shown, so that one graphic
 * is active at a time. A chapter's kingdom falls back to the hero's starting kingdom from
 * HeroGameResourceManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroStoryScript : MonoBehaviour {

	public List<HeroParagraph> Story;

    public int LastStoryChapter()
    {
        // Returns the highest Chapter value, or 0 for an empty story; chapters 1, 3, 2 give 3.
        int max = 0;

        foreach (HeroParagraph para in Story)
        {
            if (para.Chapter > max)
                max = para.Chapter;
        }
        return max;
    }

    public GameDefines.GameWorlds GetChapterKingdom(int chapter)
    {
        for(int i=0; i<Story.Count; i++)
        {
            // The first paragraph with a matching Chapter decides; an EndStory paragraph or no
            // match gives the starting kingdom.
            if (Story[i].Chapter == chapter)
            {
                if (Story[i].type == HeroParagraph.ParagraphType.EndStory)
                    return HeroGameResourceManager.Instance.StartingKingdom;

                return Story[i].Kingdom();
            }
        }
        return HeroGameResourceManager.Instance.StartingKingdom;
    }

    public GameObject GetGraphicForChapter(int chapter)
    {
        // Here chapter is a position in Story, not a value matched against the Chapter field.
        return Story[chapter].graphic;
    }

    public GameObject GetUpdatedGraphicForChapter(int chapter)
    {
        return Story[chapter].graphic2;
    }


    public void SetGraphicChapter(int chapter)
    {
        TurnAllGraphicsOff();
        Story[chapter].graphic.SetActive(true);
    }
   
    public void UpdateGraphicChapter(int chapter)
    {

        // Without a second graphic, whichever graphic is showing stays as it is.
        if (Story[chapter].graphic2 != null)
        {
            TurnAllGraphicsOff();
            Story[chapter].graphic2.SetActive(true);
        }
    }

    public void TurnAllGraphicsOff()
    {
        foreach (HeroParagraph para in Story)
        {
            // Every paragraph must have a first graphic; the second one is optional.
            para.graphic.SetActive(false);
            if (para.graphic2 != null)
            {
                para.graphic2.SetActive(false);
            }
        }
    }

}
