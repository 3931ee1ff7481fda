using UnityEngine;

/// <summary>
/// Inherits from MonoBehavior so that it can be assigned to prefabs.
/// Base class for game menus - pretty much everything in the game should be a menu.
/// Doesn't rely on Unity events, but instead has overridable functions for the menu system to call.
/// </summary>
public class MenuScreen : MonoBehaviour
{
    public bool DestructOnClose;

    public bool HasFocus { get; set; }

    public virtual void MenuIsOpening()
    {
    }

    public virtual void MenuIsClosing()
    {
    }

    public virtual void MenuIsShowing()
    {
    }

    public virtual void MenuIsHiding()
    {
    }

    public void MenuBaseCloseCurrent()
    {
        MenuManager.Instance.CloseCurrent();
    }

    public void MenuBaseCloseCurrentPopup()
    {
        MenuManager.Instance.ClosePopup();
    }

    /// <summary>
    /// The new menu is attached before it is pushed; the prefab needs an Animator on its root for
    /// the push to drive.
    /// </summary>
    public void MenuBaseOpenFromPrefab(GameObject menuObjectPrefab)
    {
        GameObject go = Instantiate(menuObjectPrefab) as GameObject;
        MenuManager.Instance.AttachNewMenu(go);
        MenuManager.Instance.PushMenu(go.GetComponent<Animator>());
    }

    /// <summary>
    /// Same as opening a menu, but shown as a popup over the current menu.
    /// </summary>
    public void MenuBaseOpenPopupFromPrefab(GameObject menuObjectPrefab)
    {
        GameObject go = Instantiate(menuObjectPrefab) as GameObject;
        MenuManager.Instance.AttachNewMenu(go);
        MenuManager.Instance.OpenPopup(go.GetComponent<Animator>());
    }
}
