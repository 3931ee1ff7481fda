/*
 * Tracks the latest text of an input field in entry and raises inputEnteredEvent only when the
 * field is submitted, not on each edit.
 */
using UnityEngine;

public class TmProTextInputHelper : MonoBehaviour 
{
    public delegate void InputEnteredDelegate(string value);
    public event InputEnteredDelegate inputEnteredEvent;

    public string entry { get; private set; }

	void Start ()
    {
        entry = string.Empty;	
	}
	
    public void OnFieldChanged(string value)
    {
        entry = value;
    }

    public void OnFieldEntered(string value)
    {
        entry = value;
        if (inputEnteredEvent != null)
        {
            inputEnteredEvent(value);
        }
    }
}
