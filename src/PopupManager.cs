using UnityEngine;


/// <summary>
/// Has no behaviour; both lifecycle methods are empty.
/// </summary>
public class PopupManager : MonoBehaviour
{
	// Use this for initialization
	private void Start () 
	{
	
	}

	///////////////////////////
	// Update is called once per frame
	private void Update () 
	{
	}
}
