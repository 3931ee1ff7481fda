/*
 * Binds two slider bars to the SoundManager music and effects volumes and reports the final
 * settings to analytics. Start loads the stored volumes into the bars before subscribing, so that
 * load fires no handler. Afterwards each value change writes the volume at once, and each release
 * starts a four-second timer that Update counts down before sending the current volume.
 */
using UnityEngine;

public class SoundConfigHelper : MonoBehaviour
{
    public SliderBar MusicBar;
    public SliderBar SfxBar;
    public AudioClip TestClip;

    private bool isStarting;

    private void Start()
    {
        isStarting = true;

        MusicBar.SetValue(SoundManager.Instance.MusicVolume);
        SfxBar.SetValue(SoundManager.Instance.SoundVolume);

        isStarting = false;

        MusicBar.valueChangedEvent += MusicBar_valueChangedEvent;
        MusicBar.sliderReleasedEvent += MusicBar_sliderReleasedEvent;

        SfxBar.valueChangedEvent += SfxBar_valueChangedEvent;
        SfxBar.sliderReleasedEvent += SfxBar_sliderReleasedEvent;
    }

    private float soundWaitSend = 0;
    private float musicWaitSend = 0;

    private void Update()
    {
        if (soundWaitSend > 0)
        {
            soundWaitSend -= Time.deltaTime;
            if (soundWaitSend <= 0 && AnalyticsController.Instance != null)
            {
                AnalyticsController.Instance.OptionsChanged("SoundLevel", SoundManager.Instance.SoundVolume);
            }
        }
        if (musicWaitSend > 0)
        {
            musicWaitSend -= Time.deltaTime;
            if (musicWaitSend <= 0 && AnalyticsController.Instance != null)
            {
                AnalyticsController.Instance.OptionsChanged("MusicLevel", SoundManager.Instance.MusicVolume);
            }
        }
    }

    private void MusicBar_sliderReleasedEvent()
    {
        // Each release restarts the wait, so several releases within four seconds send only one
        // report.
        musicWaitSend = 4;
    }

    private void SfxBar_sliderReleasedEvent()
    {
        // Plays the test clip at the new effects volume so the player hears the change.
        SoundManager.Instance.PlaySound(TestClip);
        soundWaitSend = 4;
    }

    private void MusicBar_valueChangedEvent()
    {
        // The cast truncates, so a slider value of 55.8 becomes a volume of 55.
        SoundManager.Instance.MusicVolume = (int)MusicBar.Current;
    }

    private void SfxBar_valueChangedEvent()
    {
        SoundManager.Instance.SoundVolume = (int)SfxBar.Current;
    }
}
