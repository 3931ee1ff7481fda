/*
 * Maps key names to callbacks and runs them when the keys go down. AddKeyPressedAction appends
 * pairs, and Update polls each pair with Input.GetKeyDown every frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class KeyPressAction
{
	public string Key;
	public Action KeyAction;
}

public class InputController : MonoBehaviour {

	List<KeyPressAction> KeyActionList;

    public static InputController Instance
    {
        get;
        private set;
    }
    
    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy( gameObject ); 
            return;
        }
        Instance = this;

		KeyActionList = new List<KeyPressAction>();
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

		foreach(KeyPressAction action in KeyActionList)
		{
			// Entries are not deduplicated, so several actions on one key all run in the order
			// they were added.
			if(Input.GetKeyDown(action.Key))
			{
				action.KeyAction();
			}
		}

	}

	public void AddKeyPressedAction(string key, Action keyAction)
	{
		KeyPressAction action = new KeyPressAction();
		action.Key = key;
		action.KeyAction = keyAction;

		KeyActionList.Add(action);
	}
}
