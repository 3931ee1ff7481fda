/*
 * Writes one string into every TextMeshPro text in the list at once.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class MultiTextContainer : MonoBehaviour
{
    public List<TMP_Text> TextList;

    public void SetText(string text)
    {
        foreach (var txt in TextList)
        {
            txt.text = text;
        }
    }
}
