/*
 * Fades a rain sprite in, flashes lightning at random intervals while playing, then fades the rain
 * out, all driven by the weather controller's effect hooks. EffectInit must run first, because it
 * records the renderer's starting alpha as the fade target and hides the rain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RainLightningScript : WeatherEffect
{
	public bool DoLightning;
	public Animator LightningAnimator;
	public SpriteRenderer RainRenderer;

	float InitialWait;
	float WaitMin;
	float WaitMax;
	float DoubleChance;

	int goParameterId;

	float waitTime;
	float RainAlpha;
	public override void EffectInit()
	{
		InitialWait = 5.0f;
		WaitMin = 2.0f;
		WaitMax = 5.0f;
		DoubleChance = 0.3f;
		goParameterId = Animator.StringToHash("Go");

		waitTime = InitialWait + GetNextWait();
		Color lightCol = RainRenderer.color;
		RainAlpha = lightCol.a;
		lightCol.a = 0.0f;
		RainRenderer.color = lightCol;
	}

	public override void StartEffectIntro(System.Action endIntroAction)
	{
		StartCoroutine(RainFadeCoroutine(endIntroAction, 0.0f, RainAlpha));
	}

	public override void StartEffectLoop()
	{
		// The loop restarts the countdown, so the first flash comes 7 to 10 seconds after playing
		// begins.
		waitTime = InitialWait + GetNextWait();
	}

	public override void EffectLoop()
	{
		waitTime -= Time.deltaTime;
		if (waitTime < 0.0f)
		{
			Debug.Log("Lightning!!!");
			float lightningRandom = Random.value;
			// With DoubleChance at 0.3, about three flashes in ten use the double clip.
			if (lightningRandom < DoubleChance)
			{
				LightningAnimator.Play("doubleLightning");
			}
			else
			{
				LightningAnimator.Play("lightning");
			}
			waitTime = GetNextWait();
		}
	}

	public override void StartEffectOutro(System.Action entOutroAction)
	{
		StartCoroutine(RainFadeCoroutine(entOutroAction, RainAlpha, 0.0f));
	}
	IEnumerator RainFadeCoroutine(System.Action endAction, float startAlpha, float endalpha)
	{
		// iTween calls OnCurrentUpdateValue with each interpolated alpha; after the fixed 3
		// seconds the final alpha is set explicitly before the controller is signalled.
		iTween.ValueTo(gameObject, iTween.Hash("from", startAlpha, "to", endalpha,
			"onupdatetarget", gameObject,
			"onupdate", "OnCurrentUpdateValue",
			"time", 3.0f));
		// the line below is another way to check for the end of the iTween
		yield return new WaitForSeconds(3.0f);
		RainRenderer.color = new Color(1.0f, 1.0f, 1.0f, endalpha);
		endAction();
	}

	public void OnCurrentUpdateValue(float alpha)
	{
		// The colour is forced to white, so only the renderer's original alpha is kept.
		RainRenderer.color = new Color(1.0f, 1.0f, 1.0f, alpha);
	}

	private float GetNextWait()
	{
		return Random.Range(WaitMin, WaitMax);
	}
}
