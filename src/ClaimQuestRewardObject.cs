/*
 * Plain data holder with one serialized quest id string field.
 */
using UnityEngine;

public class ClaimQuestRewardObject {
    [SerializeField]
    public string questId;
}
