/*
 * An overlay animation that carries a spell to the tome, filled with the spell's title and icon
 * and started through the Show bool. BoardSpellController subscribes to transtionEndedEvent before
 * starting it and advances when Completed raises the event.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BoardSpellToTome : MonoBehaviour
{
    public Animator SpellAnimator;
    public TextMeshProUGUI ShadowText;
    public TextMeshProUGUI BackText;
    public TextMeshProUGUI FaceText;
    public Image IconImage;

    private int showParameterId;
    private const string kShowAnimKeyName = "Show";

    public event System.Action transtionEndedEvent;

    private void Awake()
    {
        showParameterId = Animator.StringToHash( kShowAnimKeyName );
    }

    public void SpellImage( Sprite sprite )
    {
        IconImage.sprite = sprite;
    }

    public void SpellTitle( string title )
    {
        ShadowText.text = title;
        BackText.text = title;
        FaceText.text = title;
    }

    public void StartPresentation()
    {
        SpellAnimator.SetBool( showParameterId, true );
    }

    /// <summary>
    /// Raises the event for current subscribers, and does nothing when there are none.
    /// </summary>
    public void Completed()
    {
        if( transtionEndedEvent != null )
        {
            transtionEndedEvent();
        }
    }
}
