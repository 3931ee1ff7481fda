/*
 * Drives a spell title banner: it puts one title on the shadow, back and face text layers, sets an
 * icon, and shows or hides the banner through the animator's Show bool. A click on the object's
 * collider sets SkipPresentation, and each new title clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SpellTitleController : MonoBehaviour
{
    public Animator TitleAnimator;

    public TextMeshProUGUI ShadowText;
    public TextMeshProUGUI BackText;
    public TextMeshProUGUI FaceText;

    public Image IconImage;

	public bool SkipPresentation
	{
		get;
		set;
	}

    private int showParameterId;

    private const string kShowAnimKeyName = "Show";

	// Use this for initialization
	void Awake()
	{
		// Hashed once so each show or hide sets the parameter by id rather than by name.
		showParameterId = Animator.StringToHash(kShowAnimKeyName);
	}

	public void SpellImage(Sprite sprite)
	{
		IconImage.sprite = sprite;
	}

	public void SpellTitle(string title)
	{
		SkipPresentation = false;

		ShadowText.text = title;
		BackText.text = title;
		FaceText.text = title;
	}

	public void ShowSpellTitle()
	{
		TitleAnimator.gameObject.SetActive(true);
		TitleAnimator.SetBool(showParameterId, true);
	}

	public void HideSpellTitle()
	{
		// The object is activated for hiding as well, because an inactive animator does not run
		// and could not play the hide transition.
		TitleAnimator.gameObject.SetActive(true);
		TitleAnimator.SetBool(showParameterId, false);
	}

	#region Input handlers

	void OnMouseDown()
	{
		SkipPresentation = true;
	}

	#endregion
}
