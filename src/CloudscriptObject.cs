/*
 * A serializable holder that groups four string fields into one object.
 */
using System;
using UnityEngine;


[Serializable]
public class CloudscriptObject
{
	public string AppArgs;
	public string SessionKey;
	public string DeviceId;
	public string UniqueName;

}
