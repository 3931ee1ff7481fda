/*
 * Grabs the whole screen once into a texture and can write it out as a timestamped PNG in the
 * persistent data folder. Capture starts a coroutine that reads pixels at end of frame and sets
 * hasShot; after that, further captures are ignored and saving is allowed.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ScreenCapture : MonoBehaviour
{

    [HideInInspector]
    public Texture2D screenCap;
    [HideInInspector]
    public bool hasShot = false;

    void Start()
    {
        screenCap = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
    }

    public void Capture()
    {
        if (hasShot)
            return;
        StartCoroutine(DoCapture());
    }

    public void ShareScreenShot()
    {
        if (!hasShot)
            return;
        byte[] bytes = screenCap.EncodeToPNG();

        var dest = Path.Combine(Application.persistentDataPath, System.DateTime.Now.ToString("yyy-MM-dd-HHmmss") + ".png");
        Debug.Log("writing to: " + dest);
        File.WriteAllBytes(dest, bytes);
    }


    IEnumerator DoCapture()
    {
        yield return new WaitForEndOfFrame();
        screenCap.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenCap.Apply();
        hasShot = true;
    }
}
