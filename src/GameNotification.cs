/*
 * Fills a notification's heading and body text fields with the given strings.
 */
using UnityEngine;
using TMPro;

public class GameNotification : MonoBehaviour 
{
	public TextMeshProUGUI Heading;
	public TextMeshProUGUI Body;

	public void StartNotification( string heading, string body )
	{
		Heading.text = heading;
		Body.text = body;
	}
}
