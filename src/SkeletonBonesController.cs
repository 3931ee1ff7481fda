/*
 * Holds a finish flag that Finished sets, for other code to read.
 */
using UnityEngine;

public class SkeletonBonesController : MonoBehaviour {
	public bool IsFinished { get; set;}
	
	public void Finished() {
		IsFinished = true;
	}
}
