/*
 * Shakes an object by moving its local position to random offsets around where it started, picking
 * a new offset every jiggleWait seconds while jiggling is on.
 */
using UnityEngine;

public class RandomJiggleScript : MonoBehaviour {

    public float xRange;
    public float yRange;
    public float jiggleWait;

    Vector3 startPos;
    bool IsJiggling = false;
    float waitTime;
    

	// Use this for initialization
	void Start () {
        startPos = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
        if (!IsJiggling)
            return;

        waitTime -= Time.deltaTime;
        if (waitTime > 0)
            return;

        SetRandomJigglePos();
        waitTime = jiggleWait;

	}

    public void StartJiggle()
    {
        IsJiggling = true;
        SetRandomJigglePos();
        waitTime = jiggleWait;
    }

    public void StopJiggle()
    {
        IsJiggling = false;
        transform.localPosition = startPos;

    }

    /// <summary>
    /// Offsets are measured from the start position, not the current one, so they never accumulate;
    /// x stays within xRange of its start and z is unchanged.
    /// </summary>
    private void SetRandomJigglePos()
    {
        float xShift = Random.Range(-xRange, xRange);
        float yShift = Random.Range(-yRange, yRange);
        transform.localPosition = new Vector3(startPos.x + xShift, startPos.y + yShift, startPos.z);

    }
}
