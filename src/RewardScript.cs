/*
 * Base for reward popups. It holds the owning RewardsMenu and pairs BackButtonAction.Opening on
 * Start with Closing on destroy, taking the component from this object if none is assigned.
 */
using UnityEngine;

public class RewardScript : MonoBehaviour
{
    [HideInInspector]
    public RewardsMenu Rewards;
    public BackButtonAction BackAction;


    private void Start()
    {
        if (BackAction == null)
        {
            BackAction = GetComponent<BackButtonAction>();
        }
        BackAction.Opening();
    }

    private void OnDestroy()
    {
        BackAction.Closing();
    }

    public void RewardBackButtonPressed()
    {
        if (Rewards != null)
        {
            Rewards.BackPressed();
        }
    }

    public void ShowRewardBase(RewardsMenu rewards)
    {
        Rewards = rewards;
    }

}
