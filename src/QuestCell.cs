/*
 * Shows one quest row in a table view: its localized text, gem reward, progress, claim state, and
 * a timer for daily quests. UpdateFields picks the current tier from questObjectData.QuestData and
 * must run before GetQuestText, which reuses the tier index it sets. Claim presses go out through
 * claimPressedEvent. Presses on the monitored buttons are forwarded as busy flags through
 * cellButtonBusyEvent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Tacticsoft;
using Prime31;
using TMPro;
using DataModel;
using System.Collections.Generic;

public class QuestCell : TableViewCell
{
    public Action<QuestCell> claimPressedEvent;
    public Action<bool> cellButtonBusyEvent;
    public TextMeshProUGUI QuestNameBack;
    public TextMeshProUGUI QuestName;
    public TextMeshProUGUI GemReward;
    public TextMeshProUGUI CompletionText;
    public StatBar CompletionBar;
    public GameObject IncompleteObject;
    public GameObject ClaimedObject;
    public GameObject UnclaimedObject;
    public GameObject DailyTimerObject;
    public Button ClaimButton;
    public Image QuestIcon;
    private int completedIndex = 0;

    public int questRowId {get;set;}
    [HideInInspector]
    public SingleQuestObject questObject;
    [HideInInspector]
    public FullQuestItemData questObjectData;

    public List<UIButtonMonitor> buttonMonitorList;
	/// <summary>
	/// Each monitored button reports its down state through ButtonChanged, so a listener can tell
	/// when any button of this cell is held.
	/// </summary>
	void Start()
	{
        foreach(UIButtonMonitor ubm in buttonMonitorList){
            ubm.downChanged += ButtonChanged;
        }
	}

	private void ButtonChanged(bool down)
	{
        if(cellButtonBusyEvent != null)
            cellButtonBusyEvent(down);
	}

	void OnDisable()
    {
    }

    public void UpdateFields()
    {
        // Daily quests always use the first tier. Other quests use the number of tiers already
        // completed as the index.
        completedIndex = questObject.IsDaily ? 0 : questObject.CurrentCompleted;
        // Past the last tier, the index is held at the last one and the quest is marked completed
        // and claimed. With 3 tiers and CurrentCompleted 3, the index becomes 2.
        if(!questObject.IsDaily && completedIndex >= questObjectData.QuestData.Length)
        {
            completedIndex = questObjectData.QuestData.Length - 1;
            questObject.IsCompleted = true;
            questObject.IsClaimed = true;
        }
        int questCompletedAmount = questObject.Completion;
        int questTargetAmount = questObjectData.QuestData[completedIndex].Target;

        // Progress above the target is shown capped, so 12 of 10 reads "10/10".
        if(questCompletedAmount > questTargetAmount)
            questCompletedAmount = questTargetAmount;

        QuestNameBack.text = GetQuestText();
        QuestName.text = GetQuestText();

    	QuestIcon.sprite = ImageContainerManager.Instance.GetImageAsset("QuestIcons", questObjectData.Type);
        GemReward.text = questObjectData.QuestData[completedIndex].GemReward.ToString();
        CompletionText.text = questCompletedAmount.ToString() + "/" + questTargetAmount.ToString();

        // Exactly one of the incomplete, unclaimed and claimed groups is shown. The progress bar
        // is only refreshed while the quest is incomplete.
        if(questObject.IsCompleted)
        {
            if(questObject.IsClaimed)
            {
                IncompleteObject.SetActive(false);
                ClaimedObject.SetActive(true);
                UnclaimedObject.SetActive(false);
            }else{
                IncompleteObject.SetActive(false);
                ClaimedObject.SetActive(false);
                UnclaimedObject.SetActive(true);
            }
        }else{
            IncompleteObject.SetActive(true);
            ClaimedObject.SetActive(false);
            UnclaimedObject.SetActive(false);
            // Max is set before Current so the new progress is clamped against this tier's target
            // rather than the bar's previous maximum.
            CompletionBar.Max = questTargetAmount;
            CompletionBar.Current = questCompletedAmount;
        }


        if(questObject.IsDaily)
        {
            DailyTimerObject.SetActive(true);
        }else{
            DailyTimerObject.SetActive(false);
        }


    }

    public void ClaimPressed()
    {
        if(claimPressedEvent != null)
            claimPressedEvent(this);
    }
    
    private string GetQuestText()
    {
        // A Type not listed below keeps the text "unknown".
        string questText = "unknown";

        switch(questObjectData.Type)
        {
            case "CastSpells":
                questText = TextHelpers.LocalizedText("[QUEST_CAST]");
                break;
            case "CityLevel":
                questText = TextHelpers.LocalizedText("[QUEST_LEVEL_CITY]");
                break;
            case "SlayMonsters":
                questText = TextHelpers.LocalizedText("[QUEST_SLAY]");
                break;
            case "PlayGames":
                questText = TextHelpers.LocalizedText("[QUEST_PLAY_GAMES]");
                break;
            case "SummonFriends":
                questText = TextHelpers.LocalizedText("[QUEST_SUMMON]");
                break;
            case "DragonsSlayed":
                questText = TextHelpers.LocalizedText("[QUEST_DRAGONS]");
                break;
            case "GoblinTreasures":
                questText = TextHelpers.LocalizedText("[QUEST_GOBLIN_TREASURE]");
                break;
            case "SkeletonsSlayed":
                questText = TextHelpers.LocalizedText("[QUEST_SKELETONS]");
                break;
            case "WizardsSlayed":
                questText = TextHelpers.LocalizedText("[QUEST_WIZARDS]");
                break;
        }

        int amount = 0;
        int index = completedIndex;
        // Keeps the tier index in range even if this runs without the clamping done in
        // UpdateFields.
        if(index >= questObjectData.QuestData.Length)
            index = questObjectData.QuestData.Length - 1;
        amount = questObjectData.QuestData[index].Target;

       
        // The "<x>" marker in the localized text is replaced with the tier's target, so a target
        // of 25 puts "25" in its place.
        questText = questText.Replace("<x>", amount.ToString());

        return questText;
    }
}
