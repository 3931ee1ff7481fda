/*
 * Builds the gem shop list. Awake creates a fixed number of GemShopCell instances, and Start, plus
 * each gemShopDataChangedEvent, fills them from GemData. A buy press on a cell instantiates a
 * details menu, fills it from that cell and pushes it. OnCellClicked reuses the most recent
 * details menu and does nothing until one exists. Each Start counts one shop opening in
 * UserGameActionData.
 */
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;


public class GemShopMenuManager : MenuScreen
{
    public CellMenuName titleCurvedName;

    public GameObject GemShopCellPrefab;
    public GameObject GemItemContainer;
    public int ItemCount = 5;
    public float ItemSpacing = -49;

    // To be shown in the menus
    public GameObject GemDetailsMenuPrefab;
    private GemDetailsMenuManager detailsMenu;


    // Instances of the prefab
    private List<GemShopCell> gemShopItems = new List<GemShopCell>();

    /// <summary>
    /// Cells are stacked down from y 0 by ItemSpacing. With 5 items and a spacing of -49 they sit
    /// at 0, -49, -98, -147 and -196.
    /// </summary>
    private void Awake()
    {
        gemShopItems.Clear();
        float yPos = 0;
        for (int iItems = 0; iItems < ItemCount; iItems++)
        {
            GameObject newItem = Instantiate<GameObject>(GemShopCellPrefab);
            newItem.transform.SetParent(GemItemContainer.transform);
            newItem.transform.localScale = new Vector3(1, 1, 1);
            newItem.transform.localPosition = new Vector3(0, yPos, 0);
            yPos += ItemSpacing;

            GemShopCell cell = newItem.GetComponent<GemShopCell>();
            gemShopItems.Add(cell);

            // Each cell's buy press is routed to item_BuyPressedEvent.
            cell.BuyPressedEvent += item_BuyPressedEvent;
        }
    }

    // Use this for initialization
    void Start()
    {
        UpdateShopItems();
        GemData.Instance.gemShopDataChangedEvent +=
            Instance_gemShopDataChangedEvent;

        UserGameActionData.Instance.IncrementEntry(UserGameActionData.eActions.OpenedGemShop.ToString());
    }

    void Instance_gemShopDataChangedEvent()
    {
        UpdateShopItems();
    }

    private void OnDestroy()
    {
        // Removes the handler that Start added to GemData's event.
        GemData.Instance.gemShopDataChangedEvent -=
            Instance_gemShopDataChangedEvent;
    }

    void UpdateShopItems()
    {
        int currentItemsCount = GemData.Instance.NumGemShopItems;

        // More shop items than cells logs an error and fills only the cells that exist; for
        // example, 7 items with 5 cells shows the first 5. With fewer items, the remaining cells
        // are left untouched.
        if (GemData.Instance.NumGemShopItems > gemShopItems.Count)
        {
            Debug.LogError("There's too many items in the shop!");
            currentItemsCount = gemShopItems.Count;
        }

        for (int iGems = 0; iGems < currentItemsCount; iGems++)
        {
            gemShopItems[iGems].SetItem(GemData.Instance.GetGemShopDataAtIndex(iGems));
        }
    }

    private void OnDisable()
    {
        titleCurvedName.RemoveMenuName();
    }

    void MenuOpening()
    {
        titleCurvedName.SetDetailsName();
    }

    public override void MenuIsShowing()
    {
        titleCurvedName.SetDetailsName();
    }

    public override void MenuIsHiding()
    {
        StartCoroutine(RemoveNameCoroutine());
    }

    IEnumerator RemoveNameCoroutine()
    {
        yield return new WaitForSeconds(0.5f);
        titleCurvedName.RemoveMenuName();
    }

    void item_BuyPressedEvent(GemShopCell itemCel)
    {
        // need to open the Details Screen
        GameObject newGo = Instantiate(GemDetailsMenuPrefab) as GameObject;
        MenuManager.Instance.AttachNewMenu(newGo);
        detailsMenu = newGo.GetComponent<GemDetailsMenuManager>();
        detailsMenu.UpdateFields(itemCel.gemShopItemData, itemCel.IconImage.sprite);

        MenuManager.Instance.PushMenu(detailsMenu.GetComponent<Animator>());
    }

    public void OnCellClicked(GemShopCell newCell)
    {
        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
        {
            return;
        }

        if (detailsMenu == null)
        {
            return;
        }
        detailsMenu.UpdateFields(newCell.gemShopItemData, newCell.IconImage.sprite);
            MenuManager.Instance.PushMenu(detailsMenu.GetComponent<Animator>());
    }

    public void OnCellUnlockedClicked(GemShopCell clickedCell)
    {
        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
        {
            return;
        }
    }
}
