/*
 * Counts down the expiry of each active boost in turn and refreshes the text every 0.1 s. OK steps
 * to the next boost; on the last one it sets an exit flag, and the next Update closes the popup.
 */
using System;
using UnityEngine;
using DataModel;

public class BoostsActivePopup : MenuScreen
{
    public CellMenuName itemCurvedName;
    public TMPro.TextMeshProUGUI TimeLeftText;


    int currentIndex = 0;
    bool doExit = false;
    /// <summary>
    /// Seconds left until the next countdown refresh; it is reset to 0.1 each time it drops below
    /// zero.
    /// </summary>
    float doUpdate = 0f;

    // Use this for initialization
    void Start()
    {
        itemCurvedName.SetDetailsName();

        currentIndex = 0;
        doUpdate = 0.1f;
        UpdateBoostView();
    }

    // Update is called once per frame
    void Update()
    {
        doUpdate -= Time.deltaTime;
        if (doUpdate < 0f)
        {
            doUpdate = 0.1f;
            UpdateBoostView();
        }

        if (doExit)
        {
            MenuBaseCloseCurrentPopup();
            doExit = false;
        }
    }

    void OnDisable()
    {
        itemCurvedName.RemoveMenuName();
    }

    /// <summary>
    /// Picks a format by size. Under 0.01 s shows 0:00:00, more than one day shows a day count,
    /// exactly one day uses the singular word, and anything else shows H:MM:SS, so 2 h 5 m 9 s
    /// reads 2:05:09.
    /// </summary>
    void UpdateBoostView()
    {
        TimeSpan timeLeft = BoostsData.Instance.GetExpiryTimespan(currentIndex);

        if (timeLeft.TotalSeconds < 0.01)
        {
            TimeLeftText.text = "0:00:00";
        }
        else if (timeLeft.Days > 1)
        {
            string txt = timeLeft.Days.ToString() + " " + TextHelpers.LocalizedText("[DAYS]");
            TimeLeftText.text = txt;
        }
        else if (timeLeft.Days == 1)
        {
            string txt = timeLeft.Days.ToString() + " " + TextHelpers.LocalizedText("[DAY]");
            TimeLeftText.text = txt;
        }
        else
        {
            TimeLeftText.text = timeLeft.Hours.ToString() + ":" + GetNumberText(timeLeft.Minutes) + ":" + GetNumberText(timeLeft.Seconds);
        }

    }

    public void OKPressed()
    {
        // With 3 boosts, OK on index 2 gives count 3, which equals the list size, so the popup
        // exits instead of advancing.
        int count = currentIndex + 1;
        if (count == BoostsData.Instance.ActiveBoosts.Count)
        {
            doExit = true;
        }
        else
        {
            currentIndex++;
        }
    }





    /// <summary>
    /// Pads to two digits: 7 gives 07, 42 stays 42.
    /// </summary>
    string GetNumberText(int number)
    {
        string txt = string.Empty;
        if (number > 9)
        {
            txt = number.ToString();
        }
        else
        {
            txt = "0" + number.ToString();
        }
        return txt;
    }
}
