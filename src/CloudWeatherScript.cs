/*
 * Moves one cloud at a time across the effect's local space. While playing, a countdown runs only
 * when no cloud is moving; when it expires, a small or large cloud is picked at random. That cloud
 * starts at the left edge at a random height and is tweened linearly to the right edge. The outro
 * waits for the moving cloud to finish, and no new cloud starts then because the controller no
 * longer calls EffectLoop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CloudWeatherScript : WeatherEffect
{
	public GameObject LargeCloud;
	public GameObject SmallCloud;
	public float SingleCloudTime;
	public float YRange;
	public float XOffScreen;

	float WaitMin;
	float WaitMax;

	private float waitTime;
	GameObject cloudActive;

	public override void EffectInit()
	{
		// Both clouds are parked off screen on the left until one is used.
		LargeCloud.transform.localPosition = new Vector3(-XOffScreen, 0.0f, 0.0f);
		SmallCloud.transform.localPosition = new Vector3(-XOffScreen, 0.0f, 0.0f);
		WaitMin = 0.5f;
		WaitMax = 2.0f;
		// A zero wait means the first cloud starts on the first loop call.
		waitTime = 0;
	}

	public override void StartEffectIntro(System.Action endIntroAction)
	{
		endIntroAction();
	}

	public override void StartEffectLoop()
	{
	}

	public override void EffectLoop()
	{
		if (cloudActive == null)
		{
			waitTime -= Time.deltaTime;
			if (waitTime < 0.0f)
			{
				StartNextCloud();
			}
		}
	}

	public override void StartEffectOutro(System.Action entOutroAction)
	{
		StartCoroutine(WaitForFinish(entOutroAction));
	}

	IEnumerator WaitForFinish(System.Action entOutroAction)
	{
		while (cloudActive != null)
		{
			yield return new WaitForSeconds(0.1f);
		}
		entOutroAction();

	}

	private void StartNextCloud()
	{
		// The next gap is drawn now but only counts down once this cloud has finished, so clouds
		// are 0.5 to 2 seconds apart.
		waitTime = UnityEngine.Random.Range(WaitMin, WaitMax);
		float cloudRandom = UnityEngine.Random.value;
		if (cloudRandom < 0.5f)
		{
			cloudActive = SmallCloud;
		}
		else
		{
			cloudActive = LargeCloud;
		}
		float yPos = UnityEngine.Random.Range(-YRange, YRange);
		cloudActive.transform.localPosition = new Vector3(-XOffScreen, yPos, 0.0f);
		StartCoroutine(CloudMoveCoroutine());
	}

	private IEnumerator CloudMoveCoroutine()
	{
		Vector3 targetPos = cloudActive.transform.localPosition;
		targetPos.x = XOffScreen;
		iTween.MoveTo(cloudActive, iTween.Hash("position", targetPos, "islocal", true, "time", SingleCloudTime, "easeType", "linear"));
		// Clearing cloudActive after the tween's duration is what lets EffectLoop and
		// WaitForFinish proceed.
		yield return new WaitForSeconds(SingleCloudTime);
		cloudActive = null;
	}

}
