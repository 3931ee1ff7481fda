using UnityEngine;

public class SimpleRotation : MonoBehaviour {
    public float rotation;

    // Update is called once per frame
    void Update () {
        // rotation is degrees per second around z, independent of frame rate; 90 gives a quarter
        // turn each second.
        float changeY = rotation * Time.deltaTime;
        gameObject.transform.Rotate(new Vector3(0, 0, changeY));
    }
}
