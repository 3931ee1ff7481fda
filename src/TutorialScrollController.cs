/*
 * Shows one tutorial scroll: StartTutorial chooses the heading and body text by row and one of
 * four scroll images by row and column count. It then listens for touch releases, and the first
 * release that is not a drag unsubscribes and raises tutorialFinishedAction.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TutorialScrollController : MonoBehaviour
{
    public event Action tutorialFinishedAction;
    public List<TextMeshProUGUI> HeadingTextObjects = null;
    public List<TextMeshProUGUI> BodyTextObjects = null;
    public List<GameObject> ScrollObjects = null;

    TextMeshProUGUI Heading = null;
    TextMeshProUGUI Body = null;

    GameObject ImageObject = null;

    
    void Start()
    {
        
    }

    /// <summary>
    /// The row must be a valid index into the heading and body lists, and a subscriber to
    /// tutorialFinishedAction must be attached before the first tap.
    /// </summary>
    public void StartTutorial(int row, int columns, string heading, string body)
    {
        Heading = HeadingTextObjects[row];
        Body = BodyTextObjects[row];
        ImageObject = GetScrollImage(row, columns);
        Heading.text = heading;
        Heading.gameObject.SetActive(true);
        Body.text = body;
        Body.gameObject.SetActive(true);
        ImageObject.SetActive(true);
        SimpleTouchHandler.Instance.touchReleaseEvent += Instance_touchReleaseEvent;
    }

    void Instance_touchReleaseEvent()
    {
        // A drag is ignored so that scrolling does not close the tutorial. The handler stays
        // subscribed until a plain tap.
        if (SimpleTouchHandler.Instance.WasDragged)
        {
            return;
        }
        SimpleTouchHandler.Instance.touchReleaseEvent -= Instance_touchReleaseEvent;
        tutorialFinishedAction();
    }

    GameObject GetScrollImage(int row, int columns)
    {
        Debug.Log("Row: " + row);

        // Rows 0 and 1 use the first pair of images and later rows use the second; more than two
        // columns picks the first image of the pair, so row 3 with 2 columns gives image 3.
        if (row < 2)
        {
            
            if (columns > 2)
            {
                return ScrollObjects[0];
            }
            return ScrollObjects[1];
        }
        else
        {
            if (columns > 2)
            {
                return ScrollObjects[2];
            }
            return ScrollObjects[3];
        }
    }
}
