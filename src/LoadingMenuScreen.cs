using UnityEngine;

/// <summary>
/// Only holds a MenuManager reference; it has no behaviour of its own.
/// </summary>
public class LoadingMenuScreen : MonoBehaviour
{
    public MenuManager menuManager;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
