/*
 * Draws a menu's header name through a pooled OneMenuName taken from MenuNameManager.
 * SetDetailsName borrows an entry if none is held and points nameImage at its render texture.
 * ChangeName redraws the text on the held entry, and RemoveMenuName returns the entry to the pool.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CellMenuName : MonoBehaviour
{
    public TMP_FontAsset font;
    public Material fontMaterial;
    public Color fontColor;
    public RawImage nameImage;
    public string thisName = "[UNDEFINED]";

    private OneMenuName menuName;

    public void ChangeName(string newname)
    {
        thisName = newname;
        if (menuName != null)
        {
            menuName.SetText(font, fontMaterial, thisName, fontColor);
        }
    }

    public void RemoveMenuName()
    {
        if (menuName != null)
        {
            MenuNameManager.Instance.ReleaseOneMenuName(menuName);
            menuName = null;
        }
    }

    public void SetDetailsName()
    {
        if (menuName == null)
            menuName = MenuNameManager.Instance.GetOneMenuName();
        // When the pool has no free entry, the header is left as it was and nothing is drawn.
        if (menuName == null)
            return;

        menuName.SetText(font, fontMaterial, thisName, fontColor);
        nameImage.uvRect = menuName.uvRect;
        nameImage.texture = menuName.renderTexture;
    }


}
