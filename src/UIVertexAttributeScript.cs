using UnityEngine;
using TMPro;

public class UIVertexAttributeScript : MonoBehaviour
{
    private VertexAttributeModifier Modifier;
    private TMP_Text TmpText;
    private int updateCount = 0;

    void Start()
    {
        Modifier = GetComponent<VertexAttributeModifier>();
        TmpText = GetComponent<TMP_Text>();
        // The curve runs over two frames because TextMeshPro may not have rebuilt its mesh on the
        // first.
        updateCount = 2; // We want to do this for a couple of frames to make sure that TmPro has enough time to update itself before adjusting the vertices
    }

    void Update()
    {
        if (updateCount > 0)
        {
            Modifier.ForceCurveTextUpdate();
            updateCount--;
        }
    }

    /// <summary>
    /// Text set before Start has found the component is dropped.
    /// </summary>
    public void SetText(string text)
    {
        if (TmpText == null)
        {
            return;
        }
        TmpText.text = text;
        updateCount = 2; // update vertices to new text
    }
}
