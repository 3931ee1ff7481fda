/*
 * On Awake, adds one standard bottom bar under this object.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using SimpleJSON;

public class SubMenuBottomBarController : MonoBehaviour 
{
    GameObject bottomBar;
    
    void Awake()
    {
        if(bottomBar == null)
        {
            // Relies on MainMenuController.Instance already being set when this Awake runs.
            bottomBar = MainMenuController.Instance.GetStandardBottomBarGameObject();
            bottomBar.transform.SetParent(transform, false);
            // Made the first sibling so this object's other children draw over the bar.
            bottomBar.transform.SetAsFirstSibling();
        }
    }
}
