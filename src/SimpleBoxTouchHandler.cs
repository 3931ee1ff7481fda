using UnityEngine;

/// <summary>
/// This attached to a scene object with a box2D attached to handle touch generation
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
public class SimpleBoxTouchHandler : MonoBehaviour
{
    // The box collider is used to handle the input
    [HideInInspector]
    public BoxCollider2D BoxCollider;

    //----------------------------------

    public delegate void BoxTouchedDelegate();

    public event BoxTouchedDelegate boxTouchUpEvent;
    public event BoxTouchedDelegate boxTouchDownEvent;

    //----------------------------------
    void Awake()
    {
        // Cached once. RequireComponent guarantees a BoxCollider2D is present.
        BoxCollider = GetComponent<BoxCollider2D>();
    }

    /// <summary>
    /// Unity sends these through the collider. OnMouseUp goes to the object that was pressed, even
    /// if the release happens elsewhere.
    /// </summary>
    void OnMouseUp()
    {
        if (boxTouchUpEvent != null)
            boxTouchUpEvent();
    }

    void OnMouseDown()
    {
        if (boxTouchDownEvent != null)
            boxTouchDownEvent();
    }
}
