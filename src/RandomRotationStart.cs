/*
 * Gives the object a random starting z rotation of 0 to 179 degrees.
 */
using UnityEngine;

public class RandomRotationStart : MonoBehaviour {

	// Use this for initialization
	void Start () {
        int zAxis = Random.Range(0, 180);
        gameObject.transform.localRotation = Quaternion.Euler(0, 0, zAxis);
	}
}
