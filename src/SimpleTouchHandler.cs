/*
 * Reads mouse button 0 every frame and raises touchDownEvent on press and touchReleaseEvent on
 * release. For the release frame it sets WasDragged by comparing the press and release points,
 * converted to world space through Camera.main.
 */
using System;
using UnityEngine;

public class SimpleTouchHandler : MonoBehaviour
{
    public static SimpleTouchHandler Instance { get; private set; }

    public event Action touchDownEvent;
    public event Action touchReleaseEvent;

    private Vector3 downPos = new Vector3();
    private Vector3 upPos = new Vector3();

    public bool WasDragged { get; private set; }

    void Awake()
    {
        // Initialise static instance
        if (Instance != null && Instance != this)
        {
            // Unlike the other singletons here, this object is not kept across scene loads.
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Cleared at the start of every frame, so WasDragged is true only during the frame of the
        // release.
        WasDragged = false;

        if (Input.GetMouseButtonDown(0))
        {
            downPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            if (touchDownEvent != null)
                touchDownEvent();
        }

	    if (Input.GetMouseButtonUp(0))
	    {
	        upPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

	        // Runs before touchReleaseEvent so that release listeners read the updated WasDragged.
	        CheckDrag();

            if (touchReleaseEvent != null)
                touchReleaseEvent();
	    }
	}

    void CheckDrag()
    {
        float xDist = Mathf.Abs(downPos.x - upPos.x);
        float yDist = Mathf.Abs(downPos.y - upPos.y);

        // The threshold is more than 10 world units on either axis. Press (0,0) and release (12,3)
        // gives true; release (6,6) gives false.
        WasDragged = (xDist > 10f || yDist > 10f);
    }
}
