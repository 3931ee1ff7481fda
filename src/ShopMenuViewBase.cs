/*
 * Shared base for the shop views. It spawns evenly spaced cells from a prefab under the item
 * container, sets the curved title, and shows or hides the view's container and backdrop together.
 */
using DataModel;
using UnityEngine;

public class ShopMenuViewBase : MonoBehaviour
{
    public CellMenuName titleCurvedName;
    public string nameKey;
    public GameObject ShopCellPrefab;
    public GameObject ItemContainer;
    public GameObject DetailsMenuPrefab;
    public GameObject ItemBackdrop;
    public int ItemCount = 5;
    public float ItemSpacing = -49.0f;

    protected GameObject GetNewCell(int index)
    {
        // Cells are stacked along y: with the default spacing of -49, index 3 sits at y -147.
        float itemOffset = index * ItemSpacing;

        GameObject newGameObject = Instantiate(ShopCellPrefab) as GameObject;
        newGameObject.transform.SetParent(ItemContainer.transform);
        // SetParent keeps the world transform by default, so the local scale is reset to 1 after
        // parenting.
        newGameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        newGameObject.transform.localPosition = new Vector3(0, itemOffset, 0);

        return newGameObject;
    }

    public void UpdateShopName()
    {
        titleCurvedName.thisName = nameKey;
        titleCurvedName.SetDetailsName();
        
    }

    public void DeActivateMenu()
    {
        ItemContainer.SetActive(false);
        ItemBackdrop.SetActive(false);
    }

    public void ActivateView()
    {
        ItemContainer.SetActive(true);
        ItemBackdrop.SetActive(true);
        
    }

}
