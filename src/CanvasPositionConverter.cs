/*
 * Keeps one scene-wide instance reachable through Instance and reports the world x position of its
 * own object.
 */
using UnityEngine;

public class CanvasPositionConverter : MonoBehaviour
{
    public static CanvasPositionConverter Instance { get; private set; }

    // Use this for initialization
    void Awake()
    {
        // singleton pattern
        if (Instance != null && Instance != this)
        {
            // A second copy destroys its whole GameObject and returns, so it never replaces the
            // first instance.
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }
    void Start()
    {
    }

    public float GetRealX(GameObject sourceObject)
    {
        // Reads the x of this component's own transform and logs it before returning it.
        float posx = this.gameObject.transform.position.x;
        Debug.Log("Canvas - X: " + posx);

        return posx;
    }
}
