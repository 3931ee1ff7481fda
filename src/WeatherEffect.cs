using UnityEngine;

/// <summary>
/// Base for weather effects; the controller calls EffectInit, StartEffectIntro, StartEffectLoop,
/// EffectLoop each frame, then StartEffectOutro.
/// </summary>
public class WeatherEffect : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{

	}

	public virtual void EffectInit()
	{

	}

	/// <summary>
	/// Overrides must call endIntroAction once, or the controller stays in the intro state.
	/// </summary>
	public virtual void StartEffectIntro(System.Action endIntroAction)
	{

	}

	public virtual void StartEffectLoop()
	{

	}

	public virtual void EffectLoop()
	{
	}

	/// <summary>
	/// Overrides must call entOutroAction once, or the old effect is never destroyed and the next
	/// weather never starts.
	/// </summary>
	public virtual void StartEffectOutro(System.Action entOutroAction)
	{
	}


}
