/*
 * Owns the game's audio: one looping music AudioSource and a growing pool of effect sources, with
 * music and effect volumes kept as 0–100 integers saved in PlayerPrefs. Setting a volume stores
 * it, saves it and, once Awake has finished, resumes or pauses the current music to match. Play
 * calls do nothing until Awake has built the sources and set initialised, and a volume of 0 keeps
 * new sounds from starting. PlayMusicOnce hands a callback to Update, which calls it after the
 * one-off track stops.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Controls the volume and access for the players audio systems
/// </summary>
public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance's Awake; later copies destroy themselves.
    /// </summary>
    public static SoundManager Instance { get; private set; }

    public AudioClip ButtonDown;
    public AudioClip ButtonUp;
    public AudioClip ButtonActivate;
    public AudioClip ButtonPressBack;

    private const string MusicVolumeString = "MusicPrefs";
    private const string SfxVolumeString = "SfxPrefs";

    /// <summary>
    /// Volumes are percentages; GetFloatValue divides by 100 to get AudioSource.volume.
    /// </summary>
    private int _musicVolume = 0;
    public int MusicVolume
    {
        get { return _musicVolume; }
        set
        {
            _musicVolume = value;
            SetPreferenceValue(MusicVolumeString, value);
            if (musicSource != null)
            {
                musicSource.volume = GetFloatValue(MusicVolume);
            }
            // During Awake this returns early because initialised is still false.
            UpdateAudioClips();
        }
    }

    private int _soundVolume = 0;
    public int SoundVolume
    {
        get { return _soundVolume; }
        set
        {
            _soundVolume = value;
            SetPreferenceValue(SfxVolumeString, value);
            UpdateAudioClips();
        }
    }

    private AudioSource musicSource;
    private List<AudioSource> sfxSource;

    private Action EndMusicAction;

    /// <summary>
    /// True only while a PlayMusicOnce track is pending; Update uses it to detect when that track
    /// ends.
    /// </summary>
    private bool MusicPlayingOnce = false;

    private void Awake()
    {
        // singleton pattern
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            // Returning here skips volume loading and source creation, so a destroyed duplicate
            // never becomes initialised.
            return;
        }
        else
        {
            Instance = this;
        }
        // Runs the setters, so stored values are saved again; 70 is used when nothing was stored.
        MusicVolume = GetPreferenceValue(MusicVolumeString, 70);
        SoundVolume = GetPreferenceValue(SfxVolumeString, 70);

        if (musicSource == null)
        {
            musicSource = gameObject.AddComponent<AudioSource>();
            musicSource.playOnAwake = false;
            musicSource.loop = true;
            musicSource.volume = GetFloatValue(SoundVolume);
        }
        if (sfxSource == null)
        {
            sfxSource = new List<AudioSource>();
            // Four effect sources are made up front; GetFreeSfxSource adds more when all are busy.
            for (var i = 0; i < 4; i++)
            {
                AudioSource source = gameObject.AddComponent<AudioSource>();
                source.playOnAwake = false;
                source.loop = false;
                source.volume = GetFloatValue(MusicVolume);
                sfxSource.Add(source);
            }
        }
        // Set last so Update and every public play method can rely on the sources existing.
        initialised = true;
    }

    private bool initialised = false;

    private float clearWait = 0;

    private void Update()
    {
        if (!initialised)
        {
            return;
        }

        // The action is copied and cleared before the call, so a callback that starts another
        // one-off track keeps that track's new callback.
        if (MusicPlayingOnce && !musicSource.isPlaying)
        {
            MusicPlayingOnce = false;
            var action = EndMusicAction;
            EndMusicAction = null;
            if (action != null)
            {
                action();
            }
        }

        if (clearWait < 0)
        {
            // Clear per frame and not after sound has finished
            // because Android will not play multiple sounds of the same file
            foreach (var source in sfxSource)
            {
                if (!source.isPlaying)
                {
                    source.clip = null;
                }
            }
            clearWait++;
        }
    }

    public void StopMusic()
    {
        musicSource.Stop();
    }

    /// <summary>
    /// With music at 0 the clip is not played, and the callback is dropped and never
    /// called.
    /// </summary>
    public void PlayMusicOnce(AudioClip clip, Action endMusicAction)
    {
        if (!initialised)
        {
            return;
        }

        // Clearing the looping clip means UpdateAudioClips finds no clip to resume after the
        // one-off track.
        musicSource.Stop();
        musicSource.clip = null;
        if (MusicVolume > 0)
        {
            musicSource.volume = GetFloatValue(MusicVolume);
            // PlayOneShot leaves clip null, so isPlaying alone marks the end of this track.
            musicSource.PlayOneShot(clip);
            EndMusicAction = endMusicAction;
            MusicPlayingOnce = true;
        }
    }

    public void PlayMusic(AudioClip clip)
    {
        if (!initialised)
        {
            return;
        }

        musicSource.volume = GetFloatValue(MusicVolume);
        // For the current clip, Play is only called when the source is not playing, so repeating
        // the call does not restart the track.
        if (musicSource.clip == clip)
        {
            if (MusicVolume > 0 && !musicSource.isPlaying)
            {
                musicSource.Play();
            }
        }
        else
        {
            musicSource.Stop();
            musicSource.clip = clip;
            if (MusicVolume > 0)
            {
                musicSource.Play();
            }
        }
    }

    public void PlaySound(AudioClip clip)
    {
        if (!initialised)
        {
            return;
        }

        // Gets an idle pooled source, or a newly added one when all are busy.
        var source = GetFreeSfxSource();
        if (source.isPlaying)
        {
            source.Stop();
        }
        source.clip = clip;
        // At volume 0 the clip is still assigned but nothing plays.
        if (SoundVolume > 0)
        {
            source.volume = GetFloatValue(SoundVolume);
            source.Play();
        }
    }

    public void PlayButtonDown()
    {
        PlaySound(ButtonDown);
    }
    public void PlayButtonUp()
    {
        PlaySound(ButtonActivate);
    }
    public void PlayButtonActivate()
    {
        PlaySound(ButtonActivate);
    }
    public void PlayButtonBack()
    {
        PlaySound(ButtonPressBack);
    }
    #region private

    private void UpdateAudioClips()
    {
        if (!initialised)
        {
            return;
        }

        // Music is only restarted when a clip is assigned, so a finished PlayMusicOnce track,
        // whose clip was cleared, does not replay.
        if (MusicVolume > 0)
        {
            if (musicSource.clip != null)
            {
                musicSource.volume = GetFloatValue(MusicVolume);
            }

            if (!musicSource.isPlaying && musicSource.clip != null)
            {
                musicSource.Play();
            }
        }
        else if (musicSource.isPlaying)
        {
            // Volume 0 pauses the playing music instead of stopping it.
            musicSource.Pause();
        }
    }

    private AudioSource GetFreeSfxSource()
    {
        foreach (var source in sfxSource)
        {
            if (!source.isPlaying)
            {
                return source;
            }
        }
        // Every source is busy, so a new one is added and kept, and the pool grows to match the
        // most sounds ever overlapping; PlaySound sets its volume.
        AudioSource newSrc = gameObject.AddComponent<AudioSource>();
        newSrc.playOnAwake = false;
        newSrc.loop = false;
        sfxSource.Add(newSrc);
        return newSrc;
    }

    // Set the value as PlayerPrefs
    void SetPreferenceValue(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    // Get a value from PlayerPrefs, or return the default value
    int GetPreferenceValue(string key, int defaultVal = 0)
    {
        // Returns defaultVal when the key is absent.
        int rtnVal = defaultVal;
        if (PlayerPrefs.HasKey(key))
        {
            rtnVal = PlayerPrefs.GetInt(key);
        }
        return rtnVal;
    }

    private float GetFloatValue(int value)
    {
        // For example, 70 becomes 0.7.
        var floatValue = (float)value;
        return floatValue / 100.0f;
    }
    #endregion
}
