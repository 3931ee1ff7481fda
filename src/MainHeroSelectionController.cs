/*
 * Runs the main-menu hero carousel: five entries are laid out in fixed slots, and the selected
 * hero sits in the middle one. Drags and taps on the entries rotate the HeroEntries list, step
 * CurrentHeroIndex around the hero list with wrap-around, and then renumber, re-image and re-stack
 * the entries. SetCurrentHero then sets the price, purchase, play, coming-soon and unlock-level
 * widgets for the chosen hero. Purchases either open a real-money menu or buy with gems through
 * AccountManager. The hero-data-changed handler is added when the menu opens or shows and removed
 * when it closes, hides or starts a game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class MainHeroSelectionController : MonoBehaviour
{
	/// <summary>
	/// Kept in slot order: the list is rotated in place, so list index i always matches slot i in
	/// EntryPositions and EntryScales.
	/// </summary>
	public List<MainHeroSelectionItem> HeroEntries;

    public MainHeroPanelController HeroPanel;
    public TextMeshProUGUI UnlockCost;
    public TextMeshProUGUI CostRealCost;
    public GameObject PurchaseButton;
    public GameObject PurchaseRMButton;
    public GameObject PlayButton;
    public GameObject AdvancedPlayButtons;
    public GameObject AvailableAtObject;
    public GameObject ComingSoonObject;
    public TextMeshProUGUI AvailableText;

    public AudioClip PurchaseSound;
    public AudioClip PlaySound;

    public TextLocalizerTMPro PurchaseLocalizer;
    public TextLocalizerTMPro PlayLocalizer;

    public GameObject BundleCurrencyObject;
    public TextMeshProUGUI GemsBonusText;

    public GameObject HeroPurchasePrefab;

    /// <summary>
    /// Effects are matched to the middle entry's hero by the name field of each element.
    /// </summary>
    public List<HeroSelectionEffectPrefab> EffectsPrefabs;
    /// <summary>
    /// The effect spawned under the middle entry; it is destroyed before a new one is added.
    /// </summary>
    private GameObject CurrentEffect;

    /// <summary>
    /// Set from outside this class; UpdateHeroDetailsData only pushes data into it while it is not
    /// null.
    /// </summary>
    [HideInInspector] public HeroDetailsMenuManager HeroDetailsMenu;

    private Canvas MainCanvas;

    /// <summary>
    /// Slot layout captured once in Awake from the inspector order of HeroEntries, and never
    /// changed after that.
    /// </summary>
    private List<Vector3> EntryPositions = new List<Vector3>();
    private List<Vector3> EntryScales = new List<Vector3>();
    /// <summary>
    /// Five entries with the middle at slot 2, which gives view ids -2..2.
    /// </summary>
    private int EntryCount = 5;
    private int EntryMid = 2;
    /// <summary>
    /// Index into HeroData's hero list of the hero shown in the middle slot.
    /// </summary>
    private int CurrentHeroIndex;
    /// <summary>
    /// May be null; SetCurrentHero treats null as "nothing to buy, just play".
    /// </summary>
    private DataModel.HeroDataModel CurrentHeroData;

    /// <summary>
    /// Acts as a drag lock: it is non-null from a granted drag until release or a tap.
    /// </summary>
    private MainHeroSelectionItem DraggingEntry;
    /// <summary>
    /// Accumulated drag in canvas units; negative means leftward. It is reset only when a new drag
    /// is granted.
    /// </summary>
    private float DragDistance;

    void Awake()
    {
        this.CurrentHeroIndex = 0;
        // This must run before any rotation, while list order still equals the scene layout.
        foreach (MainHeroSelectionItem entry in this.HeroEntries)
        {
            Vector3 pos = entry.transform.localPosition;
            Vector3 scale = entry.transform.localScale;
            this.EntryPositions.Add(pos);
            this.EntryScales.Add(scale);
        }

        HeroDetailsMenu = null;    
    }

	void Start()
	{
        this.MainCanvas = MenuManager.Instance.MainCanvas;

        this.CurrentHeroIndex = 0;

        // When connected, the panel first shows Ivee as a default and is then overwritten below if
        // any heroes are loaded.
        if (ConnectionManager.Instance.IsConnected == ConnectionManager.eConnection.True)
        {
            this.HeroPanel.SetHero("Ivee");
        }

        if (HeroData.Instance.NumHeroes > 0)
        {
            this.CurrentHeroIndex = HeroData.Instance.HeroDataIndexFromName(HeroData.Instance.CurrentHeroName);
            this.SetCurrentHero(HeroData.Instance.HeroDataAtIndex(this.CurrentHeroIndex));
        }

        // Ids must be assigned before images, because UpdateHeroImages finds the middle entry by
        // view id 0.
        this.UpdateHeroIndexes();
        this.UpdateHeroImages();
    }

    public void LanguageChanged()
    {
        this.PurchaseLocalizer.UpdateText();
        this.PlayLocalizer.UpdateText();

        // This mirrors the "unlocks at level" branch of SetCurrentHero, so only that case needs
        // its text rebuilt in the new language.
        if (this.CurrentHeroData != null && ((this.CurrentHeroData.available == false) && (this.CurrentHeroData.comingSoon == false)))
        {
            string text=TextHelpers.LocalizedText("[UNLOCKS_AT]");
            text=text.Replace("<x>", this.CurrentHeroData.availableLevel.ToString());
            text=text.Replace("<X>", this.CurrentHeroData.availableLevel.ToString());
            this.AvailableText.text = text;
        }

        this.HeroPanel.LanguageChanged();
    }

    public void MainMenuOpening()
    {
        // Each += here must be matched by a -= in MainMenuClosing, MainMenuIsHiding or StartGame,
        // otherwise the handler runs once per subscription.
        HeroData.Instance.heroDataChangedEvent += this.Instance_heroDataChangedEvent;
        this.SetCurrentHero(HeroData.Instance.HeroDataAtIndex(this.CurrentHeroIndex));
		this.UpdateHeroIndexes();
		this.UpdateHeroImages();
		this.HeroPanel.MainMenuOpening();
	}

    // This will fire if the hero data is updated, this should only
    // ever be from a purchase
    void Instance_heroDataChangedEvent ()
    {
        this.SetCurrentHero(HeroData.Instance.HeroDataAtIndex(this.CurrentHeroIndex));
        this.UpdateHeroIndexes();
        this.UpdateHeroImages();
        // Reported on every change event, not only when the hero list actually grew.
        Achievements.Instance.HeroPurchased();
    }

    public void PlayPressed()
    {
        if (this.CurrentHeroData != null)
        {
            // The choice is saved to HeroData and to the account before starting; with no hero
            // selected, the game starts with whatever hero HeroData already holds.
            HeroData.Instance.SetCurrentHero(this.CurrentHeroData.itemName);
            HeroData.Instance.PlatinumGame = false;
            AccountUserData.Instance.ChangeCurrentHeroName(this.CurrentHeroData.itemName);
        }

        this.StartGame();
    }

    public void AdvancedPlayPressed()
    {
        if (this.CurrentHeroData != null)
        {
            HeroData.Instance.SetCurrentHero(this.CurrentHeroData.itemName);
            // The only difference from PlayPressed is this flag.
            HeroData.Instance.PlatinumGame = true;
            AccountUserData.Instance.ChangeCurrentHeroName(this.CurrentHeroData.itemName);
        }

        this.StartGame();
    }

    private void StartGame()
    {
        Debug.Log("Playing as: " + HeroData.Instance.CurrentHeroName);

        // Unsubscribes before the ban check, so a banned account returns with the handler already
        // removed.
        HeroData.Instance.heroDataChangedEvent -= this.Instance_heroDataChangedEvent;

        if (AccountData.Instance.IsBanned())
        {
            return;
        }

        // Starting a game withdraws the starter offer, both locally and on the account data.
        StarterOfferData.Available = false;
        AccountData.Instance.StarterOfferAvailable = false;

        SoundManager.Instance.PlaySound(this.PlaySound);
        GameController.Instance.GameType = GameController.GamePlayType.Normal;
        // Normal is the default; without a live connection the game type drops to Offline.
        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
        {
            GameController.Instance.GameType = GameController.GamePlayType.Offline;
        }

        GameSceneManager.Instance.ChangeScene(SceneList.Scenes.BuilderGame, 0.5f);
       
        AnalyticsController.Instance.HeroGameStarted(HeroData.Instance.CurrentHeroName);
        UserGameActionData.Instance.SaveActions();
    }


    public void MainMenuClosing()
    {
        // Detaches the hero-data handler added by MainMenuOpening or MainMenuIsShowing.
        HeroData.Instance.heroDataChangedEvent -= this.Instance_heroDataChangedEvent;
        this.HeroPanel.MainMenuClosing();
    }

    public void MainMenuIsHiding()
    {
        // Same detach as MainMenuClosing, passed on to the panel's hiding step.
        HeroData.Instance.heroDataChangedEvent -= this.Instance_heroDataChangedEvent;

        this.HeroPanel.MainMenuIsHiding();
    }

    public void MainMenuIsShowing()
    {
        // Same steps as MainMenuOpening, paired with MainMenuIsHiding.
        HeroData.Instance.heroDataChangedEvent += this.Instance_heroDataChangedEvent;
        this.SetCurrentHero(HeroData.Instance.HeroDataAtIndex(this.CurrentHeroIndex));
        this.UpdateHeroIndexes();
        this.UpdateHeroImages();
        this.HeroPanel.MainMenuIsShowing();
    }

    // Give each item the right hero name/image
    private void UpdateHeroImages()
    {
        // With no hero data, only the middle slot shows Ivee and the others are blanked with
        // "none".
        if (HeroData.Instance.NumHeroes == 0)
        {
            for (int i = 0;i < this.HeroEntries.Count;i++)
            {
                if (i == this.EntryMid)
                {
                    this.HeroEntries[i].SetHero("Ivee");
                }
                else
                {
                    this.HeroEntries[i].SetHero("none");
                }
            }

            this.HeroPanel.SetHero("Ivee");
        }
        else
        {
            // The leftmost entry shows the hero two before the current one. For example, with 6
            // heroes and current index 0, the entries show 4, 5, 0, 1, 2.
            int testIndex = this.CurrentHeroIndex - this.EntryMid;
            foreach (MainHeroSelectionItem se in this.HeroEntries)
            {
                int sourceIndex = this.GetHeroSourceIndex(testIndex);
                DataModel.HeroDataModel d = HeroData.Instance.HeroDataAtIndex(sourceIndex);
                se.SetHero(d.itemName);

                testIndex++;
            }
        }

        // This needs UpdateHeroIndexes to have run since the last rotation, or it may find the
        // wrong entry or null.
        MainHeroSelectionItem midObject = this.GetAtViewIndex(0);
        this.AddHeroEffect(midObject.gameObject, midObject.HeroName);
    }

    // Update all the indexes
    private void UpdateHeroIndexes()
    {
        // List order gives view ids -2, -1, 0, 1, 2, so id 0 is always the entry in the middle
        // slot.
        int testIndex = -this.EntryMid;
        foreach (MainHeroSelectionItem se in this.HeroEntries)
        {
            se.SetEntryId(testIndex);
            testIndex++;
        }
    }

    private void UpdatePriority()
    {
        // Each call moves an entry to the front of the draw order, so the middle entry ends on top
        // and its neighbours sit just beneath it.
        this.GetAtViewIndex(1).transform.SetAsLastSibling();
        this.GetAtViewIndex(-1).transform.SetAsLastSibling();
        this.GetAtViewIndex(0).transform.SetAsLastSibling();
    }

    // Find the item that has the specified id
    private MainHeroSelectionItem GetAtViewIndex(int index)
    {
        // Returns null if no entry carries the id.
        foreach (MainHeroSelectionItem se in this.HeroEntries)
        {
            if (se.EntryId == index)
            {
                return se;
            }
        }
        return null;
    }


    public bool CanSelectionBeDragged(MainHeroSelectionItem item,float x)
    {
        // Only one entry may drive a drag at a time.
        if (DraggingEntry != null)
        {
            return(false);
        }

        // Only the middle entry and its two neighbours can start a drag.
        if ((item.EntryId < -1) || (item.EntryId > 1))
        {
            return(false);
        }

        // With fewer than two heroes there is nothing to rotate to.
        if (HeroData.Instance.NumHeroes < 2)
        {
            return(false);
        }

        // Claims the lock and starts a fresh distance for this drag.
        DragDistance = 0;
        DraggingEntry = item;
        return(true);
    }

    public void SelectionDragged(MainHeroSelectionItem item,float x)
    {
        // Dividing by the canvas scale turns screen-pixel deltas into the canvas-local units the
        // slot positions use.
        DragDistance += x / this.MainCanvas.transform.localScale.x;

        // Only the sign of the total drag picks the direction, so dragging back past the start
        // switches the layout mirror.
        if (DragDistance < 0)
        {
            UpdateSelectionsForDragLeft(-DragDistance);
        }
        else
        {
            UpdateSelectionsForDragRight(DragDistance);
        }
    }

    private void UpdateSelectionsForDragLeft(float distance)
    {
        // Progress is measured as a fraction of one slot gap; 1.0 means the carousel has moved one
        // full step.
        float percent = DragPercent(distance);

        if (percent >= 1.0f)
        {
            // Left drag: the leftmost entry wraps around to the right end, and the next hero
            // becomes current.
            MainHeroSelectionItem progressThis = this.HeroEntries[0]; 
            this.HeroEntries.RemoveAt(0);
            this.HeroEntries.Add(progressThis);

            this.CurrentHeroIndex = this.GetHeroSourceIndex(this.CurrentHeroIndex+1);
            this.UpdateHeroIndexes();
            this.UpdateHeroImages();
            this.UpdatePriority();

            this.SetCurrentHero(HeroData.Instance.HeroDataAtIndex(this.CurrentHeroIndex));

            // DragDistance is negative here, so adding one gap pulls it back toward zero. For
            // example, with a gap of 200, a drag of -250 becomes -50 and the progress becomes
            // 0.25. At most one step is taken per call.
            DragDistance += this.GetDragCompareDistance();
            percent = DragPercent(Mathf.Abs(DragDistance));
        }
        // The list's first entry is parked at the far-right slot instead of sliding further left.
        this.HeroEntries[0].SnapToPosition(this.EntryPositions[this.HeroEntries.Count - 1], this.EntryScales[this.HeroEntries.Count - 1]);
        for (int i = 1;i < this.HeroEntries.Count;i++)
        {
            int copyFromIndex = i - 1;

            // Each other entry moves from its own slot toward the slot on its left by the drag
            // fraction.
            this.HeroEntries[i].SetDraggedPosition(this.EntryPositions[i], this.EntryPositions[copyFromIndex], percent);
            this.HeroEntries[i].SetDraggedScale(this.EntryScales[i], this.EntryScales[copyFromIndex], percent);
        }
    }

    private void UpdateSelectionsForDragRight(float distance)
    {
        float percent = DragPercent(distance);
        // Right drag mirrors the left case: the last entry wraps to the front, and the others
        // slide toward the slot on their right.
        int progressPos = this.HeroEntries.Count - 1;

        if (percent >= 1.0f)
        {
            MainHeroSelectionItem progressThis = this.HeroEntries[progressPos]; 
            this.HeroEntries.RemoveAt(progressPos);
            this.HeroEntries.Insert(0, progressThis);

            this.CurrentHeroIndex = this.GetHeroSourceIndex(this.CurrentHeroIndex-1);
            this.UpdateHeroIndexes();
            this.UpdateHeroImages();
            this.UpdatePriority();
            
            this.SetCurrentHero(HeroData.Instance.HeroDataAtIndex(this.CurrentHeroIndex));

            // DragDistance is positive here, so subtracting one gap pulls it back toward zero.
            DragDistance -= this.GetDragCompareDistance();
            percent = DragPercent(Mathf.Abs(DragDistance));
        }
        this.HeroEntries[progressPos].SnapToPosition(this.EntryPositions[0], this.EntryScales[0]);
        for (int i = 0;i < (this.HeroEntries.Count-1);i++)
        {
            int otherIndex = i + 1;

            this.HeroEntries[i].SetDraggedPosition(this.EntryPositions[i], this.EntryPositions[otherIndex], percent);
            this.HeroEntries[i].SetDraggedScale(this.EntryScales[i], this.EntryScales[otherIndex], percent);
        }
    }

    private float GetDragCompareDistance()
    {
        // The x gap between the middle slot and the slot to its left. For example, slot 1 at
        // x=-200 and slot 2 at x=0 gives 200.
        return(this.EntryPositions[this.EntryMid].x - this.EntryPositions[this.EntryMid-1].x);
    }

    private float DragPercent(float distance)
    {
        return (distance / this.GetDragCompareDistance());
    }

    public void DragWasReleased(MainHeroSelectionItem item)
    {
        // Unlike the drag-step path, this clears the lock for any entry, not only the one that
        // started the drag.
        DraggingEntry = null; // Release the lock

        // Progress is capped at 0.95 so the settle time (1-percent)*0.4 below stays above zero.
        float percent = DragPercent(Mathf.Abs(DragDistance));
        if (percent >= 1.0f)
        {
            percent = 0.95f;
        }

        // Under 40% of a gap, the drag snaps back: slot -1 matches no entry, so every entry tweens
        // home. For example, percent 0.25 gives a 0.1 s tween.
        if (percent < 0.4f)
        {
            this.MoveImagesFromPressed(-1,percent*0.4f);
            return;
        }

        // Otherwise the drag commits one more step in its direction, like a tap on a neighbour.
        int endPos = this.EntryCount - 1;
        if (DragDistance < 0)
        {
            MainHeroSelectionItem progressThis = this.HeroEntries[0]; 
            this.HeroEntries.RemoveAt(0);
            this.HeroEntries.Add(progressThis);

            this.CurrentHeroIndex = this.GetHeroSourceIndex(this.CurrentHeroIndex+1);
            this.UpdateHeroIndexes();
            // The wrapped entry jumps straight to its new end slot, and the rest tween over the
            // remaining share of 0.4 s. For example, percent 0.7 gives 0.12 s.
            this.MoveImagesFromPressed(endPos,(1.0f-percent)*0.4f);
        }
        else
        {
            MainHeroSelectionItem progressThis = this.HeroEntries[endPos]; 
            this.HeroEntries.RemoveAt(endPos);
            this.HeroEntries.Insert(0,progressThis);

            this.CurrentHeroIndex = this.GetHeroSourceIndex(this.CurrentHeroIndex-1);
            this.UpdateHeroIndexes();
            this.MoveImagesFromPressed(0,(1.0f-percent)*0.4f);
        }

        this.UpdateHeroImages();
        this.UpdatePriority();

        this.SetCurrentHero(HeroData.Instance.HeroDataAtIndex(this.CurrentHeroIndex));
    }

    // This is called when one of the heroes that isn't in the middle has been pressed
    public void SelectionWasPressed(MainHeroSelectionItem item)
    {
        // A tap also clears any drag lock.
        DraggingEntry = null; // Release the lock

        int endPos = this.EntryCount - 1;

        // Taps on the middle or outer entries are ignored; only the direct neighbours change the
        // selection.
        if ((item.EntryId != -1) && (item.EntryId != 1))
        {
            return;
        }

        // Tapping the right neighbour advances one hero, the same as a committed left drag.
        if (item.EntryId == 1)
        {
            MainHeroSelectionItem progressThis = this.HeroEntries[0]; 
            this.HeroEntries.RemoveAt(0);
            this.HeroEntries.Add(progressThis);

            this.CurrentHeroIndex = this.GetHeroSourceIndex(this.CurrentHeroIndex+1);
            this.UpdateHeroIndexes();
            // After rotation, the entry that wrapped is at the last slot, so it jumps there
            // instead of flying across the carousel.
            this.MoveImagesFromPressed(endPos,0.4f);
        }
        else if (item.EntryId == -1)
        {
            // Tapping the left neighbour steps back one hero, and the wrapped entry lands in slot
            // 0.
            MainHeroSelectionItem progressThis = this.HeroEntries[endPos]; 
            this.HeroEntries.RemoveAt(endPos);
            this.HeroEntries.Insert(0,progressThis);

            this.CurrentHeroIndex = this.GetHeroSourceIndex(this.CurrentHeroIndex-1);
            this.UpdateHeroIndexes();
            this.MoveImagesFromPressed(0,0.4f);
        }

        this.UpdateHeroImages();
        this.UpdatePriority();

        this.SetCurrentHero(HeroData.Instance.HeroDataAtIndex(this.CurrentHeroIndex));
    }

    /// <summary>
    /// Puts each entry in the slot matching its list index; whichSnap jumps instantly, the rest
    /// tween over time seconds, and -1 snaps none.
    /// </summary>
    private void MoveImagesFromPressed(int whichSnap,float time)
    {
        int arrayIndex = 0;
        foreach (MainHeroSelectionItem se in this.HeroEntries)
        {

            if (arrayIndex == whichSnap)
            {
                se.SnapToPosition(this.EntryPositions[arrayIndex], this.EntryScales[arrayIndex]);
            }
            else
            {
                se.ShiftToPosition(this.EntryPositions[arrayIndex], this.EntryScales[arrayIndex],time);
            }
            arrayIndex++;
        }
    }

    private int GetHeroSourceIndex(int index)
    {
        // Wraps by one hero-count at most. For example, with 6 heroes, -1 becomes 5 and 6 becomes
        // 0, so inputs must lie within -NumHeroes..2*NumHeroes-1.
        if (index < 0)
        {
            index += HeroData.Instance.NumHeroes;
        }

        if (index > (HeroData.Instance.NumHeroes-1))
        {
            index -= HeroData.Instance.NumHeroes;
        }
        return(index);
    }

    public void UpdateHeroDetailsData()
    {
        // Keeps an open details menu in step with the carousel selection.
        if(HeroDetailsMenu != null)
        {
            HeroDetailsMenu.heroData = CurrentHeroData;
            HeroDetailsMenu.UpdateFields();
        }
    }

    private void SetPlayActive(bool active)
    {
        if (active == false)
        {
            this.PlayButton.SetActive(false);
            this.AdvancedPlayButtons.SetActive(false);
        }
        else
        {
            // When active, only the basic play button shows, with or without a selected hero; the
            // advanced buttons stay hidden in both branches.
            if (this.CurrentHeroData == null)
            {
                this.PlayButton.SetActive(true);
                this.AdvancedPlayButtons.SetActive(false);
            }
            else
            {
                this.PlayButton.SetActive(true);
                this.AdvancedPlayButtons.SetActive(false);
            }
        }
    }

    private void SetCurrentHero(DataModel.HeroDataModel heroData)
    {
        // The activate sound plays only when the selection really changes to a non-null hero.
        if((heroData != null)&&(this.CurrentHeroData != heroData))
        {
            SoundManager.Instance.PlayButtonActivate();
        }

        if (heroData != null)
        {
            // Availability is refreshed before the flags below are read.
            heroData.UpdateAvailable();
        }
        this.CurrentHeroData = heroData;

        // Null hero: purchase is hidden and play is shown; the cost text and panel are left as
        // they were.
        if (this.CurrentHeroData == null)
        {
            this.PurchaseButton.gameObject.SetActive(false);
            this.SetPlayActive(true);
            return;
        }

        // Heroes with a real-money price get the store's price string; UnlockCost is not meant to
        // show in this case.
        if (heroData.costReal > 0)
        {
            this.UnlockCost.text = "Error";
            this.CostRealCost.text = PurchaseManager.Instance.GetPriceString(heroData.itemId);
        }
        else
        {
            this.UnlockCost.text = heroData.costVirtual.ToString();
        }

        // Hidden by default; only the locked branch can turn it back on.
        this.BundleCurrencyObject.SetActive(false);
        this.HeroPanel.SetHero(this.CurrentHeroData.itemName);
        this.UpdateHeroDetailsData();

        // Checked in order: coming soon, then not yet available, then locked (buyable), then owned
        // (playable).
        if (this.CurrentHeroData.comingSoon)
        {
            this.ComingSoonObject.SetActive(true);
            this.PurchaseButton.SetActive(false);
            this.PurchaseRMButton.SetActive(false);
            this.SetPlayActive(false);
            this.AvailableAtObject.SetActive(false);
        }
        else if (!this.CurrentHeroData.available)
        {
            this.ComingSoonObject.SetActive(false);
            this.AvailableAtObject.SetActive(true);
            this.PurchaseButton.SetActive(false);
            this.PurchaseRMButton.SetActive(false);
            this.SetPlayActive(false);

            // Only the uppercase placeholder is replaced here, while LanguageChanged replaces both
            // cases.
            string text=TextHelpers.LocalizedText("[UNLOCKS_AT]");
            text=text.Replace("<X>", this.CurrentHeroData.availableLevel.ToString());
            this.AvailableText.text = text;
        }
        else if (this.CurrentHeroData.locked)
        {
            this.ComingSoonObject.SetActive(false);
            // The purchase button matches the currency: the real-money button for costReal,
            // otherwise the gem button.
            if (heroData.costReal > 0)
            {
                this.PurchaseRMButton.SetActive(true);
                this.PurchaseButton.SetActive(false);
            }
            else
            {
                this.PurchaseButton.SetActive(true);
                this.PurchaseRMButton.SetActive(false);
            }
            this.SetPlayActive(false);
            this.AvailableAtObject.SetActive(false);
			
            // Shows the gems bundled with the hero purchase, if any.
            if (heroData.packagedGems > 0)
            {
                this.BundleCurrencyObject.SetActive(true);
                this.GemsBonusText.text = heroData.packagedGems.ToString();
            }
        }
        else
        {
            this.ComingSoonObject.SetActive(false);
            this.PurchaseButton.SetActive(false);
            this.PurchaseRMButton.SetActive(false);
            this.SetPlayActive(true);
            
            this.AvailableAtObject.SetActive(false);
        }
    }

    public void PurchasePressed()
    {
        // Prevent for spamming
        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
        {
            return;
        }
        
        // A purchase already in flight blocks another.
        if (this.waitingPurchase)
        {
            return;
        }
        
      
        // Real-money heroes open a separate purchase menu filled with this hero instead of buying
        // directly.
        if (this.CurrentHeroData.costReal > 0)
        {
            SoundManager.Instance.PlayButtonActivate();
            
            GameObject menu = GameObject.Instantiate(this.HeroPurchasePrefab) as GameObject;
            
            MenuManager.Instance.AttachNewMenu(menu);
            HeroRMDetailsMenu heromenu = menu.GetComponent<HeroRMDetailsMenu>();
            heromenu.UpdateFields(this.CurrentHeroData);
            MenuManager.Instance.PushMenu(heromenu.GetComponent<Animator>());
        }
        else
        {
            // Gem purchase only goes ahead with enough gems and a non-zero price; a free hero does
            // nothing here.
            if (GemData.Instance.Gems < (long)this.CurrentHeroData.costVirtual)
            {
                ErrorController.Instance.RaiseNotEnoughGemsError();
            }
            else if (this.CurrentHeroData.costVirtual > 0)
            {
                this.MakePurchase();
            }
        }
    }

    void PurchaseManager_purchaseItemResult (bool result, string infoString)
    {
        // Removes itself, so each subscription handles just one result.
        PurchaseManager.Instance.purchaseItemResultEvent -= this.PurchaseManager_purchaseItemResult;
        this.waitingPurchase = false;
        MenuManager.Instance.HidePleaseWait();

        if (result)
        {
            MainMenuController.Instance.PlayPurchaseSound();
            RewardsController.Instance.AddHeroReward(new HeroReward { Hero = this.CurrentHeroData });

            // Bundled gems are granted as a separate reward with multiplier 1.
            if (this.CurrentHeroData.packagedGems > 0)
            {
                RewardsController.Instance.AddGemsReward(new GemsReward { GemData = null, Count = (int)this.CurrentHeroData.packagedGems, Multiplier = 1 });
            }

            // On success, the currency and inventory are re-fetched so the gem balance and owned
            // heroes match the server.
            List<AccountManager.eAccountDataPayload> list = new List<AccountManager.eAccountDataPayload>();
            list.Add(AccountManager.eAccountDataPayload.UserVirtualCurrency);
            list.Add(AccountManager.eAccountDataPayload.UserInventory);

            AccountManager.Instance.GetCombinedAccountInfo(list, null);
            
            
        }
        else
        {
            Debug.Log("Purchase was unsuccessful");
        }
    }

    private void MakePurchase()
    {
        // Runs when AccountManager answers; it reads CurrentHeroData at that time, not when the
        // purchase started.
        AccountManager.PurchaseItemResponseDelegate responder = delegate(List<string> itemIds, bool result)
        {
            MenuManager.Instance.HidePleaseWait();
            
            if (result)
            {
                // One hero reward and one analytics event for each item id returned.
                foreach (string s in itemIds)
                {
                    RewardsController.Instance.AddHeroReward(new HeroReward { Hero = this.CurrentHeroData });

                    AnalyticsController.Instance.PurchaseItemsWithPremiumCurrency(s, "Hero");
                }
               
                Debug.Log("Purchase was successful, inventory has been updated !");
                
                SoundManager.Instance.PlaySound(this.PurchaseSound);
            }
            else
            {
                Debug.Log("Purchase was unsuccessful");
            }
        };


        // The wait overlay stays up until the responder hides it, whether the purchase succeeds or
        // fails.
        MenuManager.Instance.ShowPleaseWait();
        // The virtual cost is sent as an int through Convert.ToInt32.
        AccountManager.Instance.PurchaseItem(this.CurrentHeroData.itemId, System.Convert.ToInt32(this.CurrentHeroData.costVirtual), responder);
        StartCoroutine(PurchaseCoroutine());
    }

    private bool waitingPurchase;

    /// <summary>
    /// Polls every 0.1 s until the account purchase result leaves Pending, logging the approximate
    /// wait time.
    /// </summary>
    private IEnumerator PurchaseCoroutine()
    {
        float waitAmount = 0;
        while (AccountManager.PurchaseResult == AccountManager.ePurchaseResult.Pending)
        {
            waitAmount += 0.1f;

            yield return new WaitForSeconds(0.1f);
        }

        Debug.Log("Purchase result, waited: " + waitAmount);
    }
    
    private void AddHeroEffect(GameObject panel,string heroName)
    {
        // Keeps a single effect alive: the old one is destroyed before another is made.
        if (this.CurrentEffect != null)
        {
            Destroy(this.CurrentEffect);
            this.CurrentEffect = null;
        }

        foreach (HeroSelectionEffectPrefab item in this.EffectsPrefabs)
        {
            if (item.name.Equals(heroName))
            {
                this.CurrentEffect = GameObject.Instantiate(item.prefab) as GameObject;
                this.CurrentEffect.transform.SetParent(panel.transform);

                this.CurrentEffect.transform.localScale = Vector3.one;

                // Sits 35% of the panel's height above its pivot, at z -1. For example, a panel
                // 400 high gives y=140.
                this.CurrentEffect.transform.localPosition = new Vector3(0, ((RectTransform)panel.transform).sizeDelta.y * 0.35f, -1);
            }
        }
    }
}
