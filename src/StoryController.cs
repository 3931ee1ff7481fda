using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class StoryController : MonoBehaviour
{
    #region PublicVariables
    // Instance
    public static StoryController Instance { get; private set; }

    // Whether the story is occupying the screen
    public bool IsActive { get; private set; }

    /// <summary>
    /// Set once the story object has been found and parented, after which HeroScript can be used;
    /// calls that read HeroScript before this point would fail.
    /// </summary>
    public bool HasStoryScript { get; private set; }
    #endregion

    #region InspectorVariables
    public GameObject Backdrop;
    public GameObject TextObject;
    public GameObject HeroicTextObject;

    /// <summary>
    /// The story picture is copied onto both effect images: the sepia one fades in and loses its
    /// tint, and the fire one is kept fully transparent by the burn.
    /// </summary>
    public _2dxFX_Sepia SepiaImage;
    public _2dxFX_Fire FireImage;

    public AudioClip StoryCloseSound;
    public AudioClip StoryOpenSound;
    public AudioClip StoryPageSound;
    #endregion

    // Current state
    enum StoryState
    {
        Off,            // Not playing, hidden
        HeroicComingOn, // First strange heroic text coming on screen
        HeroicOn,       // First strange Heroic text on screen, waits for touch
        HeroicMovingOff,// Strange, there's at least two screens
        ComingOn,       // Text coming on screen
        On,             // Text on screen, waiting for touch
        MovingOff,      // Text moving off the screen
        QuestComplete          // Victory!
    }

    // Hero story object, parent of all covered by this script
    GameObject HeroStoryObject;

    // Access to the script to operate on the scene
    HeroStoryScript HeroScript;             

    // Text components
    TextMeshPro storyText;
    TextRevealScript textReveal; 

    // Current story paragraph
    HeroParagraph.ParagraphType paragraphType; 
    /// <summary>
    /// Index into HeroScript.Story, not a chapter number; -1 means the chapter has no paragraph
    /// left and the story should close.
    /// </summary>
    int CurrentIndex;                   

    // How old (in seconds) the current picture is
    float ImageTimer;

    /// <summary>
    /// Touch-release delay window; a dragged release is ignored while this is above zero.
    /// </summary>
    float WaitTime;

    // The last chapter of the story played
    int LastPlayedStoryChapter;

    // The next one to play
    int NextPlayStoryChapter;
    
    // Whether the reveal has been completed to prevent multiple triggers
    [HideInInspector] public bool RevealComplete = false;

    // Called when the story has stopped
    System.Action EndCurrentAction;            

    // Current state
    StoryState CurrentState;                

    //
    // MonoBehaviour
    //

    private void Awake()
    {
        // Set the singleton
        if (Instance != null && Instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        Instance = this;
    }

    void Start()
    {
        // Get the subcomponents
        storyText = TextObject.GetComponent<TextMeshPro>();
        // The platinum game swaps to the heroic text object, so the Start of each text must be
        // read from storyText and textReveal, never from TextObject directly.
        textReveal = TextObject.GetComponent<TextRevealScript>();

        // Set the text object
        if (HeroData.Instance.PlatinumGame)
        {
            // Overrides the components fetched just above; keep this after them.
            storyText = HeroicTextObject.GetComponent<TextMeshPro>();
            textReveal = HeroicTextObject.GetComponent<TextRevealScript>();
        }

        // Make sure they both start off
        Backdrop.SetActive(false);
        TextObject.SetActive(false);
        HeroicTextObject.SetActive(false);

        // Make sure it's centred
        Vector3 pos = this.transform.localPosition;
        // Only x is reset; y and z keep their scene values.
        pos.x = 0f;
        this.transform.localPosition = pos;

        // Set the current process
        CurrentState = StoryState.Off;

        // It's not open
        IsActive = false;

        // Clear the chapter knowledge
        LastPlayedStoryChapter = -1;
        // Starting at -1 makes the first ShowNextStoryChapter call play chapter 0 after its
        // increment.
        NextPlayStoryChapter = -1;

        // Get the Hero story script, usually faster than waiting
        StartCoroutine(GetHeroStoryCoroutine());
    }

    /// <summary>
    /// Gets the hero story on each run to make sure we have the right story for the user
    /// </summary>
    IEnumerator GetHeroStoryCoroutine()
    {
        // Polls every 0.2 s until the resource manager can supply the story; until then
        // HasStoryScript stays false.
        while (HeroStoryObject == null)
        {
            yield return new WaitForSeconds(0.2f);
            HeroStoryObject = HeroGameResourceManager.Instance.GetHeroStory();
        }

        // Set up the script access
        HeroStoryObject.transform.SetParent(this.gameObject.transform);
        // Parented under this controller at the origin, so the story graphics move with the
        // screen.
        HeroStoryObject.transform.localPosition = new Vector3();
        HeroScript = HeroStoryObject.GetComponent<HeroStoryScript>();

        // Set the script flag
        HasStoryScript = true;
    }

    void Update()
    {
        if(IsActive)
        {
            // States advance before the picture timer is checked, so an exit this frame leaves the
            // timer untouched only because IsActive turns false next frame.
            UpdateState();

            if (ImageTimer > 0f)
            {
                ImageTimer -= Time.deltaTime;
                // Fires once when the 3 s timer crosses zero, swapping in the later graphic for
                // the same paragraph.
                if (ImageTimer <= 0f)
                    UpdateSpritePresentation();
            }
        }
    }

    /// <summary>
    /// Called by the exterbnal system to show the platinum intro before starting the quest
    /// </summary>
    public void ShowPlatinumIntro(System.Action endAction)
    {
        // Save the callback
        EndCurrentAction = endAction;

        // Play tbe story open sound
        SoundManager.Instance.PlaySound(StoryOpenSound);

        // Set the story to be on
        IsActive = true;

        // Quickly place the parent element on screen
        Backdrop.SetActive(true);
        
        // Make the Heroic text container active
        HeroicTextObject.SetActive(true);

        // Enter the first state
        SetState(StoryState.HeroicComingOn);
    }

    /// <summary>
    /// Called by the external system to advcance the story
    /// </summary>
    public void ShowNextStoryChapter(System.Action endAction)
    {
        // Incremented before the bounds check, so a skipped chapter is still counted as played.
        NextPlayStoryChapter++;
        // Platinum games never play story chapters; the callback runs at once and nothing is
        // shown.
        if(NextPlayStoryChapter > HeroScript.LastStoryChapter() ||  HeroData.Instance.PlatinumGame)
        {
            endAction();
            return;
        }

        // Save the callback
        EndCurrentAction = endAction;

        // Play tbe story open sound
        SoundManager.Instance.PlaySound(StoryOpenSound);

        // Set the story to be on
        IsActive = true;

        // Quickly place the parent element on screen
        Backdrop.SetActive(true);
        
        // Make the text container active
        TextObject.SetActive(true);

        // Get the paragraph type for this chapter
        paragraphType = GetChapterParagraphType(NextPlayStoryChapter);

        // Get the first paragraph index for this chapter
        CurrentIndex = GetFirstChapterIndex(NextPlayStoryChapter);

        // Enter the first state
        SetState(StoryState.ComingOn);        
    }

    /// <summary>
    /// Gets the world type for the chapter coming up next
    /// </summary>
    public GameDefines.GameWorlds GetNextKingdom()
    {
        // Walks forward past chapters sharing the current kingdom; the last chapter wraps back to
        // the starting kingdom.
        GameDefines.GameWorlds currentKingdom = HeroScript.GetChapterKingdom(NextPlayStoryChapter);
        int nextChapter = NextPlayStoryChapter + 1;
        if (nextChapter >= HeroScript.LastStoryChapter())
            return HeroGameResourceManager.Instance.StartingKingdom;

        GameDefines.GameWorlds nextKingdom = HeroScript.GetChapterKingdom(nextChapter);
        while (nextKingdom == currentKingdom)
        {
            nextChapter++;

            // No later chapter changes kingdom, so the current one is returned after logging.
            if (nextChapter == HeroScript.LastStoryChapter())
            {
                Debug.LogError("There was an error getting the nect kingdom");
                nextKingdom = currentKingdom;
                break;
            }
            nextKingdom = HeroScript.GetChapterKingdom(nextChapter);
        }

        return nextKingdom;
    }

    /// <summary>
    /// Finds the appropriate paragraph and returns the type of it, Grasslands, Snow or Sand etc.
    /// </summary>
    HeroParagraph.ParagraphType GetChapterParagraphType(int chapterIndex)
    {
        // Cycle through the paragraphs
        for(int ii = 0; ii < HeroScript.Story.Count; ii++)
        {
            // Look for the first paragraph with the right chapter
            if(HeroScript.Story[ii].Chapter == chapterIndex)
            {
                // Return the type of the first matching paragraph.
                return HeroScript.Story[ii].type;
            }
        }

        // This should never happen as the game runs, 
        // but this useless return prevents the compiler from complaining!
        Debug.LogError("Couldn't find the chapter in the story script");
        // Fallback type when no paragraph has this chapter.
        return HeroParagraph.ParagraphType.Grasslands;
    }

    /// <summary>
    /// Gets the first paragraph index for a chapter
    /// </summary>
    int GetFirstChapterIndex(int chapterIndex)
    {
        for (int ii = 0; ii < HeroScript.Story.Count; ii++)
        {
            if (HeroScript.Story[ii].Chapter == chapterIndex)
            {
                return ii;
            }
        }

        Debug.LogError("Couldn't find the chapter in the story script");
        // Falls back to the first paragraph so the story still has something to show.
        return 0;
    }

    /// <summary>
    /// Gets the next story index from the given starting point
    /// </summary>
    int GetNextTextIndex(int index)
    {
        // Returns the first matching paragraph at or after index, or -1 at the end of the story or
        // when the paragraph type changes; the type change marks the chapter boundary.
        int next = index;
        while (true)
        {
            // GameDebugController allows testers to play the full story
            if (GameDebugController.Instance != null && GameDebugController.Instance.ShowFullStory)
            {
                // Debug mode ignores chapter boundaries and runs to the end of the whole story.
                if (next == HeroScript.Story.Count)
                    return -1;

                return next;
            }

            // If we hit the end, return that we're done
            if (next == HeroScript.Story.Count)
                return -1;

            //  If we hit the first paragraph of the next chapter, we're done. Return it to await another Next command
            if (HeroScript.Story[next].type != paragraphType)
                return -1;

            // If it's the type we want (ie. Sand paragraph), return the index
            if (HeroScript.Story[next].type == paragraphType)
                return next;

            // Look at the next paragraph
            next++;
        }
    }

    /// <summary>
    /// Called via SendMessage. TouchHandler is handling this. 
    /// </summary>
    void OnTouchDown()
    {
        // Touch-down advances only from the On state; in platinum games the index is left as it
        // is.
        if (!IsActive) return;

        if(CurrentState == StoryState.On)
        {
            if(!HeroData.Instance.PlatinumGame)
                CurrentIndex = GetNextTextIndex(CurrentIndex + 1);

            SimpleTouchHandler.Instance.touchReleaseEvent -= StateOnTouchReleaseEvent;
            SetState(StoryState.MovingOff);
        }
    }

    /// <summary>
    /// Link to the state events
    /// </summary>
    void StateComingOnTouchReleaseEvent()
    {
        // Ignores a dragged release only while WaitTime is positive.
        if (WaitTime > 0f && SimpleTouchHandler.Instance.WasDragged)
            return;

        // Tapping during the reveal finishes text and picture at once; UpdateState then moves to
        // On on the next frame.
        textReveal.SkipReveal();
        SkipPresentation();
    }

    /// <summary>
    /// Link to the state events
    /// </summary>
    void StateOnTouchReleaseEvent()
    {
        if (WaitTime > 0f && SimpleTouchHandler.Instance.WasDragged)
            return;

        if (HeroData.Instance.PlatinumGame)
        {
            // Unsubscribed before the state change so the handler is not added twice when On
            // subscribes again.
            SimpleTouchHandler.Instance.touchReleaseEvent -= StateOnTouchReleaseEvent;
            SetState(StoryState.HeroicMovingOff);
        }
        else
        {
            // Moves to the next paragraph in the chapter; -1 makes MovingOff close the story.
            CurrentIndex = GetNextTextIndex(CurrentIndex + 1);
            SimpleTouchHandler.Instance.touchReleaseEvent -= StateOnTouchReleaseEvent;
            SetState(StoryState.MovingOff);
        }
    }

    private void OnMouseUp()
    {
        Debug.Log("Mouse up on story");
    }

    /// <summary>
    /// The story only needs to transition on touch events. Events are then firing OnUpdates
    /// </summary>
    void SetState(StoryState newState)
    {
        CurrentState = newState;

        switch (CurrentState)
        {
            case StoryState.Off:
                break;

            case StoryState.HeroicComingOn:
                // Fixed, unlocalized text shown only in the platinum intro.
                storyText.text = "Heroic!\n\nDefeat as many dragons as you can.\n\nEarn more keys!";
                textReveal.StartReveal();
                WaitTime = 0.4f;
                SimpleTouchHandler.Instance.touchReleaseEvent += StateComingOnTouchReleaseEvent;
                break;

            case StoryState.HeroicOn:
                SimpleTouchHandler.Instance.touchReleaseEvent += StateOnTouchReleaseEvent;
                break;

            case StoryState.HeroicMovingOff:
                ExitStory();
                break;

            case StoryState.ComingOn:
                string story = TextHelpers.LocalizedText(HeroScript.Story[CurrentIndex].paragraph);
                storyText.text = story;
                textReveal.StartReveal();
                SetSpritePresentation();
                WaitTime = 0.4f;
                if(AccountData.Instance.IsFirstTimeGame)
                    WaitTime = 1.2f;
                SimpleTouchHandler.Instance.touchReleaseEvent += StateComingOnTouchReleaseEvent;
                break;

            case StoryState.On:
                SimpleTouchHandler.Instance.touchReleaseEvent += StateOnTouchReleaseEvent;
                break;

            case StoryState.MovingOff:
                // When the index is not -1, UpdateState plays the page sound on the next frame and
                // shows the next paragraph.
                if(CurrentIndex == -1)
                    ExitStory();

                break;

            case StoryState.QuestComplete:
                StartCoroutine(HeroVictoryCoroutine());
                break;
        }
    }

    /// <summary>
    /// For setting state progress that doesn;t involve touch input - animation end things
    /// </summary>
    void UpdateState()
    {
        switch (CurrentState)
        {
            case StoryState.Off:
                break;

            case StoryState.HeroicComingOn:
                // Needs both the text reveal and the picture burn flag; the heroic intro starts no
                // picture, so it relies on RevealComplete already being true.
                if (textReveal.RevealComplete && RevealComplete)
                {
                    SimpleTouchHandler.Instance.touchReleaseEvent -= StateComingOnTouchReleaseEvent;
                    // The heroic path moves into HeroicOn, which uses the same release handler as
                    // On.
                    SetState(StoryState.HeroicOn);
                }
                if(WaitTime > 0f)
                    WaitTime -= Time.deltaTime;

                break;

            case StoryState.HeroicOn:
                if (WaitTime > 0f)
                    WaitTime -= Time.deltaTime;

                break;

            case StoryState.HeroicMovingOff:
                break;

            case StoryState.ComingOn:
                if (textReveal.RevealComplete && RevealComplete)
                {
                    SimpleTouchHandler.Instance.touchReleaseEvent -= StateComingOnTouchReleaseEvent;
                    SetState(StoryState.On);
                }
                if(WaitTime > 0f)
                    WaitTime -= Time.deltaTime;

                break;

            case StoryState.On:
                if (WaitTime > 0f)
                    WaitTime -= Time.deltaTime;

                break;

            case StoryState.MovingOff:
                SoundManager.Instance.PlaySound(StoryPageSound);
                SetState(StoryState.ComingOn);
                break;

            case StoryState.QuestComplete:
                break;
        }
    }

    void SetSpriteIcon()
    {
        // Sets the chapter graphic and restarts the 3 s timer for the picture swap.
        HeroScript.SetGraphicChapter(CurrentIndex);
        ImageTimer = 3f;
    }

    void ExitStory()
    {
        SoundManager.Instance.PlaySound(StoryCloseSound);

        // Ready to move on
        if (!HeroData.Instance.PlatinumGame)
        {
            // Counts chapters as they close; its kingdom becomes the active one.
            LastPlayedStoryChapter++;
            GameDefines.GameWorlds nextKingdom = HeroScript.GetChapterKingdom(LastPlayedStoryChapter);
            KingdomGameResourceManager.Instance.ChangeKingdom(nextKingdom);
        }

        IsActive = false;

        // Remove story visuals
        Backdrop.SetActive(false);
        TextObject.SetActive(false);
        HeroicTextObject.SetActive(false);
        SepiaImage.gameObject.SetActive(false);
        FireImage.gameObject.SetActive(false);
        HeroScript.TurnAllGraphicsOff();

        CurrentIndex = 0;

        // After five slain the quest ends with the victory sequence, and EndCurrentAction waits
        // until that sequence is over.
        if (GameStatsManager.Instance.MonstersDSlayed.Value == 5)
        {
            if(GameStatsManager.Instance.MonstersDSlayed.Value == 5 && Achievements.Instance != null)
                Achievements.Instance.QuestCompleted(HeroGameResourceManager.Instance.HeroName);
            SetState(StoryState.QuestComplete);
        }
        else
        {
            // Set the current state
            SetState(StoryState.Off);

            // Let the game know the intro is complete
            if (EndCurrentAction != null)
                EndCurrentAction();
        }
    }

    /// <summary>
    /// Called to start the reveal of the story picture
    /// </summary>
    void SetSpritePresentation()
    {
        // Cleared here and set only by the burn coroutine or a skip, which holds the state in
        // ComingOn until the picture is done.
        RevealComplete = false;

        SepiaImage.gameObject.SetActive(true);
        FireImage.gameObject.SetActive(true);

        GameObject graphic = HeroScript.GetGraphicForChapter(CurrentIndex);
        SpriteRenderer renderer = graphic.GetComponent<SpriteRenderer>();
        SetOneSpriteRenderer(SepiaImage.gameObject, renderer);
        SetOneSpriteRenderer(FireImage.gameObject, renderer);

        ImageTimer = 3f;

        StartCoroutine(ImageBurnCoroutine());
    }

    void SkipPresentation()
    {
        // Stops every coroutine on this object, including a running victory sequence.
        StopAllCoroutines();

        SepiaImage._EffectAmount = 0f;
        SepiaImage._Alpha = 1f;
        FireImage._Alpha = 0f;

        RevealComplete = true;
    }

    /// <summary>
    /// Fades the sepia image in, then removes the tint, both in 0.07 steps every 0.03 s: about 15
    /// steps each, roughly 0.45 s, then a 0.5 s hold.
    /// </summary>
    IEnumerator ImageBurnCoroutine()
    {
        FireImage._Alpha = 0f;

        SepiaImage._EffectAmount = 1f;
        SepiaImage._Alpha = 0f;

        float amount = 0f;
        while (amount < 1f)
        {
            SepiaImage._Alpha = amount;
            amount += 0.07f;

            yield return new WaitForSeconds(0.03f);
        }

        // Snaps to the end value because the 0.07 steps overshoot 1.
        SepiaImage._Alpha = 1f;

        SepiaImage._Alpha = 1f;

        amount = 1.0f;
        while (amount > 0f)
        {
            SepiaImage._EffectAmount = amount;
            amount -= 0.07f;

            yield return new WaitForSeconds(0.03f);
        }

        SepiaImage._EffectAmount = 0f;

        yield return new WaitForSeconds(0.5f);

        RevealComplete = true;
    }

    void UpdateSpritePresentation()
    {
        GameObject graphic = HeroScript.GetUpdatedGraphicForChapter(CurrentIndex);
        // No later graphic for this paragraph keeps the current picture.
        if (graphic == null) return;

        SpriteRenderer renderer = graphic.GetComponent<SpriteRenderer>();
        SetOneSpriteRenderer(SepiaImage.gameObject, renderer);
        SetOneSpriteRenderer(FireImage.gameObject, renderer);
    }

    void SetOneSpriteRenderer(GameObject target, SpriteRenderer sourceRenderer)
    {
        SpriteRenderer srend = target.GetComponent<SpriteRenderer>();
        // Takes the sprite, x/y position and scale from the source; the target keeps its own z.
        srend.sprite = sourceRenderer.sprite;

        GameObject spriteObject = sourceRenderer.gameObject;
        Vector3 scale = spriteObject.transform.localScale;
        Vector3 pos = target.transform.localPosition;
        pos.x = spriteObject.transform.localPosition.x;
        pos.y = spriteObject.transform.localPosition.y;
        target.transform.localPosition = pos;
        target.transform.localScale = scale;
    }

    /// <summary>
    /// The ending sequence following reading the final paragraph
    /// </summary>
    IEnumerator HeroVictoryCoroutine()
    {
        // Set by the victory object's end event; the coroutine waits each frame until it is true.
        bool ended = false;

        yield return new WaitForSeconds(2f);

        GameObject heroVictory = HeroGameResourceManager.Instance.GetHeroVictoryObject();
        heroVictory.transform.SetParent(this.gameObject.transform);
        // Z of 150 places the victory object at a set depth in front of or behind the story
        // elements.
        heroVictory.transform.localPosition = new Vector3(0f, 0f, 150f);
        HeroVictoryScript victoryScript = heroVictory.GetComponent<HeroVictoryScript>();

        System.Action victoryEndAction = () =>
        {
            ended = true;
        };
        victoryScript.EndActionEvent += victoryEndAction;

        while (!ended)
        {
            yield return null;
        }

        victoryScript.Ending();

        // The handler is never removed, but the object is destroyed right after it fires.
        Destroy(heroVictory);

        SetState(StoryState.Off);

        // Let the game know the intro is complete
        if (EndCurrentAction != null)
            EndCurrentAction();
    }
}
