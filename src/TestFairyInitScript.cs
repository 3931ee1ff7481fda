/*
 * Starts a TestFairy session with the inspector-set app token when the object starts.
 */
using TestFairyUnity;
using UnityEngine;

public class TestFairyInitScript: MonoBehaviour
{
	public string AppToken;
    
	void Start()
	{
		TestFairy.begin (AppToken);
	}
	void Update()
	{
		
	}
}
