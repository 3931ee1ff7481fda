/*
 * A spell overlay showing the title on three text layers, an icon and help text, shown and hidden
 * through two Animator bools. SkipPresentation is cleared whenever a title or presentation starts;
 * callers set it and poll it to end waits early.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BoardSpellHelper : MonoBehaviour
{
    public Animator SpellAnimator;
    public TextMeshProUGUI ShadowText;
    public TextMeshProUGUI BackText;
    public TextMeshProUGUI FaceText;
    public TextMeshProUGUI HelpText;
    public Image IconImage;

    public bool SkipPresentation { get; set; }

    private int showParameterId;
    private const string kShowAnimKeyName = "Show";
    private int noMovesShowParameterId;
    private const string kNoMovesShowAnimKeyName = "NoMovesShow";

    private void Awake()
    {
        // Hashing once here lets each SetBool skip the string lookup.
        showParameterId = Animator.StringToHash( kShowAnimKeyName );
        noMovesShowParameterId = Animator.StringToHash( kNoMovesShowAnimKeyName );
    }

    public void SpellImage( Sprite sprite )
    {
        IconImage.sprite = sprite;
    }

    public void SpellTitle( string title )
    {
        SkipPresentation = false;

        ShadowText.text = title;
        BackText.text = title;
        FaceText.text = title;
    }

    public void SpellHelp( string helpText )
    {
        // Takes a localization key and localizes it here, unlike SpellTitle, which receives
        // finished text.
        HelpText.text = TextHelpers.LocalizedText( helpText );
    }

    public void ShowTitleAndHelp()
    {
        SkipPresentation = false;

        SpellAnimator.SetBool( showParameterId, true );
    }

    public void RemoveTitleAndLeaveHelp()
    {
        // Only clears Show; NoMovesShow is never reset by this class.
        SpellAnimator.SetBool( showParameterId, false );
    }

    public void ShowNoMoves()
    {
        SkipPresentation = false;

        SpellAnimator.SetBool( noMovesShowParameterId, true );
    }

    public void SpellCompleted()
    {
        
    }
}
