/*
 * Keeps an integer Value in step with a text field: SetValue writes both the number and its
 * display text, while the field callbacks only update Value.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputNumber : MonoBehaviour
{
	public Text text;

	public int Value { get; private set; }

	void Start()
	{
	}

	void Update()
	{
	}

	public void SetValue(int value)
	{
		Value = value;
		text.text = value.ToString ();
	}

	public void OnFieldChanged( string valueString )
	{
		int value;
		// Unparsable input such as "12a" or an empty string leaves the previous Value unchanged.
		if( int.TryParse(valueString, out value) )
		{
			Value = value;
		}
	}

	public void OnFieldEntered( string valueString )
	{
		int value;
		if( int.TryParse(valueString, out value) )
		{
			Value = value;
		}
	}

}
