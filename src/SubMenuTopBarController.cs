/*
 * Gives a sub-menu a localized top bar for as long as it is enabled: OnEnable builds one from
 * MainMenuController's prefab, and OnDisable destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SubMenuTopBarController : MonoBehaviour 
{
    GameObject topBar;
    
    public string Name = "Blank";
    
    void Start()
    {
    
    }
    
    void OnEnable () 
    {
        if(topBar == null)
        {
            topBar = MainMenuController.Instance.GetStandardTopBarGameObject();
            topBar.transform.SetParent(transform, false);
            SubMenuTopBar subMenuTopBar = topBar.GetComponent<SubMenuTopBar>();
            // Name is a text key, looked up through LanguageTextController for the shown title.
            string title = LanguageTextController.Instance.Text(Name);
            subMenuTopBar.SetName(title);
        }
    }
    
    void OnDisable()
    {
        if(topBar != null)
        {
            Destroy(topBar);
            // Cleared so the next OnEnable builds a fresh bar.
            topBar = null;
        }
    }
}
