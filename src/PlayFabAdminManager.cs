/*
 * A MonoBehaviour with no fields or methods, so it adds no behaviour to its GameObject.
 */
using UnityEngine;

using PlayFab;
using PlayFab.ClientModels;

public class PlayFabAdminManager : MonoBehaviour
{
}
