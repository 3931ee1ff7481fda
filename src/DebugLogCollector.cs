/*
 * Appends every message Unity logs, without its stack trace or type, as a new line on the Text
 * component of this GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugLogCollector : MonoBehaviour
{
  private Text debugLogLabel = null;

	// Use this for initialization
	void Start ()
  {
    Application.logMessageReceived += Application_logMessageReceived;
    debugLogLabel = GetComponent<Text>();
	}

  private void Application_logMessageReceived(string message, string stackTrace, LogType type)
  {
    if (this.debugLogLabel != null)
    {
      this.debugLogLabel.text = this.debugLogLabel.text + "\n" + message;
    }
  }
}
