/*
 * Two-state toggle that shows ActiveObject or InactiveObject to match ActiveState. Start sets it
 * inactive. Each mouse release flips the state and raises activeStatusChangedEvent with this
 * controller if any handler is subscribed.
 */
using UnityEngine;

public class SingleActionController : MonoBehaviour {
	public delegate void ActiveStatusChangedDelegate(SingleActionController controller);
	public event ActiveStatusChangedDelegate activeStatusChangedEvent;
	
	public GameObject ActiveObject;
	public GameObject InactiveObject;

	public bool ActiveState {get; set;}

	// Use this for initialization
	void Start () {
		SetState(false);
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnMouseUp ()
	{
		SetState(!ActiveState);
		if (activeStatusChangedEvent != null) {
			activeStatusChangedEvent(this);
			}
	}

	public void SetState(bool state) {
		ActiveState = state;
		ActiveObject.SetActive(ActiveState);
		InactiveObject.SetActive(!ActiveState);
		}
}
