using UnityEngine;

/// <summary>
/// Holds no state or behaviour; it can be used only as a marker component.
/// </summary>
public class BoardPieceData : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
