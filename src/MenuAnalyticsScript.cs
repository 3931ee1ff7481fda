/*
 * Reports menu open and close events to the analytics controller, keyed by this GameObject's name.
 */
using UnityEngine;

public class MenuAnalyticsScript : MonoBehaviour
{
    public MenuAnalyticsScript()
    {
    }

    public void MenuOpening()
    {
        AnalyticsController.Instance.MenuOpened(this.gameObject.name);
    }

    public void MenuClosing()
    {
        AnalyticsController.Instance.MenuClosed(this.gameObject.name);
    }
}
