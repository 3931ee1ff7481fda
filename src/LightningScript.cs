/*
 * Plays a single or double lightning animation on its own Update timer, without using the weather
 * controller's effect hooks. The first flash comes after InitialWait plus a random gap, and each
 * later one after a random gap between WaitMin and WaitMax. DoubleChance is the probability of the
 * double clip.
 */
using UnityEngine;

public class LightningScript : WeatherEffect
{
	public float InitialWait;
	public float WaitMin;
	public float WaitMax;
	public float DoubleChance;

	Animator animator;
	int goParameterId;

	float waitTime;

	// Use this for initialization
	void Start()
	{
		goParameterId = Animator.StringToHash("Go");
		animator = GetComponent<Animator>();

		waitTime = InitialWait + GetNextWait();
	}

	// Update is called once per frame
	void Update()
	{
		waitTime -= Time.deltaTime;
		if (waitTime < 0.0f)
		{
			Debug.Log("Lightning!!!");
			float lightningRandom = Random.value;
			if (lightningRandom < DoubleChance)
			{
				animator.Play("doubleLightning");
			}
			else
			{
				animator.Play("lightning");
			}
			waitTime = GetNextWait();
		}
	}

	private float GetNextWait()
	{
		return Random.Range(WaitMin, WaitMax);
	}
}
