/*
 * RewardsMenu keeps this component to locate and destroy the starburst object.
 */
using UnityEngine;

public class StarburstRewardScript : MonoBehaviour
{

}
