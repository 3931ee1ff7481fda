/*
 * Serializable record pairing the game version with a unique username and password.
 */
using UnityEngine;

public class UniqueUsernameObject 
{
	[SerializeField] public string gameVersion;
	[SerializeField] public string UniqueUsername;
	[SerializeField] public string UniquePassword;
}
