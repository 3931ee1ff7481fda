/*
 * Name-to-clip table played through static helpers on a scene singleton. AddSound replaces the
 * clip of the first entry with that name or appends a new entry. PlaySound hands the first
 * matching clip to SoundManager and logs the name when none matches. Both helpers go through
 * Instance, so they need Awake to have run.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GameSound
{
    public GameSound(string name, AudioClip clip)
    {
        Name = name;
        Sound = clip;
    }

    public string Name;
    public AudioClip Sound;
}

public class GameSoundController : MonoBehaviour
{
    public static GameSoundController Instance { get; private set; }
    public List<GameSound> SoundList;

    /// <summary>
    /// Unity Awake method
    /// </summary>
    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    public static void PlaySound(string soundName)
    {
        Instance.PlayOneSound(soundName);
    }

    public static void AddSound(string soundName, AudioClip soundClip)
    {
        foreach (GameSound sound in Instance.SoundList)
        {
            // string.Equals compares ordinally and case-sensitively, so names differing only in
            // case become separate entries.
            if (sound.Name.Equals(soundName))
            {
                sound.Sound = soundClip;
                return;
            }
        }

        Instance.SoundList.Add(new GameSound(soundName, soundClip));
    }

    private void PlayOneSound(string soundName)
    {
        foreach (GameSound sound in SoundList)
        {
            if (sound.Name.Equals(soundName))
            {
                SoundManager.Instance.PlaySound(sound.Sound);
                return;
            }
        }

        Debug.Log("Tried to play a sound not in the list: " + soundName);
    }
}
