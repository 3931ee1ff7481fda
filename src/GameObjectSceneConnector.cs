/*
 * Holds public references to the rewards menu and the error menu controller for other code to
 * reach.
 */
using TMPro;
using UnityEngine;

public class GameObjectSceneConnector : MonoBehaviour
{
    public RewardsMenu RewardsMenu;
    public ErrorMenuController ErrorMenuController;

}
