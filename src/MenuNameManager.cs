/*
 * Singleton pool of OneMenuName renderers. GetOneMenuName hands out the first entry not marked
 * active and flags it, or returns null when all are in use. ReleaseOneMenuName clears the flag
 * again. A second instance destroys its own GameObject in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuNameManager : MonoBehaviour
{
    public static MenuNameManager Instance { get; private set; }
    public List<OneMenuName> menuNames;

    private void Awake()
    {
        // Only one NameManager should be allowed, destroy any others
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    public OneMenuName GetOneMenuName()
    {
        for (int i = 0; i < menuNames.Count; i++)
        {
            if (menuNames[i].IsActive == false)
            {
                menuNames[i].IsActive = true;
                return menuNames[i];
            }
        }

        return null;
    }

    public void ReleaseOneMenuName(OneMenuName menu)
    {
        for (int i = 0; i < menuNames.Count; i++)
        {
            if (menu == menuNames[i])
            {
                menuNames[i].IsActive = false;
            }
        }
        menu.IsActive = false;
    }
}
