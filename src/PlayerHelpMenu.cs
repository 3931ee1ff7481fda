/*
 * Shows one named help entry with its localized heading, body and image, and closes on a tap.
 * Drags and touches in the first second are ignored. Closing is deferred to Update through the
 * doExit flag, which also removes the touch handler.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlayerHelpEntry
{
    public string Name;
    public string Heading;
    public string Body;
    public GameObject ImageObject;
}

public class PlayerHelpMenu : MenuScreen
{
    public TMPro.TextMeshProUGUI HeadingText;
    public TMPro.TextMeshProUGUI HeadingShadowText;
    public TMPro.TextMeshProUGUI BodyText;

    public List<PlayerHelpEntry> HelpEntries;


    PlayerHelpEntry currentEntry = null;
    /// <summary>
    /// Counts down from 1 s after Start; taps are ignored while it is above zero.
    /// </summary>
    float waitTime = 0f;
    bool doExit = false;

    // Use this for initialization
    void Start()
    {
        waitTime = 1f;
    }

    // Update is called once per frame
    void Update()
    {
        waitTime -= Time.deltaTime;

        if (doExit)
        {
            // Removing the handler does no harm when ShowHelp never added it, since removing an
            // absent delegate does nothing.
            SimpleTouchHandler.Instance.touchReleaseEvent -= Instance_touchReleaseEvent;

            MenuManager.Instance.ClosePopup();
            doExit = false;
        }
    }

    public void RemoveHelp()
    {
        doExit = true;
    }

    public void ShowHelp(string whichName)
    {
        currentEntry = null;
        for (int i = 0; i < HelpEntries.Count; i++)
        {
            // There is no break, so if names repeat the last matching entry wins; no match closes
            // the popup straight away.
            if (HelpEntries[i].Name == whichName)
            {
                currentEntry = HelpEntries[i];
            }
        }

        if (currentEntry == null)
        {
            doExit = true;
            return;
        }


        string txt = TextHelpers.LocalizedText(currentEntry.Heading);
        HeadingText.text = txt;
        HeadingShadowText.text = txt;
        BodyText.text = TextHelpers.LocalizedText(currentEntry.Body);

        currentEntry.ImageObject.SetActive(true);

        SimpleTouchHandler.Instance.touchReleaseEvent += Instance_touchReleaseEvent;

    }

    void Instance_touchReleaseEvent()
    {
        if (SimpleTouchHandler.Instance.WasDragged)
        {
            return;
        }

        if (waitTime > 0f)
        {
            return;
        }

        MenuExit();
    }

    public void MenuExit()
    {
        doExit = true;
    }
}
