/*
 * Standard top bar for sub-menus. It shows a title twice, on back and face text, and wires the
 * shop and back buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SubMenuTopBar : MonoBehaviour 
{
    public TextMeshProUGUI NameBackText;
    public TextMeshProUGUI NameFaceText;
    public Button ShopButton;
    public Button BackButton;

    public GameObject ShopMenuPrefab;

    public void SetName(string name)
    {
        NameBackText.text = name;
        NameFaceText.text = name;

        // Listeners are added on every call. SubMenuTopBarController calls this once for each bar
        // it creates.
        ShopButton.onClick.AddListener(ShopClick);
        BackButton.onClick.AddListener(BackClick);
    }

    
    private void ShopClick()
    {
        // Clicks are ignored while offline. Online, a new shop menu is instantiated, attached and
        // pushed.
        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
        {
            return;
        }

        GameObject newlevelMenuObj = (GameObject)GameObject.Instantiate(ShopMenuPrefab);
        MenuManager.Instance.AttachNewMenu(newlevelMenuObj);
        MenuManager.Instance.PushMenu(newlevelMenuObj.GetComponent<Animator>());
    }

    void BackClick()
    {
        // Back closes whatever menu MainMenuController's MenuManager has open.
        MainMenuController.Instance.CloseCurrentMenu();
    }

}
