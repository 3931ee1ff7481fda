/*
 * Keeps one scene-wide instance that finds sprites by container name. It searches the
 * ImageAssetContainer components it collects from its children in Awake.
 */
using UnityEngine;

public class ImageContainerManager : MonoBehaviour
{
    public static ImageContainerManager Instance { get; private set; }
    private ImageAssetContainer[] ImageContainerList;
    
    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(Instance);
        }
        Instance = this;

        ImageContainerList = GetComponentsInChildren<ImageAssetContainer>();
    }

    /// <summary>
    /// Returns the result from the first container whose name matches, which does the image lookup
    /// itself; returns null when no container matches.
    /// </summary>
    public Sprite GetImageAsset(string containerName, string imageName)
    {
        for (int i = 0; i < ImageContainerList.Length; i++)
        {
            if (ImageContainerList[i].ContainerName == containerName)
            {
                return ImageContainerList[i].GetImageAsset(imageName);
            }
        }
        return null;
    }
}
