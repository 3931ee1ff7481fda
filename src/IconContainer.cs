/*
 * Sets the sprite on one Image in ImageList; an index at or past its end is ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconContainer : MonoBehaviour 
{
    public Image[] ImageList;

    public void SetSprite(int index, Sprite sprite)
    {
        if (ImageList.Length > index)
        {
            ImageList[index].sprite = sprite;
        }
    }

}
