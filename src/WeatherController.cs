/*
 * Switches between named weather effects through a three-state cycle. Intro spawns the active
 * entry's prefab and plays its intro; playing calls the effect's loop and watches for a requested
 * change; outro plays the effect's outro, destroys it and promotes the requested entry. Each
 * effect reports the end of its intro and outro through a callback, which moves the controller to
 * the next state. The clear weather entry has no prefab, so its intro and outro finish at once.
 */
using System.Collections.Generic;
using GameStates;
using UnityEngine;

/// <summary>
/// Serializable so that EffectsList can be filled in the Unity inspector.
/// </summary>
[System.Serializable]
public class WeatherEntry
{
	public string Name;
	public GameObject EffectPrefab;
}

public class WeatherController : StateController
{
	public static string kClearWeather = "None";
	public static string kRainLightning = "RainLightning";
	public static string kClouds = "Clouds";
	public static string kSunset = "Sunset";

	public static string kStateEffectIntro = "EffectIntro";
	public static string kStateEffectPlaying = "EffectPlaying";
	public static string kStateEffectOutro = "EffectOutro";

	public List<WeatherEntry> EffectsList;

	[HideInInspector]
	public string WeatherNameActive = "None";

	WeatherEntry WeatherEntryActive;
	/// <summary>
	/// Holds the pending change; a later request replaces an earlier one until OutroFinished takes
	/// it.
	/// </summary>
	WeatherEntry NextEntry = null;
	WeatherEffect CurrentEffect = null;
	GameObject EffectGameObject = null;

	public static WeatherController Instance { get; private set; }

	private void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		WeatherEntryActive = null;
		NextEntry = null;
	}

	void Start()
	{
		AddState(kStateEffectIntro, EffectIntroStartAction, EffectIntroUpdateAction);
		AddState(kStateEffectPlaying, EffectPlayingStartAction, EffectPlayingUpdateAction);
		AddState(kStateEffectOutro, EffectOutroAction, EffectOutroUpdateAction);

        // The game starts in clear weather.
        WeatherEntryActive = GetWeatherEffect(kClearWeather);
        NextState(kStateEffectIntro);
    }

	public void StartEffect(string name)
	{
		if (CurrentEffect != null && CurrentEffect.name.Equals(name))
		{
			return;
		}
		// An unknown name gives null from Find and is not stored, so the request is ignored and
		// any pending change is kept.
		WeatherEntry requestedEntry = GetWeatherEffect(name);
		if (requestedEntry != null)
		{
			NextEntry = requestedEntry;
		}
	}

	public WeatherEntry GetWeatherEffect(string name)
	{
		if (name.Equals(kClearWeather))
		{
			// A fresh entry with no prefab stands for clear weather each time it is requested.
			return new WeatherEntry() { Name = kClearWeather, EffectPrefab = null };
		}
		WeatherEntry foundEntry = EffectsList.Find(e => e.Name.Equals(name));
		return foundEntry;
	}

	void EffectIntroStartAction()
	{
        if (WeatherEntryActive.EffectPrefab != null)
        {
            EffectGameObject = Instantiate(WeatherEntryActive.EffectPrefab);
            EffectGameObject.transform.SetParent(gameObject.transform);
            EffectGameObject.transform.localPosition = new Vector3(0, 0, 0);
            CurrentEffect = EffectGameObject.GetComponent<WeatherEffect>();
            if (CurrentEffect != null)
            {
                CurrentEffect.EffectInit();
            }
        }
        // CurrentEffect is null here for clear weather or for a prefab without a WeatherEffect,
        // and the intro then ends at once; a spawned object is still destroyed later by
        // OutroFinished.
        if (CurrentEffect != null)
        {
            CurrentEffect.StartEffectIntro(IntroFinished);
        }
        else
        {
            IntroFinished();
        }
    }

    void IntroFinished()
    {
        NextState(kStateEffectPlaying);
    }

    void EffectIntroUpdateAction()
    {

    }

    void EffectPlayingStartAction()
    {
        if (CurrentEffect != null)
        {
            CurrentEffect.StartEffectLoop();
        }
    }

    void EffectPlayingUpdateAction()
    {
        if (CurrentEffect != null)
        {
            CurrentEffect.EffectLoop();
        }
        // A change is only acted on here, so requests made during intro or outro wait for the
        // playing state; the effect still gets one more loop call before the outro starts.
        if (NextEntry != null)
        {
            NextState(kStateEffectOutro);
        }
    }
    void EffectOutroAction()
    {
        if (CurrentEffect != null)
        {
            CurrentEffect.StartEffectOutro(OutroFinished);
        }
        else
        {
            OutroFinished();
        }
    }

    void OutroFinished()
    {
        if (EffectGameObject != null)
        {
            Destroy(EffectGameObject);
        }
        EffectGameObject = null;
        CurrentEffect = null;
        // The requested entry becomes active and the pending slot is cleared before the next
        // intro.
        WeatherEntryActive = NextEntry;
        NextEntry = null;
        NextState(kStateEffectIntro);
    }

    void EffectOutroUpdateAction()
    {

    }

}
