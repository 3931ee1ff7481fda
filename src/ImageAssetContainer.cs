/*
 * Holds an inspector-filled list of named sprites and looks one up by its name string.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
[Serializable]
public class ImageAsset
{
    /// <summary>
    /// Key used by GetImageAsset; matching is exact and case-sensitive.
    /// </summary>
    public string Name;
    public Sprite SourceImage;
}

public class ImageAssetContainer : MonoBehaviour {

    public string ContainerName;
    public ImageAsset[] SpriteList;

    public Sprite GetImageAsset(string name)
    {
        // Linear scan where the first matching entry wins, so later duplicates are never returned
        // and no match gives null.
        foreach (var imageAsset in SpriteList)
        {
            if (imageAsset.Name == name)
            {
                return imageAsset.SourceImage;
            }
        }
        return null;
    }
}
