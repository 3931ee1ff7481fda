/*
 * Main-menu hub, kept as a first-wins singleton. It plays the purchase and reward clips through
 * SoundManager and forwards shop, close and popup requests to its MenuManager. It also hands out
 * fresh instances of the standard top and bottom bar prefabs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuController : MonoBehaviour 
{
    public GameObject StandardTopBarPrefab;
    public MenuManager MenuManager;
    public Animator ShopMenuAnimator;
    public GameObject StandardBottomBarPrefab;
    public AudioClip PurchaseSound;
    public AudioClip RewardSound;

    public static MainMenuController Instance
    {
        get;
        private set;
    }

    void Awake()
    {
        // Have to do this instead of an Instance check because of the editor
        if(Instance != null && Instance != this)
        {
            // A later duplicate destroys its own GameObject and returns before touching Instance,
            // so the first controller stays registered.
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    public void PlayPurchaseSound()
    {
        SoundManager.Instance.PlaySound(PurchaseSound);
    }

    public void PlayRewardSound()
    {
        SoundManager.Instance.PlaySound(RewardSound);
    }

    public void OpenShopMenu()
    {
        this.MenuManager.PushMenu(ShopMenuAnimator);
    }

    public void CloseCurrentMenu()
    {
        this.MenuManager.CloseCurrent();
    }

    public void CloseCurrentPopup()
    {
        this.MenuManager.ClosePopup();
    }

    public GameObject GetStandardTopBarGameObject()
    {
        // Every call makes a new copy. The caller owns it and is responsible for parenting and
        // destroying it.
        GameObject standardBottomBarInstance = (GameObject)GameObject.Instantiate(StandardTopBarPrefab);
        return standardBottomBarInstance;
    }

    public GameObject GetStandardBottomBarGameObject()
    {
        GameObject standardBottomBarInstance = (GameObject)GameObject.Instantiate(StandardBottomBarPrefab);
        return standardBottomBarInstance;
    }

    public void PushPrefabMenu(GameObject menuPrefab)
    {

    }
}
