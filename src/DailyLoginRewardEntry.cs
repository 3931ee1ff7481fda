/*
 * Draws one login-track day: its reward amount, tick and animation.
 */
using UnityEngine;

public class DailyLoginRewardEntry : MonoBehaviour
{
    public TMPro.TextMeshProUGUI RewardCount;
    public GameObject Tick;

    public void SetEntry(int reward, int day, int current)
    {
        // With current 3, days 1 to 3 are ticked and day 3 plays Pop. Days 4 to 7 play NoTick, and
        // earlier days play no animation.
        bool showTick = day <= current;

        RewardCount.text = reward.ToString();
        Tick.SetActive(showTick);

        if (day == current)
        {
            Animator an = GetComponent<Animator>();
            an.Play("Pop");
        }
        else if (current < day)
        {
            Animator an2 = GetComponent<Animator>();
            an2.Play("NoTick");
        }
    }
}
