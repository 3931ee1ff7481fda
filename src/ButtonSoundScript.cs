/*
 * Plays a click sound for a UI Button through the shared SoundManager, using the assigned clip or
 * the manager's button-up sound when no clip is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonSoundScript : MonoBehaviour 
{
    public AudioClip ButtonSound;
    public bool SoundActive = false;

    void Start()
    {
        var button = GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(() => OnButtonClicked());
        }
        // Start always turns sound on, so an inspector value of false only mutes clicks that
        // arrive before Start runs.
        SoundActive = true;
    }

    public void OnButtonClicked()
    {
        if (!SoundActive)
        {
            return;
        }
        if (SoundManager.Instance != null)
        {
            if (ButtonSound != null)
            {
                SoundManager.Instance.PlaySound(ButtonSound);
            }
            else
            {
                SoundManager.Instance.PlayButtonUp();
            }
        }
    }
}
