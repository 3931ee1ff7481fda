using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class WordColor
{
    public string word;
    public Color32 color;
}

public class StoryTextColor : MonoBehaviour
{
    // This lists the exceptions, key words in the story that have a different colour
    public List<WordColor> WordList;
    
	// Use this for initialization
	void Awake()
    {
        foreach(WordColor wc in WordList)
        {
             // Lowercased once at load, so lookups must lowercase the story words too.
             wc.word = wc.word.ToLower();
        }
    }
}
