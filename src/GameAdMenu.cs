using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GameAdMenu : MonoBehaviour
{
    #region InspectorVariables 
    public SimpleMenuAnimator MenuAnimator;
    public CellMenuName CurvedName;
    public TextMeshProUGUI CostText;
    public GameObject GemFreeButton;
    public GameObject GemCostButton;
    public GameObject GemCountContainer;
    public TextMeshProUGUI GemsText;
    public GameObject GemShopPrefab;
    #endregion

    // Menu name for Loading object
    const string _objectName = "GameAdMenu";

    System.Action<bool> returnAction;
    int Cost;

	public void ActivateMenu(System.Action<bool> retAction)
    {
        // Add to the list of menus that stops user access to the level menu
        GameStateController.Instance.AddToBusy(_objectName);

        returnAction = retAction;

        // Present the menu elements
        MenuAnimator.OpenMenu(null);
        // Registered as busy first so the level menu is blocked while this one is open.
        CurvedName.SetDetailsName();

        // Inform the controller I'm opening
        BackButtonAction backButtonAction = GetComponent<BackButtonAction>();
        if (backButtonAction != null)
            backButtonAction.Opening();
    }

    public void SetCost(uint cost)
    {
        // Cost 0 shows only the free button; any other cost hides the free button and shows cost
        // and gem count.
        Cost = (int)cost;
        CostText.text = cost.ToString();
        GemsText.text = TextHelpers.CommaSeparatedNumber(GemData.Instance.Gems);

        if(cost == 0)
        {
            GemCostButton.SetActive(false);
            GemCountContainer.SetActive(false);
        }
        else
        {
            GemFreeButton.SetActive(false);
        }
    }

    // No button hits 'Back Button'
    public void BackButtonAction()
    {
        CloseMenu(false);
    }

    // Watch Ad to refresh
    public void YesViewAdAction()
    {
        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
            return;

        CloseMenu(true);
    }

    // Yes to spend gems
    public void YesButtonAction()
    {
        // A free choice does not need a connection; a paid one does.
        if (Cost > 0 && ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
            return;

        // Too few gems opens the shop instead of closing, so the menu stays open for a retry.
        if (Cost > GemData.Instance.Gems)
            PurchaseGemsButtonAction();
        else
            CloseMenu(true);
    }

    // Just like the gems buy button from the menu
    public void PurchaseGemsButtonAction()
    {
        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
            return;

        GameObject gemShop = GameObject.Instantiate(GemShopPrefab);
        MenuManager.Instance.AttachNewMenu(gemShop);
        MenuManager.Instance.PushMenu(gemShop.GetComponent<Animator>());
    }

    private void CloseMenu(bool result)
    {
        // Inform Controller instantly
        BackButtonAction backAction = this.GetComponent<BackButtonAction>();
        if (backAction != null)
            backAction.Closing();

        // Stop blocking the game for aditional menus
        GameStateController.Instance.RemoveFromBusy(_objectName);

        // The result is reported only once the close animation ends.
        Action menuEndAction = () =>
        {
            returnAction(result);
        };

        // Present the menu elements
        MenuAnimator.CloseMenu(menuEndAction);

        CurvedName.RemoveMenuName();
    }
}
