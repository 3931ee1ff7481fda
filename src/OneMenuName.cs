/*
 * Renders one curved menu title, which CellMenuName shows through uvRect and renderTexture.
 */
using TMPro;
using UnityEngine;

public class OneMenuName : MonoBehaviour
{
    public Rect uvRect;
    public Texture renderTexture;

    private TextMeshPro nameText;
    private VertexAttributeModifier modifier;
    [HideInInspector]
    public bool IsActive = false;
    private Vector3 startPos;
    // Use this for initialization
    void Start()
    {
        nameText = GetComponent<TextMeshPro>();
        modifier = GetComponent<VertexAttributeModifier>();
        IsActive = false;
        startPos = gameObject.transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Text starting with '[' is treated as a localization key, so text must be non-empty because
    /// its first character is read. Curve and downward shift grow with length: 5 characters give 9
    /// and 9, and 20 characters give 35.2 for CurveScale and 28 for the shift below startPos.
    /// </summary>
    public void SetText(TMP_FontAsset font, Material mat, string text, Color fontColor, float fontSize = 260)
    {
        if (text[0] == '[')
        {
            text = LanguageTextController.Instance.Text(text);
        }

        nameText.text = text;
        nameText.color = fontColor;
        if (mat == null)
        {
            Debug.LogError("Material is null");
        }

        nameText.fontMaterial = mat;
        nameText.font = font;
        nameText.fontSize = fontSize;

        int len = text.Length;

        float offset = len + 4;
        float scale = len + 4;
        if (len > 12)
        {
            offset += (len - 12) * 1.4f;
            scale += (len - 12) * 0.5f;
        }
        modifier.CurveScale = offset;

        // The position is recomputed from startPos on each call, so repeated calls do not add up
        // the shift.
        Vector3 pos = startPos;
        pos.y -= scale;
        gameObject.transform.localPosition = pos;

        modifier.ForceCurveTextUpdate();
        modifier.ForceCurveTextUpdate();

    }
}
