/*
 * Drives a spell presentation display. It sets an icon sprite, writes the same title to three
 * layered text labels, and sets an Animator bool to start the show. Awake caches the hashed
 * parameter id, so StartPresentation must run after Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class BoarSpellToTome : MonoBehaviour {
    public Animator SpellAnimator;

	public TextMeshProUGUI ShadowText;
	public TextMeshProUGUI BackText;
	public TextMeshProUGUI FaceText;
	public Image IconImage;

    private int showParameterId;
    const string kShowAnimKeyName = "Show";

	void Awake() {
        showParameterId = Animator.StringToHash(kShowAnimKeyName);
		}

	public void SpellImage(Sprite sprite) {
		IconImage.sprite = sprite;
		}

	public void SpellTitle(string title) {
		ShadowText.text = title;
		BackText.text = title;
		FaceText.text = title;
		}

	public void StartPresentation() {
        SpellAnimator.SetBool(showParameterId, true);
		}

    public void Completed() {
        
        }
}
