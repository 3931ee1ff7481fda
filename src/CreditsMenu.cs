/*
 * Plays a timed credits sequence as a small state machine driven from Update. MenuOpening sets
 * Init. SetEntry then writes an entry's headings and body and schedules when to move on, and Wait
 * hands over to DecideNextEntryView once that time passes. A fade-out through CreditsAnimHelper
 * comes next; its callback writes the next entry and asks for the fade-in, after which waiting
 * starts again. Past the last entry the popup is closed through MenuManager.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

[System.Serializable]
public class CreditEntry
{
    public string MainHeading;
    public string SubHeading;
    public List<string> Entries;
}

public class CreditsMenu : MenuScreen
{
    /// <summary>
    /// WaitTransition idles while the fade-down runs; only the fade's callback moves the state on.
    /// </summary>
    enum CreditViewStates
    {
        None,
        Init,
        Wait,
        TransitionOut,
        WaitTransition,
        TransitionIn,
        Exit
    }

    public TextMeshProUGUI MenuHeadingText;

    public TextMeshProUGUI MainHeadingText;
    public TextMeshProUGUI SubHeadingText;
    public TextMeshProUGUI EntryBodyText;

    public float BaseEntryWait;
    public float AdditionalEntryWait;

    public string MainHeading;
    public List<CreditEntry> CreditEntries;

    /// <summary>
    /// Index of the entry to show next; SetEntry moves it past the entry it has just written.
    /// </summary>
    int currentEntry;
    float nextEntryTime;

    CreditsAnimHelper Credits;

    List<TextMeshProUGUI> ChangeList;
    CreditViewStates CurrentState;
    void Awake()
    {
        Credits = GetComponentInChildren<CreditsAnimHelper>();
        ChangeList = new List<TextMeshProUGUI>();
    }

    void MenuOpening()
    {
        CurrentState = CreditViewStates.Init;
    }
    void Update()
    {
        switch (CurrentState)
        {
            case CreditViewStates.Init: SetEntry(0); break;
            case CreditViewStates.Wait: if (Time.time > nextEntryTime) { DecideNextEntryView(); } break;
            case CreditViewStates.TransitionOut: DoTransitionOut(); CurrentState = CreditViewStates.WaitTransition; break;
            case CreditViewStates.WaitTransition:break;
            case CreditViewStates.TransitionIn:DoTransitionIn(); CurrentState = CreditViewStates.Wait; break;
            case CreditViewStates.Exit: MenuManager.Instance.ClosePopup(); break;
        }
    }

    public void DecideNextEntryView()
    {
        Debug.Log("DecideNextEntryView: " + currentEntry);
        // currentEntry already points one past the shown entry, so equality with Count means the
        // last entry is on screen.
        if (currentEntry == CreditEntries.Count)
        {
            CurrentState = CreditViewStates.Exit;
        }
        else
        {
            CurrentState = CreditViewStates.TransitionOut;
        }
    }

    public void DoTransitionOut()
    {
        ChangeList.Clear();
        CreditEntry nextEntry = CreditEntries[currentEntry];
        // Headings are compared before SetEntry overwrites them, so only a heading that will
        // change fades; the body always fades.
        if (!nextEntry.MainHeading.Equals(MainHeadingText.text))
        {
            ChangeList.Add(MainHeadingText);
        }

        if (!nextEntry.SubHeading.Equals(SubHeadingText.text))
        {
            ChangeList.Add(SubHeadingText);
        }

        ChangeList.Add(EntryBodyText);
        System.Action action = () =>
        {
            SetEntry(currentEntry);
            CurrentState = CreditViewStates.TransitionIn;
            
        };
        Credits.FadeDown(ChangeList, action);
    }

    public void DoTransitionIn()
    {
        System.Action action = () =>
        {

        };
        Credits.FadeUp(ChangeList, action);
    }

    void SetEntry(int entryIndex)
    {
        Debug.Log("SetEntry: " + entryIndex);
        currentEntry = entryIndex;
        // With BaseEntryWait 3, AdditionalEntryWait 1 and four lines, the entry stays 3 + 3×1 = 6
        // seconds; the last entry gets another 3, so 9.
        nextEntryTime = BaseEntryWait + Time.time;
        CreditEntry nextEntry = CreditEntries[currentEntry];

        SubHeadingText.text = nextEntry.SubHeading;
        MainHeadingText.text = nextEntry.MainHeading;
        List<string> entries = nextEntry.Entries;
        // Reads entries[0], so every CreditEntry needs at least one line.
        EntryBodyText.text = entries[0];
        for(int i=1;i<entries.Count;i++)
        {
            nextEntryTime += AdditionalEntryWait;
            EntryBodyText.text += "\n" + entries[i];
        }

        currentEntry++;
        if (currentEntry == CreditEntries.Count)
        {
            nextEntryTime += BaseEntryWait;
        }
        CurrentState = CreditViewStates.Wait;
    }
}
