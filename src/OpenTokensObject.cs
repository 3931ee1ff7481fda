/*
 * Serializable record holding the game version and a token count.
 */
using UnityEngine;

public class OpenTokensObject 
{
	[SerializeField] public string gameVersion;
	[SerializeField] public int tokenCount;
}
