/*
 * Fills a help popup's localized title and body and places it by a cell's column and row.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class PieceHelpScript : MonoBehaviour {

    public TextMeshProUGUI TitleText;
    public TextMeshProUGUI BodyText;

    public List<GameObject> TopPointers;
    public List<GameObject> BottomPointers;

    public List<float> XOffsets;
    public List<float> YOffsets;
    public List<string> WhichPointer;

    public void SetHelpInfo(string title, string body)
    {
        TitleText.text = TextHelpers.LocalizedText(title);
        BodyText.text = TextHelpers.LocalizedText(body);
    }

    /// <summary>
    /// x indexes XOffsets and the pointer list, and y indexes YOffsets and WhichPointer. A row
    /// marked "B" shows a bottom pointer, and any other value shows a top pointer. Each list needs
    /// an entry for every column or row used.
    /// </summary>
    public void SetCelPos(int x, int y)
    {
        Vector3 tempPos = new Vector3();
        tempPos.x = XOffsets[x];
        tempPos.y = YOffsets[y];

        gameObject.transform.localPosition = tempPos;
        List<GameObject> PointerList = TopPointers;
        if (WhichPointer[y] == "B")
        {
            PointerList = BottomPointers;
        }
        PointerList[x].SetActive(true);
    }
}
