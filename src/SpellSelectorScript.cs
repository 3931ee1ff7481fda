/*
 * Marks one grid cell and plays the Animator's Pulse or Rotate state by name.
 */
using UnityEngine;

public class SpellSelectorScript : MonoBehaviour {
	
	public Animator SelectorAnimator;
	
	public GridCell Cell {get; set;}
	
	public void PlayPulse() {
		SelectorAnimator.Play("Pulse");
	}
	
	public void PlayRotate() {
		SelectorAnimator.Play("Rotate");
	}
}
